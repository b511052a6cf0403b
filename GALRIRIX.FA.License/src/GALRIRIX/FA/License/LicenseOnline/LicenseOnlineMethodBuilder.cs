/*
 * Bundles host-supplied callbacks into one object: saving and reading proxy settings, showing the
 * old registration form, getting the product version and the background-update flag.
 * LicenseSource.SetLicenseMethodBuilder hands it to LicenseStatus.
 */
using App;
using GALRIRIX.FA.License.ServerLicense.Models;

namespace GALRIRIX.FA.License.LicenseOnline
{
    public class LicenseOnlineMethodBuilder
    {
        public delegate void SaveProxySettings(ProxySettings settings);
        public delegate ProxySettings GetProxySettings();
        public delegate void ShowFormOldRegistration();
        public delegate string GetProductVersion();
        public delegate bool IsBackgroundUpdate();

        public SaveProxySettings saveProxySettings { get; set; }
        public GetProxySettings getProxySettings { get; set; }
        public ShowFormOldRegistration showFormOldRegistration { get; set; }
        public GetProductVersion getProductVersion { get; set; }
        public IsBackgroundUpdate isBackgroundUpdate { get; set; }
    }
}
