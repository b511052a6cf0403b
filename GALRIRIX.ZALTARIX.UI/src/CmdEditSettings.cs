/*
 * Navigates from the financial-analysis page to its settings page, passing the analysis Id as
 * FinAnalysisArgs; enabled only when the sender has an SFinAnaliz state.
 */
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда настроек ФА
    /// </summary>
    public class CmdEditSettings : MainCommand
    {
        public CmdEditSettings()
            : base("Настройки", "CmdEditSettings", typeof(PFinSettings))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var stateFinAnaliz = MyState<SFinAnaliz>(sender);
            e.CanExecute = stateFinAnaliz != null;
        }


        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SFinAnaliz sFinAnaliz = MyState<SFinAnaliz>(sender);
                
            // Only the Id travels to the settings page, not the object, and it is placed in
            // GoPage.Context before Execute is called with null arguments.
            MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FinSettings, 
                new FinAnalysisArgs(sFinAnaliz.ObjectForEdit.Id));
               
            MainCommands.GoPage.Execute(null, null);
                
        }
    }
}
