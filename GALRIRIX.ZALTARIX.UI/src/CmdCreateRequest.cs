/*
 * Runs a one-page wizard that produces a registration request. When the wizard reports success, it
 * sets USER_REQUEST_SENT and refreshes the page. That flag makes PConfig run the key-application
 * wizard of CmdAppyKey when the main window renders. CmdAppyKey clears the flag after a key is
 * applied.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GALRIRIX.ZALTARIX.UI.Properties;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.FA.License.LicenseOnline.Controllers;

namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Создание запроса на регистрацию
  /// </summary>
  public class CmdCreateRequest : MainCommand
  {
    public CmdCreateRequest()
      : base("Создать запрос на регистрацию", "CmdCreateRequest", typeof(WMain))
    {
    }

    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // The sender has to be a PConfig, whose state decides CanCreateRequest. The other conditions
      // match CmdAppyKey.
      e.CanExecute = (BLL.Home.Instance.IsOldDBVersion || BLL.Home.Instance.IsValidDBVersion) && (sender as PConfig).MyState.CanCreateRequest
                    && BLL.Home.PROGRAM_TYPE != BLL.PRODUCT_TYPES.EMPTY
                    && LicenseOnlinePublicController.UseIronKeyRegistration;
    }


    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      var state = new SCreateRequest();
      var isSuccess = WizardStarter.Start("Процедура создания запроса на регистрацию",
        new List<VDialog>() { new VRequestText() },
      state, "Закрыть", null);
      // A null or false result leaves the flag untouched.
      if (isSuccess.HasValue && isSuccess.Value)
      {        
          SaveSettingsUserRequestSent();       
          NavigationCommands.Refresh.Execute(null, null);
      }    
    }

        private void SaveSettingsUserRequestSent()
        {
            // Settings.Default.Save persists the flag in user settings, so it survives a restart.
            Properties.Settings.Default.USER_REQUEST_SENT = true;
            Properties.Settings.Default.Save();
        }

  }
}
