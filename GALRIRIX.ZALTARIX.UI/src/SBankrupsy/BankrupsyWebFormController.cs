/*
 * Object exposed to the JavaScript of the embedded deals page, so every public method here is an
 * entry point the page calls. It hands the page the report model, saves the page's JSON back
 * through BankrupsyJsonFabric, generates documents, opens files and links, and runs counterparty
 * affiliation checks. Long operations run in a BackgroundWorker shown through a modal progress
 * form. Results go back to the page as JSON produced by a JavaScriptSerializer with no length
 * limit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using GALRIRIX.ZALTARIX.UI.Dialog;
using GALRIRIX.ZALTARIX.UI.Datamart.View;
using GALRIRIX.ZALTARIX.UI.DealsImport;
using GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Export;
using GALRIRIX.UIBase;
using Deals = Interop.Services.Deals;
using АнализКонтрагента = Interop.Services.Deals.Models.АнализКонтрагента;
using Контрагент = Interop.Services.Deals.Models.Контрагент;

namespace GALRIRIX.ZALTARIX.UI.SBankrupsy
{
    /// <summary>
    /// COM visibility is required for an object assigned to the WPF WebBrowser ObjectForScripting.
    /// </summary>
    [ComVisible(true)]
    public class BankrupsyWebFormController : Deals.Interfaces.IBankrupsy
    {
        private Window _owner;
        public string ReportModel { get; set; }
        public string ReportContent { get; set; }

        public string Name { get; set; }
        public Deals.Models.BankrupsyReportArgs BankrupsyReportArgs { get; set; }


        log4net.ILog _log = log4net.LogManager.GetLogger(typeof(BankrupsyWebFormController));

        /// <summary>
        /// MaxJsonLength is raised to Int32.MaxValue so large deal lists are not rejected for size.
        /// </summary>
        JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer() {MaxJsonLength = Int32.MaxValue};
        public BankrupsyWebFormController(string model, Deals.Models.BankrupsyReportArgs bankrupsyReportArgs, Window owner)
        {
            ReportModel = model;
            BankrupsyReportArgs = bankrupsyReportArgs;
            // The report name for generated documents is taken from the analysis passed in.
            Name = bankrupsyReportArgs.CFinAnalysis.Name;
            _owner = owner;
            
        }

        public void SaveReportToDb(string content)
        {
            try
            {
                new Deals.Models.BankrupsyJsonFabric(BankrupsyReportArgs).SetReportToDb(content);
            }
            catch (Exception e)
            {
                // The error is logged and rethrown so the failure still reaches the caller.
                _log.ErrorFormat("Ошибка при сохранении JSON в базу {0}", e.Message);
                throw;
            }
        }

        public string GetContent()
        {
            return ReportModel;
        }
        public void Trace(string message)
        {
            // Messages from the page are logged at error level.
            _log.ErrorFormat("From external js code {0}", message);
        }

        public void GenerateDealsReport(string content)
        {
            GenerateReport(content, Name, Deals.ReportGenerator.ReportType.куб);
        }

        public void GenerateAnalysisCounterpartysReport(string content)
        {
            GenerateReport(content, Name, Deals.ReportGenerator.ReportType.аффилированность);
        }

        private void GenerateReport(string content, string Name, Deals.ReportGenerator.ReportType reportType)
        {
            var writer = GetDocumentWriter(content, Name,reportType);
            // Trial builds show a reminder dialog before the document is generated.
            if (writer is Deals.ReportGenerator.TrialDocumentWriter)
            {
                var trialReminder = new TrialReminder();
                trialReminder.ShowDialog();
            }

            // Generation runs on the worker while the modal progress form blocks the window.
            var bgw = new BackgroundWorker();
            bgw.DoWork += (o, args) =>
            {
                writer.GenerateReport();
            };

            var wn = new ProgressForm(System.Windows.Application.Current.MainWindow, "Генерация документа", bgw);
            wn.ShowDialog();
        }

        private Deals.ReportGenerator.BaseDocumentWriter GetDocumentWriter(string content, string Name, Deals.ReportGenerator.ReportType reportType)
        {
            // The trial product type gets the trial writer; every other type gets the pro writer.
            if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL)
            {
                return new Deals.ReportGenerator.TrialDocumentWriter(content, Name, reportType);
            }
            return  new Deals.ReportGenerator.ProDocumentWriter(content, Name, reportType);
        }

        public string ImportFromBankStatements()
        {
            DealsImportView wn = new DealsImportView(new BankStatementImport());
            wn.ShowDialog();
            // Returns an empty string instead of null when the import window produced nothing.
            return wn.ImportedDels ?? string.Empty;
        }

        public string AddDocumentDeal()
        {
            var path = string.Empty;
            OpenFileDialog dialog = new OpenFileDialog { Multiselect = false};
            try
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _log.InfoFormat("Выбран прилагаемый документ: {0}", dialog.FileName);
                    path = dialog.FileName;
                }

            }
            catch (Exception e)
            {
                _log.ErrorFormat("Ошибка чтения файла: {0}", e.Message);
            }

            // When the dialog is cancelled or fails, the path stays empty, and an attachment with
            // an empty path and description is still returned.
            var вложенныйДокумент = new Deals.Models.ПрилагаемыеДокументы()
            {
                ПутьДоДокумента = path,
                ОписаниеДокумента = Path.GetFileName(path)
            };
            return  new JavaScriptSerializer(){MaxJsonLength = Int32.MaxValue}.Serialize(вложенныйДокумент);
        }

        public void OpenDocumentDeal(string documentPath)
        {
            // Quotes are stripped so the path cannot close the quoted argument early, and null
            // becomes an empty path. Explorer opens the folder with the file selected.
            var param = "/select, \"" + (documentPath ?? string.Empty).Replace("\"", string.Empty) + "\"";
            System.Diagnostics.Process.Start("explorer.exe", param);
        }

        /// <summary>
        /// Checks support first, then datamart access. Each failure shows its own dialog owned by
        /// the main deals frame and returns false.
        /// </summary>
        private bool IsHasRightForDealsExport()
        {
            var export = new DatamartController().ExportDealsService;

            if (!Home.Instance.HasValidSupport)
            {
                new DealsExportSupportExpired  {Owner = PDealsMainFrame.Instance}.ShowDialog();
                return false;
            }

            if (!export.IsHasAccessDatamart)
            {
                new DealsExportNoAccess(){ Owner = PDealsMainFrame.Instance }.ShowDialog();
                return false;
            }
            return true;
        }

        
        public bool IsHasTechSupport()
        {
            return Home.Instance.HasValidSupport;
        }

        public void OpenExternalLink(string link)
        {
            System.Diagnostics.Process.Start(link);
        }

        public string GetNegativeConclusions()
        {
            var dictionary =  new AnalysisСounterpartysFacade().GetNegativeConclusions();
            return javaScriptSerializer.Serialize(dictionary);
        }

        public string AnalysisСounterparty(string counterparty, string deals)
        {
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            // Starts as an empty analysis, which is what gets serialized if the worker does not
            // assign one.
            АнализКонтрагента analysis = new АнализКонтрагента();
            backgroundWorker.DoWork += (sender, args) =>
            {
                var counterpartyObj = javaScriptSerializer.Deserialize<Контрагент>(counterparty);
                var dealsObj = javaScriptSerializer.Deserialize<List<Deals.Models.Сделки>>(deals);
                // Both counts match deals by counterparty INN; e.g. five deals, three with this
                // INN and one of those suspicious, give 3 and 1.
                analysis = GetAnalysisCounterparty(counterpartyObj);
                analysis.КоличествоДоговоров = dealsObj.Count(d => d.Контрагент.Инн == counterpartyObj.Инн);
                analysis.КоличествоПодозрительныхДоговоров =
                    dealsObj.Count(d => d.Контрагент.Инн == counterpartyObj.Инн && d.Подозрительная);
            };
            
            ProgressForm pf = new ProgressForm(_owner,"Идет проверка контрагента на аффилированность...", backgroundWorker, new Size(410, 70));
            pf.ShowDialog();
            
            return javaScriptSerializer.Serialize(analysis);
        }

        public string AnalysisСounterpartys(string deals)
        {
            // Deals are parsed on the calling thread. The worker then changes the same objects in
            // place before they are serialized into the result.
            var dealsObj = javaScriptSerializer.Deserialize<List<Deals.Models.Сделки>>(deals);

            // The count is written inside the worker and read after the progress dialog returns.
            int countUniqueAffilationCounterpartys = 0;
            var bgw = new BackgroundWorker();
            bgw.WorkerReportsProgress = true;
            bgw.DoWork += (sender, args) =>
            {
                double percentComplete = 0;
                List<Контрагент> uniqueCounterpartys = GetUniqueCounterpartysFromDeals(dealsObj);
                // Each unique counterparty advances progress by an equal share: four
                // counterparties give 25, 50, 75 and 100. With none, the loop does not run and
                // only the final 100 is reported.
                var step = 100.0 / (uniqueCounterpartys.Count > 0 ? uniqueCounterpartys.Count : 1);
                foreach (var item in uniqueCounterpartys)
                {
                    item.Анализ = GetAnalysisCounterparty(item);
                    percentComplete += step;
                    bgw.ReportProgress(Convert.ToInt32(percentComplete));
                }

                // Counts each affiliated counterparty once, unlike КоличествоСделок below, which
                // counts deals.
                countUniqueAffilationCounterpartys = uniqueCounterpartys.Count(d => d.Анализ.Аффилированный);

                foreach (var deal in dealsObj)
                {
                    // Deals whose INN is empty were left out of the unique list, so they keep
                    // whatever analysis came with the JSON.
                    if (uniqueCounterpartys.Any(d => d.Инн == deal.Контрагент.Инн))
                    {
                        deal.Контрагент.Анализ = uniqueCounterpartys.FirstOrDefault(d => d.Инн == deal.Контрагент.Инн)?.Анализ;
                    }
                }
                bgw.ReportProgress(100);
            };

            ProgressFormWithPercentage pf = new ProgressFormWithPercentage(_owner, "Идет проверка контрагентов на аффилированность...", bgw, new Size(410, 90));
            pf.ShowDialog();

            Deals.Models.АнализКонтрагентовРезультат object_model = new Deals.Models.АнализКонтрагентовРезультат()
            {
                Сделки = dealsObj,
                КоличествоКонтрагентов = countUniqueAffilationCounterpartys,
                КоличествоСделок = dealsObj.Count(d => d.Контрагент.Анализ != null && d.Контрагент.Анализ.Аффилированный)
            };


            return javaScriptSerializer.Serialize(object_model);
        }


        private АнализКонтрагента GetAnalysisCounterparty(Контрагент counterparty)
        {
           return new AnalysisСounterpartysFacade().GetAnalysis(counterparty.Инн);
        }
        
        /// <summary>
        /// Keeps the first counterparty object met for each non-empty INN, in deal order, so each
        /// INN is analysed once.
        /// </summary>
        private List<Контрагент> GetUniqueCounterpartysFromDeals(List<Deals.Models.Сделки> deals)
        {
            return deals
                .Where(d => !string.IsNullOrEmpty(d.Контрагент.Инн))
                .Select(d => d.Контрагент)
                .ToList()
                .GroupBy(d => d.Инн)
                .Select(d => d.FirstOrDefault())
                .ToList();
        }

        public void DatamartExportDeals(string dealsJson)
        {
            // When the check fails the user has already seen a dialog, so the export just stops.
            if(!IsHasRightForDealsExport()) return;

            var jsSerializer = new JavaScriptSerializer() {MaxJsonLength = Int32.MaxValue};
            var deals = jsSerializer.Deserialize<List<Deals.Models.Сделки>>(dealsJson);

            var view = new DealsExportSelectingView(deals) { Owner = PDealsMainFrame.Instance };

            view.ShowDialog();

        }



    }
}
