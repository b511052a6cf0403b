/*
 * Produces a watermarked, encrypted PDF from the HTML report and opens it. Word converts the temp
 * file to PDF only when the Office version check passes. The PDF then goes through watermarking
 * and encryption, each returning a new path, and the last path is opened. The watermark image is
 * deleted after Word is closed, even when generation failed.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Interop.Word;
using GALRIRIX.ReportGeneration.Utils;

namespace Deals.reportGenerator
{
	public class TrialDocumentWriter : BaseDocumentWriter
	{
		public TrialDocumentWriter(string content, string documenName) : base(content, documenName)
		{
		}

		protected override void WriteContentToHtmlFile()
		{
			DocumentName = FormatDocumentName(DocumentName);

			OutputFilePath = Path.Combine(Path.GetTempPath(), DocumentName);
			File.WriteAllText(OutputFilePath, (OverrideImageTag(Content)), Encoding.UTF8);

			CopyImageFilesToTempFolder();
		}

		public override void CreateOutputhDocument()
		{
			Application application = null;
			Microsoft.Office.Interop.Word.Document document = null;
			
			// Fetched before the try so the cleanup at the end can delete the image even if
			// conversion fails.
			var imageWatterMarkFileName = ImageUtils.GetWatermarkPath();

			var pdfPathFile = string.Format("{0}.pdf", OutputFilePath);

			try
			{
				application = new ApplicationClass { Visible = false };

				// When this check returns false, no PDF is produced and nothing is opened or
				// reported.
				if (OfficeUtils.CheckOfficeVersionUsingCom(application))
				{
					application.Options.ConfirmConversions = false;

					Documents documents = application.Documents;
					document = documents.Open(OutputFilePath);

						document.SaveAs(pdfPathFile, WdSaveFormat.wdFormatPDF);
						// Closes without saving, so the temp source file is left unchanged before
						// it is deleted.
						document.Close(false);
						if (File.Exists(OutputFilePath))
						{
							File.Delete(OutputFilePath);
						}

					// Each PDF step returns the path of its own result, and that path feeds the
					// next step.
					var pdfFileWatermarkedPath = PdfUtils.GetWattermarkedPdfPath(pdfPathFile, imageWatterMarkFileName);
					
					var pdfFileProtectedPath = PdfUtils.EncryptPdfAndGetPath(pdfFileWatermarkedPath);
					
					PdfUtils.OpenPdfFile(pdfFileProtectedPath);
				}

			}
			catch (Exception ex)
			{
				// Errors are logged at debug level only and are not rethrown.
				log.DebugFormat("Ошибка при формировании документа{0}",ex.Message);
			}
			finally
			{
				//закрываем Word
				if (application != null)
				{
					// Word is quit here because the result is shown as a PDF, not in Word; also when
					// the Office check or the opening failed.
					application.Quit();
					// Only a COM object is released: the Word stand-in's objects are plain ones.
					if (document != null && Marshal.IsComObject(document)) Marshal.ReleaseComObject(document);
					if (Marshal.IsComObject(application)) Marshal.ReleaseComObject(application);
				}
				application = null;
			}

			// Collection and finalisation run after Word is closed, and only then is the watermark
			// image removed.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			ImageUtils.DeleteWatermarkImageAfterGeneration(imageWatterMarkFileName);
		}
		
	}
}
