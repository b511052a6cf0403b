/*
 * Prints the financial analysis document for the current factor values page. It loads the analysis
 * by id and builds report data through CtxFinAnalysis. FAReport turns that data into JSON, which
 * is handed to a WinForms WebBrowser as its scripting object before the browser navigates to the
 * report index page.
 */
using System.Windows.Input;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.BLL;
using GALRIRIX.ZALTARIX.Reports;
using GALRIRIX.ReportGeneration;
using GALRIRIX.ReportGeneration.Domain;
using System.Windows.Forms;
using System;
using Interop.Services;
using Interop.Services.ReportScriptingContext;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Печать документа ФА
    /// </summary>
    public class CmdFVPrintFA : MainCommand
  {
    private WebBrowser _webBrowser;

    public CmdFVPrintFA()
      : base("Печать документа ФА", "CmdPrintFA", typeof(WMain))
    {
    }

    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
            // Always enabled, although Executed needs the sender's state to be an
            // SFactorValuesList.
            e.CanExecute = true;
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      SFactorValuesList state = MyState<SFactorValuesList>(sender);

      var finAnalysis = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(state.FinAnalysisId);
            
      var ctx = new CtxFinAnalysis(finAnalysis);
      using (var fa = new FAReport())
      {
        // The browser is held in a field, so it stays referenced after Executed returns. Each run
        // replaces it with a new one.
        _webBrowser = new WebBrowser();
        var doc = ctx.PrepareDataToFAReport();
        // The mass-objects JSON of the analysis is set on the document before it is passed to
        // GenerateJsonOnly.
        doc.AmaObjectJson = ctx.FinAnalysis.MassObjectsJson;
        fa.GenerateJsonOnly(doc);
                // GetJsonForTemplate is read after GenerateJsonOnly and before the report is
                // disposed at the end of the using block.
                var reportScriptingContext = new ReportScriptingContext(fa.GetJsonForTemplate());
                _webBrowser.ObjectForScripting = reportScriptingContext;
                _webBrowser.Navigate(InteropPathHelper.GetReportIndexPath());

      }
      GC.Collect();
    }
  }
}
