/*
 * Builds the full report with Word automation and opens it for the user. Precounstruct must run
 * first, because SaveReport takes the working directory, report name and HTML content from the
 * same Preconstuctor. SaveReport writes that HTML to disk and converts it to a .doc in a hidden
 * Word instance. It then deletes the HTML and hands the .doc to OpenReport, which copies it to the
 * user storage folder and opens the copy in a visible Word. Exceptions in both methods are logged
 * and not rethrown, so a caller gets no signal of failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using log4net;
using Microsoft.Office.Interop.Word;
using GALRIRIX.FA.Interop.Interfaces;
using GALRIRIX.FA.Interop.Services.Master;
using GALRIRIX.FA.Interop.Services.ReportGenerator.Models;
using Word = Microsoft.Office.Interop.Word;
using WdSaveFormat = Microsoft.Office.Interop.Word.WdSaveFormat;

namespace GALRIRIX.FA.Interop.Services.ReportGenerator {
	/// <summary>
	/// Класс отвечает за создание и открытие Дмо с полной версией.
	/// </summary>
	public class ProSaver : IHtmlDocument {

		#region Поля и свойства.

		public ILog _log = LogManager.GetLogger(typeof(ProSaver));

		public Preconstuctor _pc = new Preconstuctor();

		#endregion

		#region Методы.

		/// <summary>
		/// File.Copy without overwrite throws IOException when the output file already exists; the
		/// catch then logs the error and quits Word.
		/// </summary>
		public void OpenReport(string resultDocPath, string outputhDocFile) {
			Word.Application wApp = null;
			Word.Document wDoc = null;
			try {
				wApp = new Word.Application { Visible = false };
				wApp.Options.ConfirmConversions = false;
				File.Copy(resultDocPath, outputhDocFile);
				// Word becomes visible only after the copy succeeds, so the catch can use !Visible
				// to tell a hidden instance that should be quit from one the user already sees.
				wApp.Visible = true;
				wApp.Documents.Open(outputhDocFile);
			} catch (Exception e) {
				_log.Error(e.Message);
				if (wApp != null && !wApp.Visible) {
					wApp.Quit();
					if (Marshal.IsComObject(wApp)) Marshal.ReleaseComObject(wApp);
				}
			} finally {
				if (wApp != null && wDoc != null) {
					Marshal.ReleaseComObject(wDoc);
					Marshal.ReleaseComObject(wApp);
				}
				wApp = null;
			}
			// Forces a collection and waits for finalizers so that COM wrappers no longer
			// referenced get released.
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		public void Precounstruct(string filesDir, string workingDir, string repName, string filesFolderName,
				string jsonForReport, List<DiagrammImage> images, string content) {
			_pc.Init(filesDir, workingDir, repName, filesFolderName, jsonForReport, images, content);
		}

		/// <summary>
		/// Создать и открыть отчет.
		/// </summary>
		/// <param name="reportType"></param>
		public void SaveReport(global::Interop.Services.ReportScriptingContext.ReportTypes reportType) {

			// For ReportName "R" this gives R.html and R.doc in the working directory, and R.doc
			// in the user storage folder as the copy target.
			var htmlFilePath = Path.Combine(_pc.WorkingDirectory, string.Format("{0}.html", _pc.ReportName));
			var docFileNAme = Path.Combine(_pc.WorkingDirectory, string.Format("{0}.doc", _pc.ReportName));
			var docFileNAme2 = Path.Combine(global::Interop.Services.InteropPathHelper.GetGalririxFaUserStoragePath(),
				string.Format("{0}.doc", _pc.ReportName));


			// Overwrites any earlier HTML file of the same name; Encoding.UTF8 writes a byte-order
			// mark before the content.
			StreamWriter sw = new StreamWriter(htmlFilePath, false, Encoding.UTF8);
			sw.WriteLine(_pc.Content);
			sw.Close();

			Document doc = null;

			try {
				Word.Application wApp = new Word.Application();
				wApp.Visible = false;
				wApp.Options.ConfirmConversions = false;
				// Marking the Normal template saved and turning alerts off keeps the hidden
				// instance from stopping on save prompts or dialogs.
				wApp.NormalTemplate.Saved = true;
				wApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;

				doc = wApp.Documents.Open(htmlFilePath);
				doc.Activate();

				// Word collections are 1-based, so this updates the first table of contents; if
				// the document has none, Item throws and the catch only logs it.
				if (reportType != global::Interop.Services.ReportScriptingContext.ReportTypes.ANNOTATION) {
					doc.TablesOfContents.Item(1).Update();
				}
				// wdFormatDocument saves in the binary .doc format that OpenReport copies.
				doc.SaveAs(docFileNAme, WdSaveFormat.wdFormatDocument);
				doc.Close();

				// закрываем Word
				wApp.Quit();
				// Releases the COM objects only after Close and Quit, since both calls still need
				// them.
				// Only a COM object is released: the Word stand-in's objects are plain ones.
				if (Marshal.IsComObject(doc)) Marshal.ReleaseComObject(doc);
				if (Marshal.IsComObject(wApp)) Marshal.ReleaseComObject(wApp);
				// удаляем html
				if (File.Exists(htmlFilePath)) {
					File.Delete(htmlFilePath);
				}

				OpenReport(docFileNAme, docFileNAme2);
			} catch (Exception ex) {
				// Logs only the message; the exception is not rethrown.
				_log.ErrorFormat("Ошибка при создании документа {0}", ex.Message);
			}
		}

		#endregion
	}
}
