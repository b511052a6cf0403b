/*
 * Base for the configuration commands that change database settings, such as CmdChangeDBPath and
 * CmdReset. It enables them only while the configuration view is shown. It gives them two steps:
 * ReconnectDB saves user settings and refreshes navigation, and Clear saves the host config. The
 * state field is filled by subclasses from MainState.
 */
using System.Windows.Input;
using GALRIRIX.UIKernel;
using GALRIRIX.ZALTARIX.UI.Properties;
using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    public class CmdChangeDBBase : MainCommand
    {
        protected SMainBase state;

        public CmdChangeDBBase(string descr, string command)
            : base(descr, command, typeof(WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SMainBase.IsConfigView;
        }


        protected void ReconnectDB()
        {
            // Subclasses update BaseHome before calling this, so the saved settings and the
            // refresh both see the new values.
            Properties.Settings.Default.Save();
            NavigationCommands.Refresh.Execute(null, null);
        }

        protected void Clear(object sender )
        {
          var view = MainView(sender);          
          AppConfig.Instance.SaveHostConfig();
        }
    }
}
