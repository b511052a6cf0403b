/*
 * Keeps licence data in a file under the user's application data folder, stored as
 * TripleDES-encrypted, Base64-encoded XML, and adds helpers that read BIOS, disk and OS details
 * through WMI. PrivateDataStorage writes its fields, with a ManagerSet of ManagerProperties nested
 * inside, to XML in ToString, then encrypts and writes that text in WriteStorage. InitStorage
 * reverses those steps, and any failure while reading or parsing clears all the fields. Provider
 * is a shared holder that callers fill through Init and check with IsInit. ProductConfiguration
 * writes the product name and, in its appDataDir constructor, the folder name into LicenceContext,
 * and StorageFileName builds its path from that folder name.
 */
using System;
using System.Runtime;
using System.IO;
using System.ComponentModel;
using System.Text;
using System.Security;
using System.Reflection;
using System.Xml;
using System.Management;
using System.Windows.Forms;
using System.Collections;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace GALRIRIX.License
{
    /// <summary>
    /// A typed collection of ManagerProperties keyed by RegistrarName. Only the string indexer
    /// setter replaces a matching entry; Add and Insert keep duplicates side by side.
    /// </summary>
    [Serializable()]
    public class ManagerSet : System.Collections.CollectionBase
    {
        public ManagerSet() : base()
        {
        }

        public ManagerProperties this[int index]
        {
            get
            {
                return (ManagerProperties)(List[index]);
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Scans the list in order with a case-sensitive ordinal comparison and returns the first
        /// match, or null if none matches. Operators.CompareString treats null as an empty string,
        /// so a null Name matches an entry whose RegistrarName is empty.
        /// </summary>
        public ManagerProperties this[string Name]
        {
            get
            {
                foreach (var ManagerProps in List)
                {
                    var MP = (ManagerProperties)ManagerProps;
                    if (Operators.CompareString(MP.RegistrarName, Name, false) == 0)
                    {
                        return MP;
                    }
                }
                //Ничего не нашли
                return null;
            }
            // The Name argument is not read; the match key is value.RegistrarName. If an entry
            // with that name exists, the first one is overwritten in place and keeps its index;
            // otherwise the value is appended at the end.
            set
            {
                if ((value == null))
                {
                    throw new NullReferenceException();
                }
                System.Int32 loopTo = List.Count - 1;
                for (int i = 0; (i <= loopTo); i++)
                {
                    if ((Operators.CompareString(((ManagerProperties)(List[i])).RegistrarName, value.RegistrarName, false) == 0))
                    {
                        List[i] = value;
                        return;
                    }
                }
                List.Add(value);
            }
        }
        /// <summary>
        /// Returns the index given to the new item. OnValidate rejects null, so a null item throws
        /// ArgumentException and the list stays unchanged.
        /// </summary>
        public int Add(ManagerProperties item)
        {
            return List.Add(item);
        }

        public int IndexOf(ManagerProperties value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, ManagerProperties value)
        {
            List.Insert(index, value);
        }

        public void Remove(ManagerProperties value)
        {
            List.Remove(value);
        }

        public bool Contains(string Name)
        {
            foreach (var ManagerProps in List)
            {
                var MP = (ManagerProperties)ManagerProps;
                if (Operators.CompareString(MP.RegistrarName, Name, false) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// These hooks repeat the type check for each kind of change; CollectionBase has already
        /// run OnValidate on the same value before it calls them.
        /// </summary>
        protected override void OnInsert(int index, object value)
        {
            if (!(value is ManagerProperties))
            {
                throw new ArgumentException("value must be of type ManagerProperties.", "value");
            }
        }

        protected override void OnRemove(int index, object value)
        {
            if (!(value is ManagerProperties))
            {
                throw new ArgumentException("value must be of type ManagerProperties.", "value");
            }
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if (!(newValue is ManagerProperties))
            {
                throw new ArgumentException("newValue must be of type ManagerProperties.", "newValue");
            }
        }

        /// <summary>
        /// CollectionBase calls this before every insert, set and remove made through List, so null
        /// or any other type never enters the set.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is ManagerProperties))
            {
                throw new ArgumentException("value must be of type ManagerProperties.");
            }
        }
        /// <summary>
        /// Gives the same ms wrapper as ToString but uses each item's GetString. WriteElementString
        /// escapes each item's text, which is why PrivateDataStorage.GetString turns &amp;lt; and
        /// &amp;gt; back into markup.
        /// </summary>
        public string GetString()
        {
            try
            {
                System.IO.StringWriter TW = new System.IO.StringWriter();
                System.Xml.XmlTextWriter XW = new System.Xml.XmlTextWriter(TW);
                XW.WriteStartElement("ms");

                foreach (ManagerProperties MP in List)
                {
                    XW.WriteElementString("mp", MP.GetString());
                }
                XW.WriteEndElement();
                XW.Close();
                return TW.ToString();
            }
            catch (Exception ex)
            {
                Alert.ShowErrorBox(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// This is the form that is encrypted and saved, and FromString reads it back. Each item's
        /// own ToString output is stored as escaped text inside one mp element. On any error a
        /// message is shown and an empty string is returned.
        /// </summary>
        public override string ToString()
        {
            try
            {
                System.IO.StringWriter TW = new System.IO.StringWriter();
                System.Xml.XmlTextWriter XW = new System.Xml.XmlTextWriter(TW);
                XW.WriteStartElement("ms");

                foreach (ManagerProperties MP in List)
                {
                    XW.WriteElementString("mp", MP.ToString());
                }
                XW.WriteEndElement();
                XW.Close();
                return TW.ToString();
            }
            catch (Exception ex)
            {
                Alert.ShowErrorBox(ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// Never throws. Malformed input, or input without an ms root, gives an empty set.
        /// </summary>
        public static ManagerSet FromString(string s)
        {
            try
            {
                ManagerSet MS = new ManagerSet();

                // Parses the text as an element fragment, so the string must begin with the ms
                // element itself, without an XML declaration.
                System.Xml.XmlTextReader XR = new XmlTextReader(s, XmlNodeType.Element, null);
                XR.ReadStartElement("ms");

                //Читаем элементы, пока они есть
                while (true)
                {
                    try
                    {
                        // ReadElementString throws XmlException as soon as the next element is not
                        // mp, normally at the closing ms tag. That exception is the only way out
                        // of this loop. For example, three mp children give three Add calls, and
                        // the fourth read ends the loop.
                        MS.Add(ManagerProperties.FromString(XR.ReadElementString("mp")));
                    }
                    catch (XmlException ex)
                    {
                        break;
                    }
                }
                // The loop stopped on the closing ms tag without reading past it, so this call
                // consumes it.
                XR.ReadEndElement();
                XR.Close();

                return MS;
            }
            catch (Exception ex)
            {
                return new ManagerSet();
            }
        }
    }

    internal partial class PrivateDataStorage
    {

        //Дата для постоянной лицензии
        private static DateTime _Forever;
        //Имя файла, в котором хранятся пользовательские данные
        private const string FILE_NAME = "info.txt";
        //Вектор
        private const string IV = "IV_PLACE";
        //Ключ
        private const string KEY = "KEY_PLACEHOLDER_24_CHARS";

        /// <summary>
        /// The field order here matches the element order used by ToString and FromString. Any new
        /// field must be added to both, at the same position.
        /// </summary>
        private int _Version;
        private ManagerSet _Managers;
        private FlagSet _Flags;
        private string _ContractNumber;
        private DateTime _KeyDate;
        private DateTime _SupDate;
        private string _DeveloperPackage;
        private int _MachineInfoLevel;

        /// <summary>
        /// Recomputed on every read. The path starts from the assembly's Location; when the
        /// ApplicationData folder is reported and exists, the path is that folder combined with
        /// LicenceContext.AppDataDir instead. For example, AppData "D:\Roaming" and AppDataDir
        /// "Prod" give "D:\Roaming\Prod\info.txt". The folder is not created here.
        /// </summary>
        public static string StorageFileName
        {
            get
            {
                //Получаем информацию и о сборке по умолчанию
                string SQLBAppLocation = typeof(PrivateDataStorage).Assembly.Location;
                //Пробуем получить информацию AppData
                string AppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                //Если папка AppData существует, информация сохраняется в ней
                if (Operators.CompareString(AppData, string.Empty, false) != 0)
                {
                    if (System.IO.Directory.Exists(AppData))
                    {
                        SQLBAppLocation = System.IO.Path.Combine(AppData, LicenceContext.AppDataDir);
                    }
                }
			    // FILE_NAME is always appended last, whichever base folder was chosen.
			    SQLBAppLocation = System.IO.Path.Combine(SQLBAppLocation, FILE_NAME);
                return SQLBAppLocation;
            }
        }

        public Int32 Version
        {
            get
            {
                return _Version;
            }
        }

        public ManagerSet Managers
        {
            get
            {
                return _Managers;
            }
        }

        public FlagSet Flags
        {
            get
            {
                return _Flags;
            }
        }

        public string ContractNumber
        {
            get
            {
                return _ContractNumber;
            }
            set
            {
                _ContractNumber = value;
            }
        }

        public DateTime KeyDate
        {
            get
            {
                return _KeyDate;
            }
            set
            {
                _KeyDate = value;
            }
        }

        public DateTime SupDate
        {
            get
            {
                return _SupDate;
            }
            set
            {
                _SupDate = value;
            }
        }

        public string DeveloperPackage
        {
            get
            {
                return _DeveloperPackage;
            }
            set
            {
                _DeveloperPackage = value;
            }
        }

        public int MachineInfoLevel
        {
            get
            {
                return _MachineInfoLevel;
            }
            set
            {
                _MachineInfoLevel = value;
            }
        }

		/// <summary>
		/// Only the year is compared. If _Forever falls in year N, any KeyDate in year N-1 or
		/// earlier is a trial, and a KeyDate in year N or later counts as permanent.
		/// </summary>
		public bool IsTrial
		{
			get
			{
				return KeyDate.Year < _Forever.Year;
            }
		}

		/// <summary>
		/// A permanent key never expires. A trial key expires only when the local time is strictly
		/// later than KeyDate, so at exactly KeyDate it is still valid.
		/// </summary>
		public bool IsExpired
		{
			get
			{
                if (IsTrial && DateTime.Compare(DateAndTime.Now, KeyDate) > 0)
				{
					return true;
                }
                return false;
			}
		}

        /// <summary>
        /// Unlike IsExpired, this applies to every licence, trial or not, and is true once the
        /// local time passes SupDate.
        /// </summary>
        public bool IsExpiredSupport
        {
            get
            {
                return DateTime.Compare(DateAndTime.Now, SupDate) > 0;
            }
        }

        //Инициализация
        public void InitStorage()
        {
            //Очищаем данные
            ClearStorage();

            // ClearStorage has already run, so a missing file leaves the cleared defaults. The
            // steps reverse WriteStorage: read the Base64 text, decode it, decrypt it with the
            // UTF-8 bytes of KEY and IV, decode the result as UTF-8, and parse it.
            try
            {
                //Если существует файл с данными, то читаем данные из него
                if (System.IO.File.Exists(PrivateDataStorage.StorageFileName))
                {
                    var Content = System.IO.File.ReadAllText(PrivateDataStorage.StorageFileName);
                    Decryptor Decryptor = new Decryptor(EncryptionAlgorithm.TripleDes);
                    // TripleDES needs an 8-byte IV and a 16- or 24-byte key, so the UTF-8 bytes of
                    // IV and KEY must have those lengths. If either constant changes, existing
                    // files no longer decrypt, and this method then clears the storage.
                    Decryptor.IV = System.Text.Encoding.UTF8.GetBytes(IV);
                    FromString(System.Text.Encoding.UTF8.GetString(
                        Decryptor.Decrypt(
                        System.Convert.FromBase64String(Content),
                        System.Text.Encoding.UTF8.GetBytes(KEY))));
                }
            }
            catch (OutOfMemoryException ex)
            {
                // An out-of-memory failure goes to the caller. Any other exception, including bad
                // Base64 or a wrong key, only wipes the data.
                throw ex;
            }
            catch (Exception ex)
            {
                //Что-то пошло не так, стираем данные
                ClearStorage();
            }
        }

        //Запись
        public void WriteStorage()
        {
            // Serialises with ToString, not GetString, because FromString expects that form. It
            // then encrypts with the same KEY and IV as InitStorage, Base64-encodes the result and
            // replaces the whole file. If ToString fails it returns an empty string, so an
            // encrypted empty payload is written, and the next InitStorage ends with cleared data.
            String Result;
            Encryptor Encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
            Encryptor.IV = System.Text.Encoding.UTF8.GetBytes(IV);
            Result = System.Convert.ToBase64String(Encryptor.Encrypt(System.Text.Encoding.UTF8.GetBytes(this.ToString()),
                                                System.Text.Encoding.UTF8.GetBytes(KEY)));
            Encryptor = null;

            // MemoryFailPoint checks that about 32 MB can be allocated and throws
            // InsufficientMemoryException before the file is touched if it cannot.
            using (var fp = new System.Runtime.MemoryFailPoint(32))
            {
                System.IO.File.WriteAllText(PrivateDataStorage.StorageFileName, Result);
            }
        }

        //Сборка строки
        public string GetString()
        {
            // Produces an indented, readable form for display. It uses the GetString forms of the
            // flags and managers, while saving and loading use ToString.
            try
            {
                System.IO.StringWriter TW = new System.IO.StringWriter();
                System.Xml.XmlTextWriter XW = new System.Xml.XmlTextWriter(TW);
                XW.WriteStartElement("p");

                XW.WriteElementString("v", Conversions.ToString(_Version));
                XW.WriteElementString("f", _Flags.GetString());
                XW.WriteElementString("c_n", _ContractNumber);
                XW.WriteElementString("k_d", System.Xml.XmlConvert.ToString(_KeyDate));
                XW.WriteElementString("s_d", System.Xml.XmlConvert.ToString(_SupDate));
                XW.WriteElementString("d_p", _DeveloperPackage);
                XW.WriteElementString("m_il", Conversions.ToString(_MachineInfoLevel));

                XW.WriteStartElement("m");
                // WriteRaw puts the manager XML in as real child markup, while the text of each mp
                // item stays escaped until the Replace below.
                XW.WriteRaw(_Managers.GetString());
                XW.WriteEndElement();

                XW.WriteEndElement();
                XW.Close();

                // GetFormatXML re-parses and indents the text, and the Replace calls turn the
                // escaped nested flag and manager XML back into visible tags. The result is
                // therefore not meant to be parsed again.
                return XMLUtils.GetFormatXML(TW.ToString()).Replace("&lt;", "<").Replace("&gt;", ">");
            }
            catch (Exception ex)
            {
                //Отображаем сообщение об ошибке
                Alert.ShowErrorBox(ex);

                return string.Empty;
            }
        }

        public override string ToString()
        {
            try
            {
                System.IO.StringWriter TW = new System.IO.StringWriter();
                System.Xml.XmlTextWriter XW = new System.Xml.XmlTextWriter(TW);
                XW.WriteStartElement("p");

                // A null string field is written as an empty element and is read back as an empty
                // string, so null does not survive a save and load.
                XW.WriteElementString("v", Conversions.ToString(_Version));
                XW.WriteElementString("f", _Flags.ToString());
                XW.WriteElementString("c_n", _ContractNumber);
                XW.WriteElementString("k_d", System.Xml.XmlConvert.ToString(_KeyDate));
                XW.WriteElementString("s_d", System.Xml.XmlConvert.ToString(_SupDate));
                XW.WriteElementString("d_p", _DeveloperPackage);
                XW.WriteElementString("m_il", Conversions.ToString(_MachineInfoLevel));

                XW.WriteStartElement("m");
                // Written raw, so the m element holds a real ms child. FromString reads that child
                // back with ReadOuterXml.
                XW.WriteRaw(_Managers.ToString());
                XW.WriteEndElement();

                XW.WriteEndElement();
                XW.Close();

                return TW.ToString();
            }
            catch (Exception ex)
            {
                //Отображаем сообщение об ошибке
                Alert.ShowErrorBox(ex);

                return string.Empty;
            }
        }

        /// <summary>
        /// Each ReadElementString call moves the reader forward, so elements must appear in exactly
        /// the order ToString writes them. Fields are assigned one by one; if a later read fails,
        /// ClearStorage also discards the fields already set in this call.
        /// </summary>
        private void FromString(string s)
        {
            try
            {
                ManagerSet X = new ManagerSet();

                System.Xml.XmlTextReader XR = new XmlTextReader(s, XmlNodeType.Element, null);
                XR.ReadStartElement("p");

                // Conversions.ToInteger throws on text that is not a number, which leads to the
                // catch and a full clear.
                _Version = Conversions.ToInteger(XR.ReadElementString("v"));
                _Flags = FlagSet.FromString(XR.ReadElementString("f"));
                _ContractNumber = XR.ReadElementString("c_n");
                _KeyDate = System.Xml.XmlConvert.ToDateTime(XR.ReadElementString("k_d"));
                _SupDate = System.Xml.XmlConvert.ToDateTime(XR.ReadElementString("s_d"));
                _DeveloperPackage = XR.ReadElementString("d_p");
                _MachineInfoLevel = Conversions.ToInteger(XR.ReadElementString("m_il"));

                XR.ReadStartElement("m");
                // ReadStartElement stops on the ms child. ReadOuterXml returns that whole subtree
                // and moves past it, so the next ReadEndElement closes m. ManagerSet.FromString
                // turns bad content into an empty set instead of failing.
                _Managers = ManagerSet.FromString(XR.ReadOuterXml());
                XR.ReadEndElement();

                XR.ReadEndElement();
                XR.Close();
            }
            catch (Exception ex)
            {
                //Что-то пошло не так, стираем данные
                ClearStorage();
            }
        }
    }

    /// <summary>
    /// Holds one set of BIOS, disk and OS readings shared through Instance. All three stay null
    /// until Init is called, and Reset puts them back to that state.
    /// </summary>
    internal class Provider
    {
        private WMI_BIOSInfo _bios;
        private WMI_DiskDriveInfo _diskdrive;
        private WMI_OSInfo _os;

        public Provider()
        {
            _bios = null;
            _diskdrive = null;
            _os = null;
        }

        //Реализация шаблона Singleton
        private static Provider _instance = null;
        /// <summary>
        /// Возвращает экземпляр синглетона
        /// </summary>
        public static Provider Instance
        {
            get
            {
                // The instance is created on the first read of Instance. The public constructor
                // also allows separate instances that do not share these fields.
                if (_instance == null)
                {
                    _instance = new Provider();
                }
                return _instance;
            }
        }

        public WMI_BIOSInfo BIOS
        {
            get
            {
                return _bios;
            }
        }
        public WMI_DiskDriveInfo DiskDrive
        {
            get
            {
                return _diskdrive;
            }
        }
        public WMI_OSInfo OS
        {
            get
            {
                return _os;
            }
        }
        public void Reset()
        {
            _bios = null;
            _diskdrive = null;
            _os = null;
        }
        /// <summary>
        /// True only when all three readings are set. Init accepts nulls, so after a partial Init
        /// this stays false.
        /// </summary>
        internal bool IsInit()
        {
            if (_bios == null || _diskdrive == null || _os == null)
            {
                return false;
            }
            return true;
        }
        public void Init(WMI_BIOSInfo bios, WMI_DiskDriveInfo diskdrive, WMI_OSInfo os)
        {
            _bios = bios;
            _diskdrive = diskdrive;
            _os = os;
        }
    }

    internal sealed class WinAPIWrapper
    {
        public static void ShellExecute(string FileName)
        {
            System.Diagnostics.ProcessStartInfo StartInfo = new System.Diagnostics.ProcessStartInfo(FileName);
            // With shell execution, FileName can be a document or a link, and the system opens it
            // with the program registered for it.
            StartInfo.UseShellExecute = true;
            System.Diagnostics.Process.Start(StartInfo);
        }

        private WinAPIWrapper()
        {
        }
    }

    [Microsoft.VisualBasic.CompilerServices.StandardModule()]
    internal sealed class WinVersion
    {
        /// <summary>
        /// Members are numbered implicitly from 0 (Windows95) to 10 (WindowsSeven), and
        /// GetWindowsVersion returns them as int. Inserting a member shifts every later value.
        /// </summary>
        public enum WindowsVersion : int
        {
            Windows95 = 0, Windows98, Windows98SE, WindowsMe, WindowsNT351, WindowsNT40, Windows2000, WindowsXP, Windows2003, WindowsVista,
            WindowsSeven
        }

        /// <summary>
        /// A result of 0 means Windows95, but it is also the fallback for every case not matched
        /// below. For example, version 6.2 falls through the inner switch and returns 0, and a
        /// major version of 10 throws.
        /// </summary>
        public static int GetWindowsVersion()
        {
            System.OperatingSystem OSInfo = System.Environment.OSVersion;

            if (OSInfo.Platform == PlatformID.Win32Windows)
            {
                System.Int32 PlatformVersion = OSInfo.Version.Minor;
                // In the Win32Windows branch only minor versions 0, 10 and 90 are mapped. Any
                // other minor version falls through to return 0.
                if (PlatformVersion == 0)
                {
                    return (int)WindowsVersion.Windows95;
                }
                else if (PlatformVersion == 10)
                {
                    string PlatformBuild = OSInfo.Version.Revision.ToString();
                    if (Operators.CompareString(PlatformBuild, "2222A", false) == 0)
                    {
                        return (int)WindowsVersion.Windows98SE;
                    }
                    else
                    {
                        return (int)WindowsVersion.Windows98;
                    }
                }
                else if (PlatformVersion == 90)
                {
                    return (int)WindowsVersion.WindowsMe;
                }
            }
            else if (OSInfo.Platform == PlatformID.Win32NT)
            {
                switch (OSInfo.Version.Major)
                {
                    case 3:
                        return (int)WindowsVersion.WindowsNT351;

                    case 4:
                        return (int)WindowsVersion.WindowsNT40;

                    case 5:
                        switch (OSInfo.Version.Minor)
                        {
                            case 0:
                                return (int)WindowsVersion.Windows2000;
                            case 1:
                                return (int)WindowsVersion.WindowsXP;
                            case 2:
                                return (int)WindowsVersion.Windows2003;
                        }
                        // For major version 5 or 6 with an unlisted minor version, break leads to
                        // the final return 0, not to the exception.
                        break;
                    case 6:
                        switch (OSInfo.Version.Minor)
                        {
                            case 0:
                                return (int)WindowsVersion.WindowsVista;
                            case 1:
                                return (int)WindowsVersion.WindowsSeven;
                        }
                        break;
                    default:
                        throw new System.Exception("Failed to determine Windows version");
                }
            }

            return 0;
        }

    }

    /// <summary>
    /// One BIOS reading, either queried live from WMI or rebuilt from stored strings through the
    /// second constructor.
    /// </summary>
    internal class WMI_BIOSInfo
    {
        private string _Name;
        private string _Caption;
        private string _SerialNumber;
        private string _SMBIOSBIOSVersion;
        private string _SMBIOSMajorVersion;
        private string _SMBIOSMinorVersion;
        private string _Version;

        public WMI_BIOSInfo(int MachineInfoLevel)
        {
            _Name = string.Empty;
            _Caption = string.Empty;
            _SerialNumber = string.Empty;
            _SMBIOSBIOSVersion = string.Empty;
            _SMBIOSMajorVersion = string.Empty;
            _SMBIOSMinorVersion = string.Empty;
            _Version = string.Empty;
            var Searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS");
            // Each property is copied only when WMI reports a value, so missing ones stay empty.
            // If several Win32_BIOS objects are returned, the last one wins. If none are returned,
            // every property stays empty.
            foreach (ManagementObject QueryObj in Searcher.Get())
            {
                if (QueryObj["Name"] != null)
                {
                    _Name = QueryObj["Name"].ToString();
                }

                if (QueryObj["Caption"] != null)
                {
                    _Caption = QueryObj["Caption"].ToString();
                }

                if (QueryObj["SerialNumber"] != null)
                {
                    _SerialNumber = QueryObj["SerialNumber"].ToString();
                }

                if (QueryObj["SMBIOSBIOSVersion"] != null)
                {
                    _SMBIOSBIOSVersion = QueryObj["SMBIOSBIOSVersion"].ToString();
                }

                if (QueryObj["SMBIOSMajorVersion"] != null)
                {
                    _SMBIOSMajorVersion = QueryObj["SMBIOSMajorVersion"].ToString();
                }

                if (QueryObj["SMBIOSMinorVersion"] != null)
                {
                    _SMBIOSMinorVersion = QueryObj["SMBIOSMinorVersion"].ToString();
                }

                if (QueryObj["Version"] != null)
                {
                    _Version = QueryObj["Version"].ToString();
                }
            }
        }

        /// <summary>
        /// Stores the arguments exactly as given, overwriting the empty defaults, so a null
        /// argument makes that property null. The WMI constructor never does this.
        /// </summary>
        public WMI_BIOSInfo(string AName,
                            string ACaption,
                            string ASerialNumber,
                            string ASMBIOSBIOSVersion,
                            string ASMBIOSMajorVersion,
                            string ASMBIOSMinorVersion,
                            string AVersion)
        {
            _Name = string.Empty;
            _Caption = string.Empty;
            _SerialNumber = string.Empty;
            _SMBIOSBIOSVersion = string.Empty;
            _SMBIOSMajorVersion = string.Empty;
            _SMBIOSMinorVersion = string.Empty;
            _Version = string.Empty;
            _Name = AName;
            _Caption = ACaption;
            _SerialNumber = ASerialNumber;
            _SMBIOSBIOSVersion = ASMBIOSBIOSVersion;
            _SMBIOSMajorVersion = ASMBIOSMajorVersion;
            _SMBIOSMinorVersion = ASMBIOSMinorVersion;
            _Version = AVersion;
        }

        public string Name
        {
            get
            {
                return _Name;
            }
        }
        public string Caption
        {
            get
            {
                return _Caption;
            }
        }
        public string SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
        }
        public string SMBIOSBIOSVersion
        {
            get
            {
                return _SMBIOSBIOSVersion;
            }
        }
        public string SMBIOSMajorVersion
        {
            get
            {
                return _SMBIOSMajorVersion;
            }
        }
        public string SMBIOSMinorVersion
        {
            get
            {
                return _SMBIOSMinorVersion;
            }
        }
        public string Version
        {
            get
            {
                return _Version;
            }
        }
    }

    /// <summary>
    /// The list of disk drive models behind the Windows system volume, each stored as a string.
    /// </summary>
    internal class WMI_DiskDriveInfo
    {
        private ArrayList _Models;

        public WMI_DiskDriveInfo(int MachineInfoLevel)
        {

            _Models = new ArrayList();
            // Takes the drive letter of the system directory. For example, "C:\Windows\System32"
            // gives root "C:\", and its first two characters give "C:".
            string DeviceID = System.IO.Path.GetPathRoot(System.Environment.SystemDirectory).Substring(0, 2);
            // Backslashes and single quotes are escaped so the device ID is a valid WQL string
            // literal.
            using (var LogicalDisks = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk WHERE DeviceID='" + DeviceID.Replace("\\", "\\\\").Replace("'", "\\'") + "'"))
            {
                foreach (ManagementObject LogicalDisk in LogicalDisks.Get())
                {
                    // Follows the chain from logical disk to its partitions to their physical
                    // drives. A volume spread over several partitions or drives adds one model per
                    // link, and the same model can appear more than once.
                    foreach (ManagementObject DiskPartition in LogicalDisk.GetRelated("Win32_DiskPartition"))
                    {
                        foreach (ManagementObject DiskDrive in DiskPartition.GetRelated("Win32_DiskDrive"))
                        {
                            // A drive whose Model is null makes ToString throw, and the exception
                            // leaves the constructor.
                            _Models.Add(DiskDrive["Model"].ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the elements into a new list, so later changes to the caller's ArrayList do not
        /// affect this object. A null argument makes AddRange throw.
        /// </summary>
        public WMI_DiskDriveInfo(ArrayList AModels)
        {
            _Models = new ArrayList();
            _Models.AddRange(AModels);
        }

        public Int32 DiskDriveCount
        {
            get
            {
                return _Models.Count;
            }
        }

        /// <summary>
        /// IndexerName gives the indexer the name Model for languages that call it by name. An
        /// index outside 0 to DiskDriveCount-1 throws from ArrayList.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Model")]
        public string this[int i]
        {
            get
            {
                return Conversions.ToString(_Models[i]);
            }
        }
    }

    /// <summary>
    /// One operating system reading. The WMI constructor trims and upper-cases it, while the second
    /// constructor keeps the values exactly as given.
    /// </summary>
    internal class WMI_OSInfo
    {
        private string _BootDevice;
        private string _Name;
        private DateTime _InstallDate;
        private string _RegisteredUser;
        private string _SerialNumber;
        private string _SystemDirectory;

        /// <summary>
        /// BootDevice is set to empty and stays empty in this constructor. InstallDate keeps
        /// DateTime.MinValue if no Win32_OperatingSystem object is returned.
        /// </summary>
        public WMI_OSInfo(int MachineInfoLevel)
        {
            _BootDevice = string.Empty;
            _Name = string.Empty;
            _RegisteredUser = string.Empty;
            _SerialNumber = string.Empty;
            _SystemDirectory = string.Empty;
            var Searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");
            foreach (ManagementObject QueryObj in Searcher.Get())
            {
                if (QueryObj["Name"] != null)
                {
                    _Name = QueryObj["Name"].ToString();
                }

                // WMI's Name has the form caption|windows folder|device path. The service pack
                // text is inserted just before the first bar so that it joins the caption.
                if (QueryObj["CSDVersion"] != null && Operators.CompareString(QueryObj["CSDVersion"].ToString(), string.Empty, false) != 0)
                {
                    System.Int32 BarPos = _Name.IndexOf('|');
                    if (BarPos > -1)
                    {
                        _Name = _Name.Insert(BarPos, " " + QueryObj["CSDVersion"].ToString());
                    }
                }

                // Cuts everything from the second bar onward. For example, "Microsoft Windows
                // XP|C:\WINDOWS|\Device\Harddisk0\Partition1" with service pack "SP3" becomes
                // "Microsoft Windows XP SP3|C:\WINDOWS".
                System.Int32 BarPos1 = _Name.IndexOf('|');
                if (BarPos1 > -1)
                {
                    if ((BarPos1 + 1) < _Name.Length)
                    {
                        System.Int32 BarPos2 = _Name.IndexOf('|', BarPos1 + 1);
                        if (BarPos2 > -1)
                        {
                            _Name = _Name.Substring(0, BarPos2);
                        }
                    }
                }
                // Unlike the other properties, InstallDate is read without a null check, so a
                // missing value throws out of the constructor. DMTFtoDate keeps only the first 14
                // characters.
                _InstallDate = WMIUtils.DMTFtoDate(QueryObj["InstallDate"].ToString());

                if (QueryObj["RegisteredUser"] != null)
                {
                    _RegisteredUser = QueryObj["RegisteredUser"].ToString();
                }

                if (QueryObj["SerialNumber"] != null)
                {
                    _SerialNumber = QueryObj["SerialNumber"].ToString();
                }

                if (QueryObj["SystemDirectory"] != null)
                {
                    _SystemDirectory = QueryObj["SystemDirectory"].ToString();
                }

                //В верхний регистр
                _Name = _Name.ToUpper();
                // RegisteredUser is not upper-cased, so only Name, SerialNumber and
                // SystemDirectory ignore the letter case WMI reports.
                _SerialNumber = _SerialNumber.ToUpper();
                _SystemDirectory = _SystemDirectory.ToUpper();
            }
        }

        /// <summary>
        /// No upper-casing or bar trimming is done here, so values from this constructor must
        /// already be in the processed form to match a live WMI reading.
        /// </summary>
        public WMI_OSInfo(string ABootDevice,
                          string AName,
                          DateTime AInstallDate,
                          string ARegisteredUser,
                          string ASerialNumber,
                          string ASystemDirectory)
        {
            _BootDevice = string.Empty;
            _Name = string.Empty;
            _RegisteredUser = string.Empty;
            _SerialNumber = string.Empty;
            _SystemDirectory = string.Empty;
            _BootDevice = ABootDevice;
            _Name = AName;
            _InstallDate = AInstallDate;
            _RegisteredUser = ARegisteredUser;
            _SerialNumber = ASerialNumber;
            _SystemDirectory = ASystemDirectory;
        }

        public string BootDevice
        {
            get
            {
                return _BootDevice;
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
        }
        public DateTime InstallDate
        {
            get
            {
                return _InstallDate;
            }
        }
        public string RegisteredUser
        {
            get
            {
                return _RegisteredUser;
            }
        }
        public string SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
        }
        public string SystemDirectory
        {
            get
            {
                return _SystemDirectory;
            }
        }
    }

    [Microsoft.VisualBasic.CompilerServices.StandardModule()]
    internal sealed class WMIUtils
    {
        /// <summary>
        /// A DMTF value such as yyyyMMddHHmmss.ffffff+UUU keeps only its first 14 digits, so the
        /// fractional seconds and the UTC offset are dropped and the result is an unzoned DateTime.
        /// Shorter input throws ArgumentOutOfRangeException, and non-digits throw FormatException.
        /// </summary>
        public static System.DateTime DMTFtoDate(string s)
        {
            return DateTime.ParseExact(s.Substring(0, 14), "yyyyMMddHHmmss", null);
        }
    }

    internal class XMLUtils
    {
        public XMLUtils()
        {
        }

        /// <summary>
        /// InnerXml parses value as markup, so it must be a well-formed fragment or XmlException is
        /// thrown. AppendTextNode below escapes the same input instead.
        /// </summary>
        public static void AppendXmlNode(XmlDocument xmldom, XmlElement element, string name, string value)
        {

            XmlElement nodeElement = xmldom.CreateElement(name);
            nodeElement.InnerXml = value;
            element.AppendChild(nodeElement);
        }
        public static void AppendTextNode(XmlDocument xmldom, XmlElement element, string name, string value)
        {
            XmlElement nodeElement = xmldom.CreateElement(name);
            nodeElement.InnerText = value;
            element.AppendChild(nodeElement);
        }
        /// <summary>
        /// Re-parses the text and writes it back out indented. The input must be a single
        /// well-formed document, otherwise LoadXml throws to the caller.
        /// </summary>
        public static string GetFormatXML(string xml)
        {
            XmlDocument xmldom = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while the XML is
            // loaded.
            xmldom.XmlResolver = null;
            xmldom.LoadXml(xml);
            StringBuilder strContent = new StringBuilder();
            // The writers are disposed before the builder is read, so all indented output has been
            // flushed into strContent.
            using (System.IO.StringWriter tw = new System.IO.StringWriter(strContent))
            {
                using (System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(tw))
                {
                    xw.Formatting = System.Xml.Formatting.Indented;
                    xmldom.WriteTo(xw);
                }
            }

            return strContent.ToString();
        }
    }

    [Microsoft.VisualBasic.CompilerServices.StandardModule()]
    internal sealed class Configuration
    {
        /// <summary>
        /// Pairs an edition code with its description. The code is appended to the product version
        /// and name in ProductConfiguration.
        /// </summary>
        public class ProductEdition
        {
            public string Code, Desc;
            public ProductEdition(string code, string desc)
            {
                Code = code;
                Desc = desc;
            }
        }
        /// <summary>
        /// Main is 0 and LicenseManager is 1.
        /// </summary>
        public enum StartUpMode : int
        {
            Main, LicenseManager
        }

        public class ProductConfiguration
        {
            private string GALRIRIXProductVersion;
            private ProductEdition GALRIRIXProductVersionType;
            private string GALRIRIXProductName;
            private int GALRIRIXProductTrialDays;

            private bool _IsSingleLicense;

            /// <summary>
            /// The constructor writes ProductName, not the ProductCode property, into the shared
            /// LicenceContext.ProductCode, so every new configuration overwrites the value left by
            /// the previous one. A null edition throws NullReferenceException here, when
            /// ProductName reads edition.Code.
            /// </summary>
            public ProductConfiguration(string name, string version, ProductEdition edition, bool issinglelicense = false)
            {
                GALRIRIXProductVersionType = null;
                _IsSingleLicense = false;
                GALRIRIXProductName = name;
                GALRIRIXProductVersion = version;
                GALRIRIXProductVersionType = edition;
                _IsSingleLicense = issinglelicense;
                LicenceContext.ProductCode = ProductName;
            }
            
            /// <summary>
            /// The cast throws InvalidCastException for any object that is not a ProductEdition.
            /// The chained constructor runs first, so ProductCode is already set when AppDataDir is
            /// assigned.
            /// </summary>
            public ProductConfiguration(string name, string version, object type, string appDataDir, bool issinglelicense = false)
                : this(name, version, (ProductEdition)type, issinglelicense)
            {
                LicenceContext.AppDataDir = appDataDir;
            }

            /// <summary>
            /// Joins the version with the untrimmed code. For example, version "5" and code " PRO"
            /// give "5 PRO".
            /// </summary>
            internal string ProductCode
            {
                get
                {
                    return GALRIRIXProductVersion + GALRIRIXProductVersionType.Code;
                }
            }

            internal string Code
            {
                get
                {
                    return GALRIRIXProductVersionType.Code;
                }
            }

            /// <summary>
            /// Trims the code and separates it with a space. For example, name "App" and code "
            /// PRO" give "App PRO".
            /// </summary>
            internal string ProductName
            {
                get
                {
                    return GALRIRIXProductName + " " + GALRIRIXProductVersionType.Code.Trim();
                }
            }

            public bool IsSingleLicense
            {
                get
                {
                    return _IsSingleLicense;
                }
            }
        }
    }
}
