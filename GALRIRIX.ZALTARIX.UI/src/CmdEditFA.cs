/*
 * Opens the edit dialog for the current financial analysis: the SFinAnaliz state's object is
 * wrapped in an SCreateFA and edited in a VCreateFA window through the financial-analysis facade.
 */
using System.Windows;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда входных данных ФА
    /// </summary>
    public class CmdEditFA : BaseCommand
    {
        public CmdEditFA()
            : base("Сохранить финансовый анализ", "CmdEditFA", typeof(WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var stateFinAnaliz = MainCommand.MyState<SFinAnaliz>(sender);
            e.CanExecute = stateFinAnaliz != null;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // There is no null check here; Executed relies on CanExecute having found an
            // SFinAnaliz state for the sender. The dialog is 950 by 450.
            StandardFunctions.EditObject<CFinAnalysis, VCreateFA>(
                new SCreateFA(MainCommand.MyState<SFinAnaliz>(sender).ObjectForEdit), 
                Home.Instance.FinAnalizFacade, 
                new Size(950, 450));
        }
    }
}
