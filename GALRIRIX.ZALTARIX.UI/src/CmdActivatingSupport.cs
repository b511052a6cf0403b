/*
 * Opens the modal support-code activation window from the main window's command set. The command
 * is enabled when a product type is set and LicenseOnlinePublicController reports iron-key
 * registration.
 */
using System.Windows;
using System.Windows.Input;
using GALRIRIX.ZALTARIX.UI.Properties;
using GALRIRIX.UIKernel;
using GALRIRIX.FA.License.LicenseOnline.Controllers;

namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Активировать код техподдержки
  /// </summary>
  public class CmdActivatingSupport : MainCommand
  {
    public CmdActivatingSupport()
      : base("Активировать код техподдержки", "CmdActiveSupport", typeof(WMain))
    {
    }

    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = BLL.Home.PROGRAM_TYPE != BLL.PRODUCT_TYPES.EMPTY && LicenseOnlinePublicController.UseIronKeyRegistration;
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // The dialog is owned by the main window and copies its icon.
      var window = new WActivatingSupport{Owner = Application.Current.MainWindow, Icon = Application.Current.MainWindow.Icon};
      // The state is given the window itself before it becomes the DataContext. ShowDialog blocks
      // until the window closes.
      var state = new SActivatingSupport(window);
      window.DataContext = state;
      window.ShowDialog();
    }

  }
}
