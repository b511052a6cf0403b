/*
 * Opens the Rosstat balance import dialog for the debtor of a financial analysis, identified by
 * its INN. Executed takes the SCreateFA held by the sender's SFinAnaliz state; when that is null,
 * it falls back to a state built from the application's active analysis. Without either, or
 * without a Deptor, nothing opens. The public overload skips these lookups and opens the dialog
 * for a given state directly.
 */
using System.Windows.Input;
using GALRIRIX.ZALTARIX.UI.Rosstat;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Команда импорта балансов с Росстата
    /// </summary>
    public class CmdGetBalancesFromRosstat : BaseCommand
    {
        public CmdGetBalancesFromRosstat()
            : base("Импорт балансов с Росстата", "CmdImportDeals", typeof(WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var stateFinAnaliz = MainCommand.MyState<SFinAnaliz>(sender);
            // Disabled when there is no state or no analysis object, or when the analysis is kept
            // in quarterly steps.
            e.CanExecute = stateFinAnaliz != null && stateFinAnaliz.ObjectForEdit != null &&
                           !stateFinAnaliz.IsFinAnalizeStepQuarter;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SCreateFA sCreateFA = MainCommand.MyState<SFinAnaliz>(sender).SCreateFA;
            
            if (sCreateFA == null)
            {
                SCreateFA tmp = GetActiveFinAnalysisStateOrDefault();
                if (tmp == null)
                {
                    return;
                }

                sCreateFA = tmp;
            }

            if (sCreateFA != null && sCreateFA.Deptor != null)
            {
                var rosstatView = new RosstatView(sCreateFA, sCreateFA.Deptor.INN);
                rosstatView.ShowDialog();    
            }
        }

        
        /// <summary>
        /// Returns null when Home has no active analysis Id; otherwise it loads that analysis
        /// through the facade by Id and wraps it in a fresh SCreateFA.
        /// </summary>
        private SCreateFA GetActiveFinAnalysisStateOrDefault()
        {
            var activeFinAnalysisId = Home.Instance.ActiveFinAnalysisId;
            if (!activeFinAnalysisId.HasValue)
            {
                return null;
            }
            return new SCreateFA(Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(activeFinAnalysisId.Value));
        }

        public void Executed(SCreateFA sCreateFa)
        {
            // Unlike the routed Executed, this overload checks neither the state nor its Deptor
            // for null.
            var rosstatView = new RosstatView(sCreateFa, sCreateFa.Deptor.INN);
            rosstatView.ShowDialog();
        }
    }
}
