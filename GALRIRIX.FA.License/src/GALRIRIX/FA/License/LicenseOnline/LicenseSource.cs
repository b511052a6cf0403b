/*
 * Chooses which license context the application runs under and forwards the host's callback bundle
 * to LicenseStatus. GetLicenseSource always returns a fresh LicenseContext.
 */
using App;
using GALRIRIX.FA.License.ServerLicense.Models;

namespace GALRIRIX.FA.License.LicenseOnline
{
    public class LicenseSource
    {
        public static LicenseContextBase CurrentLicenseContext { get; private set; }

        public static LicenseContextBase GetLicenseSource()
        {
            return new LicenseContext();
        }

        /// <summary>
        /// Picks the context in priority order. A completed registration yields a workplace
        /// context. Otherwise, without IronKey registration, the registration context itself is
        /// returned. Otherwise a plain LicenseContext is returned.
        /// </summary>
        private static LicenseContextBase GetLicenseSourceInternal()
        {
            var registrationLicenseContext = new RegistrationLicenseContext();

            if (registrationLicenseContext.IsRegistrationSuccessComplited == true)
            {
                return new WorkplaceLicenseContext();
            }
            else if (!LicenseStatus.UseIronKeyRegistration)
            {
                return registrationLicenseContext;
            }
            else
            {
                return new LicenseContext();
            }
        }

        public static void SetLicenseMethodBuilder (LicenseOnlineMethodBuilder builder)
        {
            LicenseStatus.SetMethodBuilder(builder);
        }
    }
}
