/*
 * Produces an editable Word .doc from the HTML report and opens it in Word for the user. Word
 * converts the temp file to a .html copy and a filelist.xml is written beside it. The .html is
 * then saved as a .doc in the user storage folder, and both intermediate files are deleted along
 * the way.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using log4net;

using Microsoft.Office.Interop.Word;

using GALRIRIX.ReportGeneration.Utils;
using Environment = System.Environment;

namespace Deals.reportGenerator
{
	public class ProDocumentWriter : BaseDocumentWriter
	{
		public ProDocumentWriter(string content, string documenName) : base(content, documenName)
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
			
			// OutputFilePath has no extension, so the HTML copy is that same path plus '.html'.
			var htmlPathFile = string.Format("{0}.html", OutputFilePath);
			var outputPathFile = Path.Combine(BankrupsyPathHelper.GetGalririxFaUserStoragePath(),
				DocumentName);

			try
			{
				application = new ApplicationClass { Visible = false };
				// Keeps Word from asking how to convert the file when opening it.
				application.Options.ConfirmConversions = false;

				Documents documents = application.Documents;
				document = documents.Open(OutputFilePath);

				document.SaveAs(htmlPathFile, WdSaveFormat.wdFormatHTML);
				document.Close();

				// OutputFilePath is rooted, so Path.Combine returns the second argument unchanged
				// and the folder sits beside the temp file.
				WriteToFileListXml(Path.Combine(GetTempFolderPath(), string.Format("{0}.files", OutputFilePath)), htmlPathFile);

				//Явно удаляем файл с проделанными операциями
				if (File.Exists(OutputFilePath))
				{
					File.Delete(OutputFilePath);
				}

				Documents documentsFromHtml =
				application.Documents;
				document = documentsFromHtml.Open(htmlPathFile);
				document.SaveAs(outputPathFile, WdSaveFormat.wdFormatDocument);
				document.Close();

				if (File.Exists(htmlPathFile))
				{
					File.Delete(htmlPathFile);
				}
				// Word stays open and visible so the user can work on the saved .doc; it is not
				// quit.
				application.Visible = true;

				Documents documentsFromDoc =
					application.Documents;
				documentsFromDoc.Open(outputPathFile);

			}
			catch (Exception ex)
			{
				// Failures are only written to the console; the caller sees no exception.
				Console.WriteLine(ex.Message);
			}
			finally
			{
				// The COM objects are released only when both were created.
				if (application != null && document != null)
				{
					Marshal.ReleaseComObject(document);
					Marshal.ReleaseComObject(application);
				}
				application = null;
			}

			// Forces collection so the runtime wrappers of the Word objects are finalised.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}
}
