/*
 * Builds the shortened report as a watermarked, encrypted PDF. Precounstruct must run first,
 * because SaveReport takes the working directory, report name and HTML content from the same
 * Preconstuctor. SaveReport turns the HTML into a .doc in a hidden Word instance and passes it to
 * OpenDocument. OpenDocument converts the .doc to PDF, deletes the .doc, applies the watermark
 * image, encrypts the result and opens it. OpenReport follows the same steps but releases the Word
 * objects without first checking IsComObject. The PDF steps run only when
 * OfficeUtils.CheckOfficeVersionUsingCom accepts the Word instance. Errors are logged and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using Microsoft.Office.Interop.Word;
using GALRIRIX.FA.Interop.Interfaces;
using GALRIRIX.FA.Interop.Services.ReportGenerator.Models;
using GALRIRIX.ReportGeneration.Utils;
using Word = Microsoft.Office.Interop.Word;

namespace GALRIRIX.FA.Interop.Services.ReportGenerator {
	/// <summary>
	/// Класс отвечает за создание и открытие Дмо с сокращенной версией.
	/// </summary>
	class TrialSaver : IHtmlDocument {

		#region Поля и свойства.

		/// <summary>
		/// Filled by Precounstruct; SaveReport reads its WorkingDirectory, ReportName and Content.
		/// </summary>
		private Preconstuctor _pc = new Preconstuctor();
		public ILog _log = LogManager.GetLogger(typeof(TrialSaver));

		#endregion

		#region Методы.

		public void OpenReport(string pureDocPath, string pdfFilePath, string OutputFilePath) {

			Word.Application wApp = null;
			Word.Document wDoc = null;
			// The watermark path is taken outside the try, so the image is deleted at the end both
			// after success and after a logged failure.
			var tempFile = ImageUtils.GetWatermarkPath();


			try {
				wApp = new Word.Application { Visible = false };
				// When the check fails, no PDF is made and the .doc stays on disk; the finally
				// block still quits Word.
				if (OfficeUtils.CheckOfficeVersionUsingCom(wApp)) {
					wApp.Options.ConfirmConversions = false;
					wDoc = wApp.Documents.Open(pureDocPath);
					wDoc.SaveAs(pdfFilePath, Word.WdSaveFormat.wdFormatPDF);
					// Close(false) closes the document without saving changes to the .doc.
					wDoc.Close(false);
					// The .doc is removed only after Word has written the PDF.
					if (File.Exists(pureDocPath)) File.Delete(pureDocPath);
					// Calls run from the inside out: the PDF gets the watermark image, the
					// watermarked file is encrypted, and the path returned by encryption is
					// opened.
					PdfUtils.OpenPdfFile(PdfUtils.EncryptPdfAndGetPath(PdfUtils.GetWattermarkedPdfPath(pdfFilePath, tempFile)));
				}
			} catch (Exception e) {
				_log.Error(e.Message);
			} finally {
				if (wApp != null) {
					// Quit also when the Office check or the opening failed.
					wApp.Quit();
					if (wDoc != null) Marshal.ReleaseComObject(wDoc);
					Marshal.ReleaseComObject(wApp);
				}
				wApp = null;
			}
			// Forces a collection and waits for finalizers so that COM wrappers no longer
			// referenced get released.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			// The watermark image is deleted only after Word has quit and its wrappers are
			// collected.
			ImageUtils.DeleteWatermarkImageAfterGeneration(tempFile);

		}

		public void Precounstruct(string filesDir, string workingDir, string repName, string filesFolderName,
				string jsonForReport, List<DiagrammImage> images, string content) {
			_pc.Init(filesDir, workingDir, repName, filesFolderName, jsonForReport, images, content);
		}

		/// <summary>
		/// SaveReport calls this with the .doc path, the PDF path and a path built from the user
		/// storage folder.
		/// </summary>
		public void OpenDocument(string pureDocPath, string pdfFilePath, string OutputFilePath) {

			Word.Application wApp = null;
			Word.Document wDoc = null;
			var tempFile = ImageUtils.GetWatermarkPath();


			try {
				wApp = new Word.Application { Visible = false };
				if (OfficeUtils.CheckOfficeVersionUsingCom(wApp)) {
					wApp.Options.ConfirmConversions = false;
					wDoc = wApp.Documents.Open(pureDocPath);
					wDoc.SaveAs(pdfFilePath, Word.WdSaveFormat.wdFormatPDF);
					wDoc.Close(false);
					if (File.Exists(pureDocPath)) File.Delete(pureDocPath);
					PdfUtils.OpenPdfFile(PdfUtils.EncryptPdfAndGetPath(PdfUtils.GetWattermarkedPdfPath(pdfFilePath, tempFile)));
				}
			} catch (Exception e) {
				_log.Error(e.Message);
			} finally {
				if (wApp != null) {
					// Quit also when the Office check or the opening failed.
					wApp.Quit();
					// Only a COM object is released: the Word stand-in's objects are plain ones.
					if (wDoc != null && Marshal.IsComObject(wDoc)) Marshal.ReleaseComObject(wDoc);
					if (Marshal.IsComObject(wApp)) Marshal.ReleaseComObject(wApp);
				}
				wApp = null;
			}
			GC.Collect();
			GC.WaitForPendingFinalizers();
			ImageUtils.DeleteWatermarkImageAfterGeneration(tempFile);

		}

		/// <summary>
		/// Создать и открыть отчет.
		/// </summary>
		/// <param name="reportType"></param>
		public void SaveReport(global::Interop.Services.ReportScriptingContext.ReportTypes reportType) {

			// All three files share the report name in the working directory; for ReportName "R"
			// they are R.html, R.doc and R.pdf.
			var htmlFilePath = Path.Combine(_pc.WorkingDirectory, string.Format("{0}.html", _pc.ReportName));
			var docFileName = Path.Combine(_pc.WorkingDirectory, string.Format("{0}.doc", _pc.ReportName));
			var pdfFIleName = Path.Combine(_pc.WorkingDirectory, string.Format("{0}.pdf", _pc.ReportName));

			var path = Path.Combine(global::Interop.Services.InteropPathHelper.GetGalririxFaUserStoragePath(), _pc.ReportName);

			// When the working directory is an absolute path, pdfFIleName is rooted and
			// Path.Combine returns it unchanged.
			var resPath = Path.Combine(global::Interop.Services.InteropPathHelper.GetGalririxFaUserStoragePath(), pdfFIleName);

			// Overwrites any earlier HTML file of the same name and writes it as UTF-8.
			StreamWriter sw = new StreamWriter(htmlFilePath, false, Encoding.UTF8);
			sw.WriteLine(_pc.Content);
			sw.Close();

			Document doc = null;

			try {
				Word.Application wApp = new Word.Application();
				wApp.Visible = false;
				wApp.Options.ConfirmConversions = false;
				wApp.NormalTemplate.Saved = true;
				wApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;

				doc = wApp.Documents.Open(htmlFilePath);
				doc.Activate();

				// Word collections are 1-based, so this updates the first table of contents; if
				// the document has none, Item throws, the catch logs it, and no PDF is made.
				if (reportType != global::Interop.Services.ReportScriptingContext.ReportTypes.ANNOTATION) {
					doc.TablesOfContents.Item(1).Update();
				}

				// The .doc is only an intermediate file; OpenDocument converts it to PDF and then
				// deletes it.
				doc.SaveAs(docFileName, WdSaveFormat.wdFormatDocument);


				doc.Close();
				wApp.Quit();
				// Only a COM object is released: the Word stand-in's objects are plain ones.
				if (Marshal.IsComObject(doc)) Marshal.ReleaseComObject(doc);
				if (Marshal.IsComObject(wApp)) Marshal.ReleaseComObject(wApp);

				// The HTML is deleted only after Word has closed it and quit.
				if (File.Exists(htmlFilePath)) {
					File.Delete(htmlFilePath);
				}

				OpenDocument(docFileName, pdfFIleName, resPath);
			} catch (Exception ex) {
				// Logs only the message; the exception is not rethrown.
				_log.ErrorFormat("Ошибка при создании документа {0}", ex.Message);
			}
		}

		#endregion


	}
}
