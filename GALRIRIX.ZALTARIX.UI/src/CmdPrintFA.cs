/*
 * Three commands that produce documents for a financial analysis. CmdPrintFaNew builds an RTF
 * report on a background worker behind a modal progress form; in trial builds it produces a
 * trial-only variant after showing a reminder. CmdPrintFA, outside trial builds, first runs the
 * datamart mass-object import and stops if that says not to continue. It then assembles report
 * JSON and shows the report as an HTML page in a WinForms WebBrowser with a scripting bridge.
 * CmdPrintBankrupsy builds a deals model from the analysis and its periods and shows it in a modal
 * frame.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using log4net;
using GALRIRIX.ZALTARIX.Reports;
using GALRIRIX.ZALTARIX.UI.Dialog;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.ReportGeneration;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using Application = System.Windows.Application;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда печати документа по финансовому анализу
    /// </summary>
    public class CmdPrintFaNew : MainCommand
    {
        public CmdPrintFaNew()
            : base("Печать документа ФА", "CmdPrintFA", typeof(WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var stateFinAnaliz = MyState<SFinAnaliz>(sender);
            e.CanExecute = stateFinAnaliz != null;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var stateFinAnaliz = MyState<SFinAnaliz>(sender);
            // The context wraps the analysis object taken from the state; CanExecute has already
            // required that the state exists.
            var ctx = new CtxFinAnalysis(stateFinAnaliz.ObjectForEdit);

            // The report lives only inside this using block. Because ShowDialog blocks until the
            // progress form closes, disposal happens after the form is gone.
            using (var report = new FAReport())
            {
                if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL)
                {
                    // Trial file names carry no extension, unlike the .rtf name in the other
                    // branch. DateTime.Now.ToString() follows the current culture, so the raw name
                    // is passed through FileUtils.FixedFileName before use.
                    string fileName = string.Format("{0}_{1}", ctx.FinAnalysis.Name, DateTime.Now.ToString());

                    var remref = new TrialReminder();
                    // The reminder is modal, so generation starts only after the user closes it.
                    remref.ShowDialog();
                    
                    var bw3 = new BackgroundWorker();
                    bw3.DoWork += (o, args) =>
                    {
                        // DoWork runs on a thread-pool thread, so data preparation and generation
                        // happen off the UI thread while ProgressForm is shown.
                        report.GenerateAndOpenForTrial(ctx.PrepareDataToFAReport(),
                            FileUtils.FixedFileName(fileName));
                    };
                    new ProgressForm(Application.Current.MainWindow, "Генерация документа", bw3).ShowDialog();
                }
                else
                {
                    string fileName = string.Format("{0}_{1}.rtf", ctx.FinAnalysis.Name, DateTime.Now.ToString());

                    var bw0 = new BackgroundWorker();
                    bw0.DoWork += (o, args) =>
                    {
                        report.GenerateAndOpen(ctx.PrepareDataToFAReport(), FileUtils.FixedFileName(fileName));
                    };

                    new ProgressForm(Application.Current.MainWindow, "Генерация документа", bw0).ShowDialog();
                }
            }

            // Forces a full garbage collection after the report has been disposed.
            GC.Collect();
        }
    }
    public class CmdPrintFA : MainCommand
    {
        public CmdPrintFA()
            : base("Печать документа ФА", "CmdPrintFA", typeof(WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var stateFinAnaliz = MyState<SFinAnaliz>(sender);
            e.CanExecute = stateFinAnaliz != null;
        }

        private void oldGeneration(CtxFinAnalysis ctx)
        {
            using (var report = new FAReport())
            {
                if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL)
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    string fileName = string.Format("{0}_{1}", ctx.FinAnalysis.Name, DateTime.Now.ToString());

                    var remref = new TrialReminder();
                    remref.ShowDialog();
                    
                    var bw3 = new BackgroundWorker();
                    bw3.DoWork += (o, args) =>
                    {
                        report.GenerateAndOpenForTrial(ctx.PrepareDataToFAReport(),
                            FileUtils.FixedFileName(fileName));
                    };
                    new ProgressForm(Application.Current.MainWindow, "Генерация документа", bw3).ShowDialog();
                }
                else
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    string fileName = string.Format("{0}_{1}.rtf", ctx.FinAnalysis.Name, DateTime.Now.ToString());

                    var bw0 = new BackgroundWorker();
                    bw0.DoWork += (o, args) =>
                    {
                        report.GenerateAndOpen(ctx.PrepareDataToFAReport(), FileUtils.FixedFileName(fileName));
                    };

                    new ProgressForm(Application.Current.MainWindow, "Генерация документа", bw0).ShowDialog();
                }
            }

        }


        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Trial builds skip the datamart step. Otherwise the import command is run with the
            // print sender kind, and a false IsContinuePrint cancels printing before any report
            // work.
            if (Home.PROGRAM_TYPE != PRODUCT_TYPES.TRIAL)
            {
                var getFAJson = new CmdImportMassObjectFromDatamart();
                getFAJson.Executed((DatamartController.ImportMassObjectFromDatamartSender.FromPrintFA), null);
                if (!getFAJson.IsContinuePrint)return;
            }
            var stateFinAnaliz = MyState<SFinAnaliz>(sender);
            var ctx = new CtxFinAnalysis(stateFinAnaliz.ObjectForEdit);

            using (var report = new FAReport())
            {                
                // The report JSON is built from the analysis and then extended with two pieces:
                // the mass-objects JSON stored on the analysis, and deals JSON derived from its
                // BankrupsyJson. GenerateJsonOnly is called only after both are attached.
                var jsonReport = ctx.PrepareDataToFAReport();

                jsonReport.AmaObjectJson = ctx.FinAnalysis.MassObjectsJson;

                jsonReport.DealsJson = global::Interop.Services.Deals.Models.BankrupsyJsonFabric.GetDealsJsonFromBankrupsyJson(ctx.FinAnalysis.BankrupsyJson);

                report.GenerateJsonOnly(jsonReport);
              
                // The scripting context is created from the template JSON while the report is
                // still undisposed.
                var context = new global::Interop.Services.ReportScriptingContext.ReportScriptingContext(report.GetJsonForTemplate());
                
                // The browser is kept in a field, so it stays referenced after Executed returns;
                // Navigate is asynchronous, and the page loads later.
                webBrowser = new WebBrowser();
                
                // ObjectForScripting exposes the context to the page's scripts as window.external.
                webBrowser.ObjectForScripting = context;
                
                
                webBrowser.Navigate(global::Interop.Services.InteropPathHelper.GetReportIndexPath());
                

            }
            GC.Collect();
        }

        private WebBrowser webBrowser;
        private void _webBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {

        }
    }

    public class CmdPrintBankrupsy : MainCommand
    {

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var stateFinAnaliz = MyState<SFinAnaliz>(sender);
            e.CanExecute = stateFinAnaliz != null;
                
        }

        /// <summary>
        /// Builds BankrupsyReportArgs from three things: the analysis held by the state's
        /// SCreateFA, its context variables, and the periods loaded for it through PeriodFacade. It
        /// turns them into a deals model with BankrupsyJsonFabric.TransformModel, then shows that
        /// model with the same args in a modal PDealsMainFrame.
        /// </summary>
        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Стейт фина
            var finAnaliz = MyState<SFinAnaliz>(sender);
            //Аргументы марша
            var args = new global::Interop.Services.Deals.Models.BankrupsyReportArgs
                           (finAnaliz.SCreateFA.ObjectForEdit, 
                            finAnaliz.SCreateFA.CtxFinAnalysis.FAVariables,
                            Home.Instance.PeriodFacade.GetByFinAnalysis(finAnaliz.SCreateFA.ObjectForEdit));

            //марш как таковой
            var bankrupsyJsonFabric = new global::Interop.Services.Deals.Models.BankrupsyJsonFabric(args);
            //и модель как таковая
            var dealsModel = bankrupsyJsonFabric.TransformModel();

            var bankrupsyModel = new SBankrupsy.PDealsMainFrame(dealsModel, args);

            bankrupsyModel.ShowDialog();
        }
    }
}
