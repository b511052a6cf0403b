/*
 * Runs a two-page wizard that updates the database schema. The command is available only while
 * Home reports IsValidUpdateDB, and it refreshes the current page once the wizard returns true.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Обновление схемы базы данных
    /// </summary>
    public class CmdUpdateDB : MainCommand
    {
        public CmdUpdateDB()
            : base("Обновление базы данных", "CmdUpdateDB", typeof(WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GALRIRIX.BLL.Home.Instance.IsValidUpdateDB;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SUpdateDB state = new SUpdateDB();

            // Pages are passed in list order, VUpdateDB before VUpdateDBProcess; the two wrappers
            // differ in their boolean flags.
            List<VWizardPageWrapper> pages = new List<VWizardPageWrapper>()
            {
                new VWizardPageWrapper(new VUpdateDB(), false),              
                new VWizardPageWrapper(new VUpdateDBProcess(), true, true)
            };
            // A null result counts as false through ?? false, so only an explicit true triggers
            // the refresh.
            if (WizardStarter.Start(
                "Мастер обновления базы данных",
                pages,
                state,
                "Закрыть",
                null) ?? false)
            {
                NavigationCommands.Refresh.Execute(null, null);
            }
        }
    }
}
