using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using Deals;
using Deals.reportGenerator;
using log4net;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI.SBankrupsy {
    /// <summary>
    /// ComVisible lets the embedded page's script call these public members through the browser's
    /// external object.
    /// </summary>
    [ComVisible(true)]
    public class BankrupsyController : IBankrupsy {
        public string ReportModel { get; set; }
        public string ReportContent { get; set; }
        public string Name { get; set; }
        private readonly ILog _log = LogManager.GetLogger(typeof(BankrupsyController));

        public BankrupsyController(string model, string name) {
            ReportModel = model;
            Name = name;
        }

        /// <summary>
        /// Метод сохранения отчета в базу данных.
        /// </summary>
        public void SaveReportToDb(string content) {
            // Save failures are logged as errors and rethrown, so the page is
            // told the save failed.
            try {
                BankrupsyFabric.SetReportToDb(content);
            } catch (Exception e) {
                _log.ErrorFormat("Ошибка при сохранении JSON в базу {0}", e.Message);
                throw;
            }
        }

        /// <summary>
        /// Первый вызов который выполняется при открытии формы
        /// </summary>
        public string GetContent() {
            // Returns the model passed to the constructor unchanged, which can be null.
            return ReportModel;
        }

        /// <summary>
        /// Вызов кода с js
        /// </summary>
        public void Trace(string message) {
            _log.ErrorFormat("From external js code {0}", message);
        }

        public virtual void GenerateReportContent(string content) {
            BaseDocumentWriter writer = new ProDocumentWriter(content, Name);
            BackgroundWorker background = new BackgroundWorker();
            background.DoWork += (o, args) => {
                writer.GenerateReport();
            };
            // ProgressForm receives the worker and blocks the caller as a modal dialog until
            // generation finishes; the report is written by the writer, not returned.
            var progress = new ProgressForm(Application.Current.MainWindow, "Генерация документа", background);
            progress.ShowDialog();
        }
    }
}
