/*
 * Runs online application registration when no valid licence exists. CanExecute requires iron-key
 * registration to be off. CmdAppyKey, CmdCreateRequest and CmdActivatingSupport require it on, so
 * the two registration paths depend on opposite values of the same flag.
 */
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIKernel;
using GALRIRIX.FA.License.LicenseOnline.Controllers;

namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Регистрация приложения
  /// </summary>
  public class CmdRegApp : MainCommand
  {
    public CmdRegApp()
      : base("Регистрация приложения", "CmdRegApp", typeof(WMain))
    {
    }

    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = !Home.Instance.HasValidLicence 
                    && BLL.Home.PROGRAM_TYPE != BLL.PRODUCT_TYPES.EMPTY
                    && !LicenseOnlinePublicController.UseIronKeyRegistration;
    }
    private void Finish()
    {
      UIKernel.Settings.Instance.Home.Init();      
      MainCommands.LogoutAdmin.Executed(null, null);
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // Only a true result from OnlineRegistration leads to Finish. Finish reinitialises Home and
      // logs the administrator out, as CmdAppyKey does after applying a key.
      if (LicenseOnlinePublicController.OnlineRegistration())
          Finish();
    }      
  }
}
