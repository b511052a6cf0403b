/*
 * Gives the online licensing component callbacks into the application. Proxy settings are read and
 * saved through CmdOpenNetSettings, copied field by field between ProxySettings and
 * SInternetConnection. The product version and background-update flag are read from Home and the
 * UI settings each time they are asked for. Each proxy callback first initializes SettingsProvider
 * with the product config folder, because the builder is registered in the App constructor, before
 * InitDB runs.
 */
using GALRIRIX.ZALTARIX.UI;
using GALRIRIX.BLL;
using GALRIRIX.FA.License.LicenseOnline;
using GALRIRIX.FA.License.ServerLicense.Models;
using GALRIRIX.UIBase;

namespace GALRIRIX.FA.App {
  class LicenseOnlineBuilder {
    public static LicenseOnlineMethodBuilder PrepareLicenseMethodBuilder() {
      return new LicenseOnlineMethodBuilder {
        saveProxySettings = SaveProxySettings,
        getProxySettings = GetProxySettings,
        getProductVersion = () => { return Home.PRODUCT_VERSION.ToString(); },
        isBackgroundUpdate = () => { return GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.IS_BACKGROUND_UPDATE; }
      };
    }

    private static void SaveProxySettings(FA.License.ServerLicense.Models.ProxySettings settings) {
      SettingsProvider.Initialize("Northsoft\\FA");
      (new CmdOpenNetSettings()).SaveInternetSettings(new SInternetConnection { 
        UseProxy = settings.USE_PROXY,
        Address = settings.PROXY_ADDRESS,
        Port = settings.PROXY_PORT,
        Login = settings.PROXY_LOGIN,
        Password = settings.PROXY_PASSWORD
      });
    }
    private static FA.License.ServerLicense.Models.ProxySettings GetProxySettings() {
      SettingsProvider.Initialize("Northsoft\\FA");
      var settings = (new CmdOpenNetSettings()).GetState();
      return new FA.License.ServerLicense.Models.ProxySettings { 
        USE_PROXY = settings.UseProxy,
        PROXY_ADDRESS = settings.Address,
        PROXY_PORT = settings.Port,
        PROXY_LOGIN = settings.Login,
        PROXY_PASSWORD = settings.Password
      };
    }

  }
}
