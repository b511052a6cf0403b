/*
 * Defines the licence operations a concrete context must supply: licence and support checks,
 * contract and date lookups, applying developer packages and tracking a usage date. Only two
 * members have bodies. GetMachineInfo builds a fresh MachineInfo at the given level on each call,
 * and GetStatus composes a display text from HasValidLicence and HasValidSupport.
 */
using System;
using System.Collections;
using System.Text;
using GALRIRIX.Common;

namespace GALRIRIX.FA.License
{
	public abstract class LicenseContextBase
	{

		// Validates that the license is not expired, compromised, invalid
		// Actual validity is regulated by the developer
		public abstract bool HasValidLicence();
		public abstract bool HasValidLicence(string version);

		// Check if the support has been applied or not
		public abstract bool ApplySupportKey(string key);
		public abstract bool HasValidSupport();
		public abstract string GetContractNumber();		
		public abstract DateTime GetSupportDate();
		public abstract int GetCurrentProductVersion();

		public abstract ManagerProperties CreateManagerInfo(bool ForViewing);
		
		// Applies a developer generated license to active file
		public abstract LicenceInfo[] ApplyDeveloperPackage(string DevPkg);

		public MachineInfo GetMachineInfo(int MachineInfoLevel)
		{
			return new MachineInfo(MachineInfoLevel);
		}

		public abstract ArrayList GetLicenceList();

		public abstract DateTime GetInitDate();

		public abstract DateTime UsageDate();
		public abstract void UpdateUsageDate();
		public abstract void CreateUsageDate();

		/// <summary>
		/// Returns a string meant to be displayed that identifies the current
		/// licence status
		/// </summary>
		/// <returns></returns>
		public string GetStatus()
		{
			StringBuilder display = new StringBuilder();

			// Without a valid licence the method returns the unregistered message at once, and
			// support is never checked.
			if(HasValidLicence())
			{
				display.Append("Срок действия лицензии истек!" );
			}
			else
			{
				return "Продукт не зарегистрирован!";
			}

			if(HasValidSupport())
			{
				// The support date comes from GetSupportDate and is formatted with the current
				// culture's short date pattern.
				display.AppendFormat("Срок действия технической поддержки истекает {0}", GetSupportDate().ToShortDateString());
			}
			else
			{
				display.Append("Срок действия технической поддержки истек!");
			}

			return display.ToString();
		}

	}
}
