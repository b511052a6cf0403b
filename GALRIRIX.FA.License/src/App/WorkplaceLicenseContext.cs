/*
 * Supplies a license context that only reads the online license. The constructor loads the license
 * once through LicenseStatus.GetLicenseData, and the overrides answer support-date, validity and
 * contract-number queries from that stored value. Unlike the registration context, it has no
 * registration or iron key fallback, so a failure to load ends construction. Base members that
 * this mode does not support throw NotImplementedException.
 */
using System;
using GALRIRIX.FA.License.ServerLicense.Models;
using ServerLicenseContext=GALRIRIX.FA.License.LicenseContextBase;

namespace App
{
    internal sealed class WorkplaceLicenseContext : ServerLicenseContext, GALRIRIX.FA.License.ILicenseOnline
    {
         #region Implemented 

        public license_unpacked UnpackedLicense
        {
            get { return _licenseUnpacked; }
        }

        #endregion

        #region Private Constructors

        private readonly LicenseStatus licenseOnlineController = new LicenseStatus();
        #endregion

        #region Constructors                

        public WorkplaceLicenseContext()
        {
            try
            {
                // No blocked check is made here, unlike the registration context; whatever
                // GetLicenseData returns, including null, is stored.
                _licenseUnpacked = licenseOnlineController.GetLicenseData();
            }
            catch (Lib.LicenseControl.LicenseException)
            {
                // The LicenseException is rethrown unchanged with its stack trace, and other
                // exception types are not caught either, so any failure leaves the caller without
                // an instance.
                throw;
            }
        }

        private readonly license_unpacked _licenseUnpacked;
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

        public override string GetContractNumber()
        {
            return licenseOnlineController.GetContractNumber();
        }

        #region Not implemented

        /// <summary>
        /// Every member from here down throws NotImplementedException with a message from the
        /// resources.
        /// </summary>
        public override GALRIRIX.FA.License.LicenceInfo[] ApplyDeveloperPackage(string DevPkg)
        {
            throw new NotImplementedException(Resources.ResourceMessages.cb());
        }

        public override bool ApplySupportKey(string key)
        {
            throw new NotImplementedException(Resources.ResourceMessages.cC());
        }

        public override GALRIRIX.FA.License.ManagerProperties CreateManagerInfo(bool ForViewing)
        {
            throw new NotImplementedException(Resources.ResourceMessages.cc());
        }

        public override void CreateUsageDate()
        {
            throw new NotImplementedException(Resources.ResourceMessages.cD());
        }

        public override int GetCurrentProductVersion()
        {
            throw new NotImplementedException(Resources.ResourceMessages.cd());
        }

        public override DateTime GetInitDate()
        {
            throw new NotImplementedException(Resources.ResourceMessages.cE());
        }

        public override System.Collections.ArrayList GetLicenceList()
        {
            throw new NotImplementedException(Resources.ResourceMessages.ce());
        }

        public override void UpdateUsageDate()
        {
            throw new NotImplementedException(Resources.ResourceMessages.cF());
        }

        public override DateTime UsageDate()
        {
            throw new NotImplementedException(Resources.ResourceMessages.cf());
        }

        #endregion

        #endregion 
    }
}
