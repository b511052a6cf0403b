/*
 * Runs a one-page wizard where the user enters a registration key, then applies it through
 * Home.Instance.UpdateKey. On success it clears the USER_REQUEST_SENT setting that
 * CmdCreateRequest sets. While that setting is true, PConfig reopens this wizard when the main
 * window renders. After clearing it, the command reinitialises Home and logs the administrator
 * out.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.ZALTARIX.UI.Properties;
using GALRIRIX.FA.License.LicenseOnline.Controllers;

namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Показать процедуру загрузки ключа активации
  /// </summary>
  public class CmdAppyKey : MainCommand
  {
    public CmdAppyKey()
      : base("Применить ключ регистрации", "CmdAppyKey", typeof(WMain))
    {
    }

    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Enabled for an old or a current database version, a set product type and iron-key
      // registration.
      e.CanExecute = (BLL.Home.Instance.IsOldDBVersion || BLL.Home.Instance.IsValidDBVersion) && BLL.Home.PROGRAM_TYPE != BLL.PRODUCT_TYPES.EMPTY
                    && LicenseOnlinePublicController.UseIronKeyRegistration;
    }
    
    private void SaveSettingsUserRequestSent() 
    {
        Properties.Settings.Default.USER_REQUEST_SENT = false;
        Properties.Settings.Default.Save();
    }
    private void Finish()
    {
      // Home is reinitialised first, then the admin logout handler is called directly with a null
      // sender and null args.
      UIKernel.Settings.Instance.Home.Init();       
      MainCommands.LogoutAdmin.Executed(null, null);
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      var state = new SApplyKey();

      var pages = new List<VDialog>() { new VKeyText() };
      // A null dialog result counts as cancel through ?? false.
      if (WizardStarter.Start("Процедура применения ключа регистрации", pages, state, null) ?? false)
      {
        // Exceptions from UpdateKey, the settings save and Finish all land in the same catch,
        // which logs the error and shows the invalid-key warning. If UpdateKey throws,
        // USER_REQUEST_SENT is left unchanged.
        try
        {
          //Загружаем лицензию
          Home.Instance.UpdateKey(state.KeyText);                      
          SaveSettingsUserRequestSent();
          Finish();
        }
        catch (Exception ex)
        {
            BaseCommand._log.Error("License error", ex);
            Alert.Warning(Application.Current.MainWindow, "Введен неверный ключ регистрации.\nОбратитесь в Сервисный центр ООО «Альфа-Сервис».");
        }
      }
    }       

  }
}
