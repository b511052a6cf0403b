/*
 * Supplies a license context for the online license. If that license cannot be loaded or is
 * blocked, it falls back to iron key registration or to the online registration dialog. The
 * constructor reads the license once into a readonly field through LicenseStatus. Every later
 * check, such as the support date or license and support validity, is answered by that same
 * LicenseStatus from the stored value. Base context members that this mode does not support throw
 * NotImplementedException.
 */
using System;
using GALRIRIX.FA.License.LicenseOnline.Controllers;
using GALRIRIX.FA.License.ServerLicense.Models;
using ServerLicenseContext=GALRIRIX.FA.License.LicenseContextBase;

namespace App
{
    internal sealed class RegistrationLicenseContext : ServerLicenseContext, GALRIRIX.FA.License.ILicenseOnline
    {
        #region Implemented 

        public license_unpacked UnpackedLicense
        {
            get { return _licenseUnpacked; }
        }

        public bool IsRegistrationSuccessComplited { get; private set; }

        #endregion

        #region Private Constructors

        /// <summary>
        /// Both helpers are field initializers, so they exist before the constructor body runs and
        /// uses them.
        /// </summary>
        private readonly LicenseStatus licenseOnlineController = new LicenseStatus();
        private readonly LicenseRegistrationHelper licenseOnlineRegistrationController = new LicenseRegistrationHelper();
        #endregion

        #region Constructors                

        public RegistrationLicenseContext()
        {
            try
            {
                // A blocked license is still stored here before the exception below, so
                // UnpackedLicense returns it; if GetLicense throws, the field stays null.
                _licenseUnpacked = licenseOnlineController.GetLicense();
                if (!string.IsNullOrEmpty(_licenseUnpacked?.blocked))
                {
                    // The bare catch below also catches this exception, so a blocked license takes
                    // the same fallback path as a failed load.
                    throw new Lib.LicenseControl.LicenseException(Resources.ResourceMessages.Cw());
                }
            }
            catch
            {
                // не удалось проверить лицензию
                // Пробуем запустить регистрацию iron_key
                if (licenseOnlineController.HasIronKeyLicense())
                {
                    // Only sets the shared static flag; no dialog is shown and
                    // IsRegistrationSuccessComplited stays false.
                    LicenseStatus.UseIronKeyRegistration = true;
                }
                else
                {
                   LicenseOnlineRegistration();
                }
            }
        }

        private void LicenseOnlineRegistration()
        {
            // The stored license is not read again after the dialog, so the checks below still use
            // the value read before registration.
            IsRegistrationSuccessComplited = licenseOnlineRegistrationController.ShowRegistrationForm();
        }

        private readonly license_unpacked _licenseUnpacked;

        public override string GetContractNumber()
        {
            return licenseOnlineController.GetContractNumber();
        }
        #endregion 

        #region Overrides

        public override DateTime GetSupportDate()
        {
            return licenseOnlineController.GetSupportDate(_licenseUnpacked);
        }

        public override bool HasValidLicence()
        {
            return licenseOnlineController.HasValidLicence(_licenseUnpacked);
        }

        public override bool HasValidLicence(string version)
        {
            return licenseOnlineController.HasValidLicence(_licenseUnpacked);
        }

        public override bool HasValidSupport()
        {
            return licenseOnlineController.HasValidSupport(_licenseUnpacked);
        }

        #region Not implemented

        /// <summary>
        /// Every member from here to the end of the class throws NotImplementedException with a
        /// message from the resources.
        /// </summary>
        public override GALRIRIX.FA.License.LicenceInfo[] ApplyDeveloperPackage(string DevPkg)
        {
            throw new NotImplementedException(Resources.ResourceMessages.CX());
        }

        public override bool ApplySupportKey(string key)
        {
            throw new NotImplementedException(Resources.ResourceMessages.Cx());
        }

        public override GALRIRIX.FA.License.ManagerProperties CreateManagerInfo(bool ForViewing)
        {
            throw new NotImplementedException(Resources.ResourceMessages.CY());
        }

        public override void CreateUsageDate()
        {
            throw new NotImplementedException(Resources.ResourceMessages.Cy());
        }

        public override int GetCurrentProductVersion()
        {
            throw new NotImplementedException(Resources.ResourceMessages.CZ());
        }

        public override DateTime GetInitDate()
        {
            throw new NotImplementedException(Resources.ResourceMessages.Cz());
        }

        public override System.Collections.ArrayList GetLicenceList()
        {
            throw new NotImplementedException(Resources.ResourceMessages.cA());
        }

        public override void UpdateUsageDate()
        {
            throw new NotImplementedException(Resources.ResourceMessages.ca());
        }

        public override DateTime UsageDate()
        {
            throw new NotImplementedException(Resources.ResourceMessages.cB());
        }

        #endregion 

        #endregion 
    }
}
