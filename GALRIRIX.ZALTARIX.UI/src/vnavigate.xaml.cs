/*
 * The navigation area creates its own SNavigate as DataContext, sets up that state's key bindings
 * and job, then labels the product edition. Executed passes any command parameter on to
 * NavigationCommands.NavigateJournal with no target, and CanExecute always allows the command.
 */
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика навигационной области
    /// </summary>
    public partial class VNavigate : VBase
    {
        public VNavigate()
        {
            InitializeComponent();

            SNavigate mystate = new SNavigate();
            DataContext = mystate;

            mystate.InitKeyBinding();
            mystate.InitJob();

            if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL)
                VersionLabel.Content = "«ТРИАЛ» ВЕРСИЯ";
            else
                VersionLabel.Content = "«ПРО» ВЕРСИЯ";
        }

        public void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationCommands.NavigateJournal.Execute(e.Parameter, null);
        }

        public void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
