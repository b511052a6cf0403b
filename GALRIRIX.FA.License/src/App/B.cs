/*
 * Reads firmware, disk and operating-system details through WMI into three read-only snapshot
 * classes. Each class is filled in one of two ways: its level constructor queries WMI, and its
 * other constructor copies given values. Every query string and property name comes from
 * Resources.ResourceMessages, so the code shows only which property lands in which field. The int
 * level decides how much is collected and how it is normalised. Disk drives are read only at level
 * 3, and the OS name is shortened from level 1 and upper-cased from level 2. The classes share no
 * state, and each instance owns its own fields and lists.
 */
using System;
using System.Collections;
using System.Management;

namespace App
{
    internal class BiosInfo
    {
        /// <summary>
        /// The level constructor leaves any value WMI never reports as an empty string, so these
        /// fields read as empty rather than null.
        /// </summary>
        private String _Name = String.Empty;
        private String _Caption = String.Empty;
        private String _SerialNumber = String.Empty;

        private String _SMBIOSBIOSVersion = String.Empty;
        private String _SMBIOSMajorVersion = String.Empty;
        private String _SMBIOSMinorVersion = String.Empty;
        private String _Version = String.Empty;

        /// <summary> Конструктор для класса WMIBIOS </summary>
        public BiosInfo(int level)
        {
            // Each returned object overwrites every field it has a non-null value for, so with
            // several results the last one wins for each property; level plays no part here.
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(Resources.ResourceMessages.BA());
            foreach (ManagementObject managementObject in managementObjectSearcher.Get())
            {
                if (managementObject[Resources.ResourceMessages.Ba()] != null) _Name = managementObject[Resources.ResourceMessages.Ba()].ToString();
                if (managementObject[Resources.ResourceMessages.BB()] != null) _Caption = managementObject[Resources.ResourceMessages.BB()].ToString();
                if (managementObject[Resources.ResourceMessages.Bb()] != null) _SerialNumber = managementObject[Resources.ResourceMessages.Bb()].ToString();
                if (managementObject[Resources.ResourceMessages.BC()] != null) _SMBIOSBIOSVersion = managementObject[Resources.ResourceMessages.BC()].ToString();
                if (managementObject[Resources.ResourceMessages.Bc()] != null) _SMBIOSMajorVersion = managementObject[Resources.ResourceMessages.Bc()].ToString();
                if (managementObject[Resources.ResourceMessages.BD()] != null) _SMBIOSMinorVersion = managementObject[Resources.ResourceMessages.BD()].ToString();
                if (managementObject[Resources.ResourceMessages.Bd()] != null) _Version = managementObject[Resources.ResourceMessages.Bd()].ToString();                
            }
            // When the first searcher gave no serial number, a second searcher built from BE() is
            // asked for the same property Bb().
            if (String.IsNullOrEmpty(_SerialNumber))
            {
                ManagementObjectSearcher managementObjectSearcher2 = new ManagementObjectSearcher(Resources.ResourceMessages.BE());
                foreach (ManagementObject managementObject in managementObjectSearcher2.Get())
                {
                    if (managementObject[Resources.ResourceMessages.Bb()] != null)
                    {
                        // The first non-null value is kept, except that a value equal to Be()
                        // counts as still missing and is replaced by a later one.
                        if (String.IsNullOrEmpty(_SerialNumber) || _SerialNumber == Resources.ResourceMessages.Be()) _SerialNumber = managementObject[Resources.ResourceMessages.Bb()].ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds an instance from stored values without touching WMI; the arguments are kept
        /// exactly as given, nulls included.
        /// </summary>
        public BiosInfo(string name, string caption, string serialNumber, string smbiosBIOSVersion, string smbiosMajorVersion, string smbiosMinorVersion, string version)
        {
            _Name = name;
            _Caption = caption;
            _SerialNumber = serialNumber;
            _SMBIOSBIOSVersion = smbiosBIOSVersion;
            _SMBIOSMajorVersion = smbiosMajorVersion;
            _SMBIOSMinorVersion = smbiosMinorVersion;
            _Version = version;
        }

        /// <summary> Имя </summary>
        public String Name { get { return _Name; } }
        /// <summary> Заголовок </summary> 
        public String Caption { get { return _Caption; } }
        /// <summary> Серийный номер </summary>
        public String SerialNumber { get { return _SerialNumber; } }
        /// <summary> Версия BIOS </summary>
        public String SMBIOSBIOSVersion { get { return _SMBIOSBIOSVersion; } }
        /// <summary> Главная версия </summary>
        public String SMBIOSMajorVersion { get { return _SMBIOSMajorVersion; } }
        /// <summary> Второстепенная версия </summary>
        public String SMBIOSMinorVersion { get { return _SMBIOSMinorVersion; } }
        /// <summary> Версия </summary>
        public String Version { get { return _Version; } }
    }
    internal class DiskDriveInfo
    {
        /// <summary>
        /// _Models and _DeviceIDs are parallel lists indexed per drive; GetModel(i) and
        /// GetDeviceId(i) read the same position, and DiskDriveCount counts _Models.
        /// </summary>
        private ArrayList _Models = new ArrayList();
        private ArrayList _DeviceIDs = new ArrayList();

        public DiskDriveInfo(int level)
        {
            // Only level 3 queries WMI; any other level leaves both lists empty, so DiskDriveCount
            // is 0.
            if (level == 3)
            {
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(Resources.ResourceMessages.BF());                
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    var interfaceType = managementObject[Resources.ResourceMessages.Bf()];
                    // Only drives whose interface-type text contains BG() are recorded; a drive
                    // with a null interface type is skipped.
                    if (interfaceType != null && interfaceType.ToString().IndexOf(Resources.ResourceMessages.BG()) >= 0)
                    {
                        if (level >= 1)
                        {
                            var model = managementObject[Resources.ResourceMessages.Bg()];
                            if (model != null)
                            {
                                // A model containing BH() or Bh() is stored as an empty string
                                // rather than dropped, so it still takes a slot in _Models.
                                if (model.ToString().IndexOf(Resources.ResourceMessages.BH()) == -1 && model.ToString().IndexOf(Resources.ResourceMessages.Bh()) == -1) _Models.Add(model.ToString());
                                else _Models.Add(String.Empty);
                            }
                        }
                        else if (managementObject[Resources.ResourceMessages.Bg()] != null) this._Models.Add(managementObject[Resources.ResourceMessages.Bg()].ToString());
                        else this._Models.Add(String.Empty);

                        if (managementObject[Resources.ResourceMessages.BI()] != null) this._DeviceIDs.Add(managementObject[Resources.ResourceMessages.BI()].ToString());
                        else this._Models.Add(String.Empty);
                    }
                }
                // Sorting by device id makes the final order independent of the order in which WMI
                // returns the drives.
                SortEx();
            }
        }
        /// <summary>
        /// Copies the elements of the given lists, so later changes to the caller's lists don't
        /// reach this instance; a null argument makes AddRange throw.
        /// </summary>
        public DiskDriveInfo(ArrayList models, ArrayList deviceIDs)
        {
            this._Models.AddRange(models);
            this._DeviceIDs.AddRange(deviceIDs);
        }

        /// <summary>
        /// Pairs a device id with its model so that the two move together while sorting.
        /// </summary>
        private class DiskEntry
        {
            internal string id;
            internal string model;
        }
        /// <summary>
        /// Only the first min(_Models.Count, _DeviceIDs.Count) positions are paired, sorted and
        /// written back, and any extra entries stay where they were. For example, ids [B, A] with
        /// models [m1, m2] become ids [A, B] and models [m2, m1].
        /// </summary>
        private void SortEx()
        {
            var list = new System.Collections.Generic.List<DiskEntry>();
            for (int i = 0; i < _Models.Count && i < _DeviceIDs.Count; i++)
            {
                list.Add(new DiskEntry(){ id = _DeviceIDs[i].ToString(), model = _Models[i].ToString() });
            }
            list.Sort(delegate(DiskEntry x, DiskEntry y)
            {
                // string.Compare uses the current culture and puts null first; List.Sort isn't
                // stable, so entries with equal ids may swap.
                return string.Compare(x.id, y.id);
            });                
            for (int i = 0; i < _Models.Count && i < _DeviceIDs.Count; i++)
            {
                _DeviceIDs[i] = list[i].id;
                _Models[i] = list[i].model;
            }
        }

        // Количество устройств
        public int DiskDriveCount { get { return _Models.Count; } }

        /// <summary> Модель </summary>
        public string GetModel(Int32 Index) { return _Models[Index].ToString(); }
        /// <summary> DeviceID </summary>
        public string GetDeviceId(Int32 Index) { return _DeviceIDs[Index].ToString(); }
    }    
    internal class OperatingSystemInfo
    {
        private String _BootDevice = String.Empty;
        private String _Name = String.Empty;
        /// <summary>
        /// Stays DateTime.MinValue unless the level is 3.
        /// </summary>
        private DateTime _InstallDate = DateTime.MinValue;
        private String _RegisteredUser = String.Empty;
        private String _SerialNumber = String.Empty;
        private String _SystemDirectory = String.Empty;
        /// <summary>
        /// Keeps the name as WMI reported it, uncut and in its original case, while _Name may be
        /// shortened or upper-cased.
        /// </summary>
        private String _nameOriginal = String.Empty;
        private String _servicePack = String.Empty;

        public OperatingSystemInfo(int level)
        {
            // Fields are overwritten for each returned object, so with several results the last
            // one wins.
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(Resources.ResourceMessages.Bi());
            foreach (ManagementObject managementObject in managementObjectSearcher.Get())
            {
                if (managementObject[Resources.ResourceMessages.Ba()] != null)
                {
                    // The service pack is read only when a name was present.
                    _Name = _nameOriginal = managementObject[Resources.ResourceMessages.Ba()].ToString();
                    if (managementObject[Resources.ResourceMessages.BJ()] != null) _servicePack = managementObject[Resources.ResourceMessages.BJ()].ToString();
                }
                if (level >= 1)
                {
                    // From level 1 the name is cut just before the second occurrence of Bj(); with
                    // one occurrence or none it stays whole. For example, with Bj() found at
                    // positions 10 and 25, Name keeps its first 25 characters.
                    int i0 = _Name.IndexOf(Resources.ResourceMessages.Bj());
                    if (i0 > -1)
                    {
                        // This check keeps the start index of the second search inside the string,
                        // so a separator at the very end leaves the name as it is.
                        if (i0 + 1 < _Name.Length)
                        {
                            int i1 = _Name.IndexOf(Resources.ResourceMessages.Bj(), i0 + 1);
                            if (i1 > -1)
                            {
                                _Name = _Name.Substring(0, i1);
                            }
                        }
                    }
                }
                if (level == 3)
                {
                    try
                    {
                        // Only the first 14 characters of the BK() value are parsed, against the
                        // format from Bk(). A missing property, a shorter string or a format
                        // mismatch each throw and fall into the catch.
                        DateTime dt = DateTime.ParseExact(managementObject[Resources.ResourceMessages.BK()].ToString().Substring(0, 14), Resources.ResourceMessages.Bk(), null);
                        _InstallDate = dt;
                    }
                    catch (Exception)
                    {
                        // Any failure sets a fixed fallback date, so at level 3 a failed parse
                        // never leaves MinValue.
                        _InstallDate = new DateTime(1976, 2, 3);
                    }

                    if (managementObject[Resources.ResourceMessages.BL()] != null) _RegisteredUser = managementObject[Resources.ResourceMessages.BL()].ToString();
                    if (managementObject[Resources.ResourceMessages.Bl()] != null) _SystemDirectory = managementObject[Resources.ResourceMessages.Bl()].ToString();
                }
                // The boot device is read only below level 1, unlike the other values, which need
                // a higher level.
                if (level < 1 && managementObject[Resources.ResourceMessages.BM()] != null) _BootDevice = managementObject[Resources.ResourceMessages.BM()].ToString();
                // The serial number is read at every level.
                if (managementObject[Resources.ResourceMessages.Bb()] != null) _SerialNumber = managementObject[Resources.ResourceMessages.Bb()].ToString();

                // Upper-casing uses the current culture and applies to the already shortened name;
                // RegisteredUser, BootDevice and _nameOriginal keep their case.
                if (level >= 2)
                {
                    _Name = _Name.ToUpper();
                    _SerialNumber = _SerialNumber.ToUpper();
                    _SystemDirectory = _SystemDirectory.ToUpper();
                }                
            }
        }
        /// <summary>
        /// NameOriginal and ServicePack aren't set here, so they stay empty strings in instances
        /// rebuilt this way.
        /// </summary>
        public OperatingSystemInfo(string bootDevice, string name, DateTime installDate, string registeredUser, string serialNumber, string systemDirectory)
        {
            _BootDevice = bootDevice;
            _Name = name;
            _InstallDate = installDate;
            _RegisteredUser = registeredUser;
            _SerialNumber = serialNumber;
            _SystemDirectory = systemDirectory;
        }

        /// <summary> Загрузка устройства </summary>
        public String BootDevice { get { return _BootDevice; } }
        /// <summary> Имя </summary>
        public String Name { get { return _Name; } }
        public String NameOriginal { get { return _nameOriginal; } }
        public String ServicePack { get { return _servicePack; } }
        /// <summary> Дата установки </summary>
        public DateTime InstallDate { get { return _InstallDate; } }
        /// <summary> Зарегистрированный пользователь </summary>
        public String RegisteredUser { get { return _RegisteredUser; } }
        /// <summary> Серийный номер </summary>
        public String SerialNumber { get { return _SerialNumber; } }
        /// <summary> Системный каталог </summary>
        public String SystemDirectory { get { return _SystemDirectory; } }
    }
}
