/*
 * Reads operating-system fields from the WMI class Win32_OperatingSystem, and MachineInfoLevel
 * decides which fields are read and how they are normalized. At level 1 and above, Name is cut at
 * its second '|'. Level 3 adds install date, registered user and system directory. Boot device is
 * read only below level 1, and from level 2 some values are upper-cased. The second constructor
 * sets the fields directly with no query.
 */
using System;
using System.Management;
using GALRIRIX.Common;

namespace GALRIRIX.FA.License
{
    class WMI_OSInfo
    {
        string _BootDevice = string.Empty;
        string _Name = string.Empty;
        /// <summary>
        /// Holds the full Name exactly as WMI reports it, before any cutting or upper-casing; Name
        /// itself may be changed.
        /// </summary>
        string _nameOriginal = string.Empty;
        string _servicePack = string.Empty;
        DateTime _InstallDate = DateTime.MinValue;
        string _RegisteredUser = string.Empty;
        string _SerialNumber = string.Empty;
        string _SystemDirectory = string.Empty;

        public string BootDevice
        {
            get { return _BootDevice; }
        }

        public string Name
        {
            get { return _Name; }
        }

        public string NameOriginal
        {
            get { return _nameOriginal; }
        }

        public string ServicePack
        {
            get { return _servicePack; }
        }
        public DateTime InstallDate
        {
            get { return _InstallDate; }
        }

        public string RegisteredUser
        {
            get { return _RegisteredUser; }
        }

        public string SerialNumber
        {
            get { return _SerialNumber; }
        }

        public string SystemDirectory
        {
            get { return _SystemDirectory; }
        }

        public WMI_OSInfo(int MachineInfoLevel)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            foreach (ManagementObject managementObject in searcher.Get())
            {
                if (managementObject["Name"] != null)
                {
                    // Service pack is read only when a name exists.
                    _Name = _nameOriginal  = managementObject["Name"].ToString();
                    if (managementObject["CSDVersion"] != null)
                        _servicePack = managementObject["CSDVersion"].ToString();
                }

                if (MachineInfoLevel >= 1)
                {
                    int n = _Name.IndexOf("|");
                    // Cuts the name just before the second '|'. For example, "A|B|C" gives n = 1
                    // and n1 = 3, so the result is "A|B". The check that n + 1 is less than the
                    // length keeps the search start inside the string.
                    if (n > -1 && n + 1 < _Name.Length)
                    {
                        int n1 = _Name.IndexOf("|", n + 1);
                        if (n1 > -1)
                            _Name = _Name.Substring(0, n1);
                    }
                }

                if (MachineInfoLevel == 3)
                {
                    try
                    {
                        // WMI datetimes begin with a 14-digit yyyyMMddHHmmss part, followed by
                        // fractions and an offset. Only that prefix is parsed.
                        DateTime dt = DateTime.ParseExact(
                            managementObject["InstallDate"].ToString().Substring(0, 14), "yyyyMMddHHmmss", null);

                        _InstallDate = dt;
                    }
                    catch (Exception)
                    {
                        // A missing value (null), a short string or a bad format all end here and
                        // set a fixed date.
                        _InstallDate = new DateTime(1976, 2, 3);
                    }

                    if (managementObject["RegisteredUser"] != null)
                        _RegisteredUser = managementObject["RegisteredUser"].ToString();

                    if (managementObject["SystemDirectory"] != null)
                        _SystemDirectory = managementObject["SystemDirectory"].ToString();
                }

                // The boot device is read only at levels below 1, so at higher levels it stays
                // empty.
                if (MachineInfoLevel < 1 && managementObject["BootDevice"] != null)
                    _BootDevice = managementObject["BootDevice"].ToString();

                if (managementObject["SerialNumber"] != null)
                    _SerialNumber = managementObject["SerialNumber"].ToString();

                // RegisteredUser and NameOriginal are left in their original case.
                if (MachineInfoLevel >= 2)
                {
                    _Name = _Name.ToUpper();
                    _SerialNumber = _SerialNumber.ToUpper();
                    _SystemDirectory = _SystemDirectory.ToUpper();
                }
            }
        }

        /// <summary>
        /// Only the listed fields are set; NameOriginal and ServicePack stay empty.
        /// </summary>
        public WMI_OSInfo(string ABootDevice, string AName, DateTime AInstallDate, string ARegisteredUser,
            string ASerialNumber, string ASystemDirectory)
        {
            _BootDevice = ABootDevice;
            _Name = AName;
            _InstallDate = AInstallDate;
            _RegisteredUser = ARegisteredUser;
            _SerialNumber = ASerialNumber;
            _SystemDirectory = ASystemDirectory;
        }
    }
}
