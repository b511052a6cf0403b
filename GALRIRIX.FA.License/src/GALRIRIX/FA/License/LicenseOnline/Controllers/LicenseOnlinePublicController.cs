/*
 * Exposes the internal App licensing helpers to the rest of the program through static members. It
 * forwards the iron key flag and proxy settings from LicenseStatus, opens the registration and
 * workplace blocking dialogs, and uploads debtors. It also owns the static event raised when
 * registration succeeds, which fires from OnlineRegistration after a successful dialog and from
 * RaiseRegistrationSuccess after a workplace transfer.
 */
using System.Collections.Generic;
using GALRIRIX.FA.License.LicenseOnline.UI.Registration;
using GALRIRIX.FA.License.ServerLicense.Models;

namespace GALRIRIX.FA.License.LicenseOnline.Controllers
{
    public class LicenseOnlinePublicController
    {
        public delegate void RegistrationSuccessComplitedHandler();

        /// <summary>
        /// Static, so subscribers stay referenced for the life of the process until they
        /// unsubscribe.
        /// </summary>
        public static event RegistrationSuccessComplitedHandler RegistrationSuccessComplited;

        public static bool UseIronKeyRegistration
        {
            get { return global::App.LicenseStatus.UseIronKeyRegistration; }
        }

        public static ProxySettings GetProxySettings()
        {
            return global::App.LicenseStatus.GetProxySettings();
        }
        
        public static bool OnlineRegistration()
        {
            // Each call creates a new helper, so no helper state is kept between calls.
            bool result = new global::App.LicenseRegistrationHelper().ShowRegistrationForm();
            if (result)
            {
                // Copied to a local so that a subscriber removed between the null check and the
                // call cannot cause a NullReferenceException.
                RegistrationSuccessComplitedHandler handler = RegistrationSuccessComplited;
                if (handler != null)
                {
                    handler();
                }
            }

            return result;
        }

        internal static void RaiseRegistrationSuccess()
        {
            RegistrationSuccessComplited?.Invoke();
        }

        public static void BlockingWorkplace()
        {
            new global::App.LicenseRegistrationHelper().ShowBlockingWorkplaceForm();
        }

        public static void SaveDebtorsOnServer(List<debtor> debtors, string licenseId)
        {
            new global::App.LicenseRegistrationHelper().SaveDebtorsOnServer(debtors, licenseId);
        }
    }
}
