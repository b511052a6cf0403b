/*
 * Reads BIOS identity fields from the WMI class Win32_BIOS, or takes them directly from
 * constructor arguments. When the BIOS reports no serial number, the serial is taken from
 * Win32_BaseBoard instead. Every property returns an empty string when WMI does not supply the
 * value.
 */
using System;
using System.Management;

using System.Security.Cryptography;
using GALRIRIX.Common;


namespace GALRIRIX.FA.License
{
    class WMI_BIOSInfo
    {
        string _Name = string.Empty;
        string _Caption = string.Empty;
        string _SerialNumber = string.Empty;
        string _SMBIOSBIOSVersion = string.Empty;
        string _SMBIOSMajorVersion = string.Empty;
        string _SMBIOSMinorVersion = string.Empty;
        string _Version = string.Empty;

        public string Name
        {
            get { return _Name; }
        }

        public string Caption
        {
            get { return _Caption; }
        }

        public string SerialNumber
        {
            get { return _SerialNumber; }
        }

        public string SMBIOSBIOSVersion
        {
            get { return _SMBIOSBIOSVersion; }
        }

        public string SMBIOSMajorVersion
        {
            get { return _SMBIOSMajorVersion; }
        }

        public string SMBIOSMinorVersion
        {
            get { return _SMBIOSMinorVersion; }
        }

        public string Version
        {
            get { return _Version; }
        }

        public WMI_BIOSInfo(int MachineInfoLevel)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
            // If several BIOS objects are returned, each non-null property overwrites the one
            // before it, so the last object's value wins.
            foreach (ManagementObject managementObject in searcher.Get())
            {
                if (managementObject["Name"] != null)
                    _Name = managementObject["Name"].ToString();
                if (managementObject["Caption"] != null)
                    _Caption = managementObject["Caption"].ToString();
                if (managementObject["SerialNumber"] != null)
                    _SerialNumber = managementObject["SerialNumber"].ToString();
                if (managementObject["SMBIOSBIOSVersion"] != null)
                    _SMBIOSBIOSVersion = managementObject["SMBIOSBIOSVersion"].ToString();
                if (managementObject["SMBIOSMajorVersion"] != null)
                    _SMBIOSMajorVersion = managementObject["SMBIOSMajorVersion"].ToString();
                if (managementObject["SMBIOSMinorVersion"] != null)
                    _SMBIOSMinorVersion = managementObject["SMBIOSMinorVersion"].ToString();
                if (managementObject["Version"] != null)
                    _Version = managementObject["Version"].ToString();
            }

            // This fallback runs only when the BIOS gave no serial at all.
            if (string.IsNullOrEmpty(_SerialNumber))
            {
                ManagementObjectSearcher searcher2 = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                foreach (ManagementObject managementObject in searcher2.Get())
                {
                    if (managementObject["SerialNumber"] != null)
                    {
                        // Once a board serial is set, a later board replaces it only if it holds
                        // the literal text "System Serial Number". For example, if the first board
                        // reports that text and the second reports "ABC123", the result is
                        // "ABC123".
                        if (string.IsNullOrEmpty(_SerialNumber) || _SerialNumber == "System Serial Number")
                            _SerialNumber = managementObject["SerialNumber"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Builds an instance from the given values with no WMI query.
        /// </summary>
        public WMI_BIOSInfo(string AName, string ACaption, string ASerialNumber, string ASMBIOSBIOSVersion,
            string ASMBIOSMajorVersion, string ASMBIOSMinorVersion, string AVersion)
        {
            _Name = AName;
            _Caption = ACaption;
            _SerialNumber = ASerialNumber;
            _SMBIOSBIOSVersion = ASMBIOSBIOSVersion;
            _SMBIOSMajorVersion = ASMBIOSMajorVersion;
            _SMBIOSMinorVersion = ASMBIOSMinorVersion;
            _Version = AVersion;
        }
    }
}
