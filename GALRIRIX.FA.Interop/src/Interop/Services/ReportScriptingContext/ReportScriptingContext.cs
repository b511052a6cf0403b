/*
 * Exposed to COM so the client can hand over report data and start report generation. The
 * constructor stores the report JSON, which the client reads back with GetContentForMainReport,
 * and pushDiagrammArray stores chart images. GenerateMainReport then picks a saver for the product
 * edition and runs it on a background worker behind a modal progress form, passing the stored
 * values. The remaining members forward server requests, report support status and log client
 * messages.
 */
using Interopt.Services.Interfaces;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Interfaces;
using GALRIRIX.FA.Interop.Services;
using GALRIRIX.FA.Interop.Services.ReportGenerator;
using GALRIRIX.FA.Interop.Services.ReportGenerator.Models;
using GALRIRIX.ReportGeneration;
using GALRIRIX.UIBase;
using log4net;
using GALRIRIX.Interop.Loaders;
using GALRIRIX.FA.Interop.Services.Loaders;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Windows;

namespace Interop.Services.ReportScriptingContext
{
    [ComVisible(true)]
    public class ReportScriptingContext : IObfuscate
    {
        private IHtmlDocument _saver;
        private string _filesDirectory;
        private string _workingDirectory;
        private string _reportName;
        private string _filesFolderName;
        private string _jsonForReport;
        private string _content;
        private List<DiagrammImage> _images = new List<DiagrammImage>();
        private ReportTypes _reportType;
        /// <summary>
        /// MaxJsonLength is raised to int.MaxValue so large image payloads deserialize past the
        /// default limit.
        /// </summary>
        private JavaScriptSerializer _ser = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };
        public ILog _log = LogManager.GetLogger(typeof(ReportScriptingContext));

        public ReportScriptingContext(string jsonReport)
        {
            _jsonForReport = jsonReport;
        }

        public string GetContentForMainReport()
        {
            return _jsonForReport;
        }

        /// <summary>
        /// Failures while preparing are logged and swallowed, and the wait cursor is restored in
        /// finally whatever happens.
        /// </summary>
        public void GenerateMainReport(string content, string name, bool isAnnotation)
        {
            try
            {
                BackgroundWorker bgrkw = new BackgroundWorker();


                // Устанавливаем курсор в качестве часов.
               AppCursor.SetWait();
                
                // Задаем имя отчета.
                _reportName = string.Format("{0}_{1}", name, DateTime.Now.ToString());
                // The name built just above uses DateTime.Now.ToString(), so it carries a
                // timestamp in the current culture's format before FileUtils.FixedFileName
                // receives it with "_".
                _reportName = FileUtils.FixedFileName(_reportName, "_");
                _log.InfoFormat("Имя документа: {0}", _reportName);

                _content = content;

                _reportType = isAnnotation ? ReportTypes.ANNOTATION : ReportTypes.REPORT;
                // The PRO edition uses ProSaver; every other edition uses TrialSaver.
                if (GALRIRIX.BLL.Home.PROGRAM_TYPE == GALRIRIX.BLL.PRODUCT_TYPES.PRO)
                {
                    _saver = new ProSaver();
                }
                else
                {
                    _saver = new TrialSaver();
                }

                // The lambda reads the fields when the worker runs, not when it is created. An
                // exception thrown inside it surfaces through the worker's RunWorkerCompleted
                // event, not the catch below.
                bgrkw.DoWork += (d, e) =>
                {
                    _saver.Precounstruct(
                        _filesDirectory,
                        _workingDirectory,
                        _reportName,
                        _filesFolderName,
                        _jsonForReport,
                        _images,
                        _content);

                    _saver.SaveReport(_reportType);  
                };

                string title = string.Format("Формируем {0}...", isAnnotation ? "аннотацию" : "отчет");
                ProgressForm progressForm = new ProgressForm(System.Windows.Application.Current.MainWindow, title, bgrkw);
                // ShowDialog blocks this call until the progress form closes.
                progressForm.ShowDialog();
              
            }
            catch (System.Exception ex)
            {
                _log.ErrorFormat("Ошибка преконструктора: {0}", ex.Message);
            }
            finally
            {
                AppCursor.SetArrow();
            }
        }
        #region IObfuscate impl

        /// <summary>
        /// Any error from the facade is logged at Info level and becomes an empty string, so the
        /// client cannot tell a failure from an empty answer.
        /// </summary>
        public string makeRequestExternal(string type, string parameters)
        {
            var result = string.Empty;

            try
            {
                result = GALRIRIX.BLL.Home.Instance.RequestsFacade.GetRequestByType(type, parameters);
            }
            catch (Exception ex)
            {
                _log.InfoFormat("{0}", ex.Message);
            }

            return result;
        }

        public bool IsHasTechSupport()
        {
            return Home.Instance.HasValidSupport;
        }

        /// <summary>
        /// The whole list is replaced; on malformed JSON the error is logged and the previous list
        /// stays.
        /// </summary>
        public void pushDiagrammArray(string data)
        {
            try
            {
                _images = _ser.Deserialize<List<DiagrammImage>>(data);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка при сохранении изображений {0}", ex.Message);
            }
        }

        /// <summary>
        /// Returns an empty string, and SaveReportToDb below does nothing.
        /// </summary>
        public string GetContent()
        {
            return string.Empty;
        }

        public void SaveReportToDb(string content)
        {
        }

        /// <summary>
        /// Messages from the client are logged at Info level with a fixed prefix.
        /// </summary>
        public void TraceLog(string message)
        {
            _log.InfoFormat("Client side message: {0}", message);
        }

        #endregion
    }
}
