/*
 * Keeps licensing data on disk in three files whose names come from the PublicDataStorage base:
 * the main storage file, a contract file and a license file. Each is written as UTF-8 text,
 * encrypted with TripleDES using the Cq resource as IV and CR as key, then Base64-encoded, and
 * each is read back by the reverse steps. The main file holds an XML fragment built by Write from
 * the version, contract number, init date, managers and flags. The constructor loads it through
 * LoadFromFile, Parse and Read, and SaveToFile writes it back from ToString. Any failure while
 * loading resets the fields to defaults instead of leaving partial state.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using GALRIRIX.Common;

namespace App
{
    internal sealed class LicenseStorage : GALRIRIX.FA.License.PublicDataStorage
    {
        #region Поля

        private int _Version = 0;
        private ManagerCollection _Managers = new ManagerCollection();
        private GALRIRIX.FA.License.FlagSet _Flags = new GALRIRIX.FA.License.FlagSet();
        private String _ContractNumber = String.Empty;
        /// <summary>
        /// DateTime.MinValue marks an unset date, and Write then omits the element.
        /// </summary>
        private DateTime _initDate = DateTime.MinValue;

        #endregion

        #region Конструктор

        /// <summary>
        /// Construction reads the main storage file, so a new instance reflects what was last
        /// saved, or holds defaults when the file is missing or unreadable.
        /// </summary>
        public LicenseStorage()
        {
            LoadFromFile();
        }

        #endregion

        #region Закрытые методы
        
        public void SaveContract(string contract)
        {
            // A null or empty contract leaves any existing contract file unchanged rather than
            // clearing it.
            if (string.IsNullOrEmpty(contract)) return;
            string source = contract;
            // CreateText replaces the whole file. I/O and encryption errors propagate to the
            // caller.
            using (StreamWriter streamWriter = File.CreateText(StorageFileNameContract))
            {
                var tdes = new CipherEncryptor(CipherAlgorithm.TripleDes);
                tdes.IV = System.Text.Encoding.UTF8.GetBytes(Resources.ResourceMessages.Cq());
                streamWriter.Write(Convert.ToBase64String(tdes.Encrypt(Encoding.UTF8.GetBytes(source), Encoding.UTF8.GetBytes(Resources.ResourceMessages.CR()))));
                streamWriter.Flush();
                streamWriter.Close();
            }
        }

        public string LoadContract()
        {
            string Data;
            CipherDecryptor tdes;
            string Result;
            // Returns an empty string both when the file is missing and when reading, Base64
            // decoding or decryption fails, so callers cannot tell these cases apart.
            if (System.IO.File.Exists(StorageFileNameContract))
            {
                try
                {
                    using (StreamReader streamReader = File.OpenText(StorageFileNameContract))
                    {
                        Data = streamReader.ReadToEnd();
                        streamReader.Close();
                    }
                    tdes = new CipherDecryptor(CipherAlgorithm.TripleDes);
                    tdes.IV = System.Text.Encoding.UTF8.GetBytes(Resources.ResourceMessages.Cq());
                    Result = Encoding.UTF8.GetString(tdes.Decrypt(Convert.FromBase64String(Data), Encoding.UTF8.GetBytes(Resources.ResourceMessages.CR())));
                }
                catch
                {
                    Result = string.Empty;
                }
            }
            else return string.Empty;
            return Result;
        }

        public void SaveLicense(string license)
        {
            // The file is replaced on every call. A null license makes Encoding.GetBytes throw
            // after CreateText has already created the file, leaving it empty.
            using (StreamWriter streamWriter = File.CreateText(StorageFileNameLicense))
            {
                var tdes = new CipherEncryptor(CipherAlgorithm.TripleDes);
                tdes.IV = System.Text.Encoding.UTF8.GetBytes(Resources.ResourceMessages.Cq());
                streamWriter.Write(Convert.ToBase64String(tdes.Encrypt(Encoding.UTF8.GetBytes(license), Encoding.UTF8.GetBytes(Resources.ResourceMessages.CR()))));
                streamWriter.Flush();
                streamWriter.Close();
            }
        }

        public void ClearLicense()
        {
            // Writes an encrypted empty string instead of deleting the file, so LoadLicense then
            // returns an empty string rather than throwing FileNotFoundException.
            using (StreamWriter streamWriter = File.CreateText(StorageFileNameLicense))
            {
                var tdes = new CipherEncryptor(CipherAlgorithm.TripleDes);
                tdes.IV = System.Text.Encoding.UTF8.GetBytes(Resources.ResourceMessages.Cq());
                streamWriter.Write(Convert.ToBase64String(tdes.Encrypt(Encoding.UTF8.GetBytes(string.Empty), Encoding.UTF8.GetBytes(Resources.ResourceMessages.CR()))));
                streamWriter.Flush();
                streamWriter.Close();
            }
        }

        public void DeleteFiles()
        {
            // All three deletions share one try. If one of them throws, the exception is swallowed
            // and the files after it stay in place.
            try
            {
                if (File.Exists(StorageFileNameContract)) File.Delete(StorageFileNameContract);
                if (File.Exists(StorageFileNameLicense)) File.Delete(StorageFileNameLicense);
                if (File.Exists(StorageFileName)) File.Delete(StorageFileName);
            }
            catch { }
        }

        // Получить дату создания файла лицензии
        public DateTime DateCreateIronKeyFileLicense
        {
            get
            {
                // This is the last write time, in local time, of the main storage file, not of the
                // license file. It is DateTime.MinValue when that file is absent.
                if (File.Exists(StorageFileName)) return File.GetLastWriteTime(StorageFileName);
                else return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Unlike LoadContract, a missing file throws FileNotFoundException with the Cr message,
        /// and Base64 or decryption errors propagate instead of becoming an empty string.
        /// </summary>
        public string LoadLicense()
        {
            // Загрузка файла лицензии из железного ключа
            if (System.IO.File.Exists(StorageFileNameLicense))
            {
                string Data;
                using (StreamReader streamReader = File.OpenText(StorageFileNameLicense))
                {
                    Data = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                var tdes = new CipherDecryptor(CipherAlgorithm.TripleDes);
                tdes.IV = System.Text.Encoding.UTF8.GetBytes(Resources.ResourceMessages.Cq());
                return Encoding.UTF8.GetString(tdes.Decrypt(Convert.FromBase64String(Data), Encoding.UTF8.GetBytes(Resources.ResourceMessages.CR())));
            }
            else throw new FileNotFoundException(Resources.ResourceMessages.Cr());
        }

        public void LoadFromFile()
        {
            // Resetting first means a missing file leaves default values rather than whatever was
            // loaded before.
            Reset();
            try
            {
                if (System.IO.File.Exists(StorageFileName))
                {
                    string Data;
                    using (StreamReader streamReader = File.OpenText(StorageFileName))
                    {
                        Data = streamReader.ReadToEnd();
                        streamReader.Close();
                    }
                    var tdes = new CipherDecryptor(CipherAlgorithm.TripleDes);
                    tdes.IV = System.Text.Encoding.UTF8.GetBytes(Resources.ResourceMessages.Cq());
                    Parse(Encoding.UTF8.GetString(tdes.Decrypt(Convert.FromBase64String(Data), Encoding.UTF8.GetBytes(Resources.ResourceMessages.CR()))));
                }
            }
            catch
            {
                // A failure while reading or decrypting resets again, so no half-loaded state
                // survives. Parse also resets by itself on XML errors.
                Reset();
            }
        }

        public void SaveToFile()
        {
            // If ToString fails, it shows an error box and returns an empty string. This method
            // then saves an encrypted empty string, and the next LoadFromFile turns that into
            // defaults.
            using (StreamWriter streamWriter = File.CreateText(StorageFileName))
            {
                var tdes = new CipherEncryptor(CipherAlgorithm.TripleDes);
                tdes.IV = System.Text.Encoding.UTF8.GetBytes(Resources.ResourceMessages.Cq());
                streamWriter.Write(Convert.ToBase64String(tdes.Encrypt(Encoding.UTF8.GetBytes(ToString()), Encoding.UTF8.GetBytes(Resources.ResourceMessages.CR()))));
                streamWriter.Flush();
                streamWriter.Close();
            }
        }

        /// <summary>
        /// New collection and flag objects replace the old ones rather than clearing them.
        /// References taken earlier from Managers or Flags keep their old contents and are no
        /// longer saved.
        /// </summary>
        public void Reset()
        {
            _Version = 0;
            _Managers = new ManagerCollection();
            _Flags = new GALRIRIX.FA.License.FlagSet();
            _ContractNumber = string.Empty;
            _initDate = DateTime.MinValue;
        }

        private void Write(XmlTextWriter xmlTextWriter)
        {
            // Read consumes the elements strictly in the order written here, so changing the order
            // or adding an element means changing Read the same way.
            xmlTextWriter.WriteStartElement(Resources.ResourceMessages.K());
            xmlTextWriter.WriteElementString(Resources.ResourceMessages.e(), _Version.ToString());
            // An empty contract number writes no element.
            if (_ContractNumber != String.Empty) xmlTextWriter.WriteElementString(Resources.ResourceMessages.I(), _ContractNumber.ToString());
            // Written with the time of day, so Read parses it with withTime true.
            if (_initDate != DateTime.MinValue) xmlTextWriter.WriteElementString(Resources.ResourceMessages.k(), StringUtil.FormatDate(_initDate));
            xmlTextWriter.WriteStartElement(Resources.ResourceMessages.g());
            // Written raw, without escaping, so the managers' ToString must yield well-formed XML.
            xmlTextWriter.WriteRaw(_Managers.ToString());
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteElementString(Resources.ResourceMessages.CS(), _Flags.ToString());
            xmlTextWriter.WriteEndElement();
        }

        private void Read(XmlTextReader xmlTextReader, string data)
        {
            xmlTextReader.ReadStartElement(Resources.ResourceMessages.K());
            // A missing or non-numeric version throws here, and Parse turns that into a full
            // Reset.
            _Version = int.Parse(xmlTextReader.ReadElementString(Resources.ResourceMessages.e()));
            // Optional elements are detected by searching the whole text for the element name. If
            // the name occurs anywhere but the element is not next in the reader,
            // ReadElementString throws and everything resets.
            if (data.IndexOf(Resources.ResourceMessages.I()) != -1) { _ContractNumber = xmlTextReader.ReadElementString(Resources.ResourceMessages.I()); }
            if (data.IndexOf(Resources.ResourceMessages.k()) >= 0)
            {
                _initDate = StringUtil.ParseDate(xmlTextReader.ReadElementString(Resources.ResourceMessages.k()), true);
                // A date element that is present but not in the expected date-time form gets a
                // fixed fallback value. It still differs from MinValue, which means no date, and
                // it is written back on the next save.
                if (_initDate == DateTime.MinValue) _initDate = new DateTime(1976, 2, 3);                
            }
            xmlTextReader.ReadStartElement(Resources.ResourceMessages.g());
            // ReadOuterXml takes only the current node with its children and moves past it, so the
            // managers must serialize as a single root element inside this wrapper.
            _Managers = ManagerCollection.FromXml(xmlTextReader.ReadOuterXml());
            xmlTextReader.ReadEndElement();
            _Flags = GALRIRIX.FA.License.FlagSet.FromString(xmlTextReader.ReadElementString(Resources.ResourceMessages.CS()));
            xmlTextReader.ReadEndElement();
        }
        #endregion Закрытые методы

        #region Открытые методы

        public override String ToString()
        {
            try
            {
                // WriteStartDocument is never called, so the string holds no XML declaration and
                // is a bare element, as Parse expects.
                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter))
                    {
                        Write(xmlTextWriter);
                        xmlTextWriter.Close();
                    }
                    return stringWriter.ToString();
                }
            }
            catch (Exception error)
            {
                // Any serialization error is shown to the user and yields an empty string instead
                // of an exception.
                Alert.ShowErrorBox(error);
                return string.Empty;
            }
        }

        /// <summary> Разбор строки XML-структуры </summary>
        private void Parse(String s)
        {
            try
            {
                // Parsing as an Element fragment accepts a bare element without an XML
                // declaration.
                using (XmlTextReader xmlTextReader = new XmlTextReader(s, XmlNodeType.Element, null))
                {
                    Read(xmlTextReader, s);
                    xmlTextReader.Close();
                }
            }
            catch
            {
                // Any parse error resets all fields, so a corrupt or truncated file loads as
                // defaults.
                Reset();
            }
        }
        #endregion Открытые методы

        #region Публичные свойства
        public Int32 Version
        {
            get { return _Version; }
        }

        /// <summary>
        /// Returns the live collection. Changes reach disk only through a later SaveToFile, and a
        /// Reset or reload replaces the instance.
        /// </summary>
        public ManagerCollection Managers
        {
            get { return _Managers; }
        }

        public GALRIRIX.FA.License.FlagSet Flags
        {
            get { return _Flags; }
        }

        public string ContractNumber
        {
            get { return _ContractNumber; }
            // Not persisted until SaveToFile; an empty value omits the element.
            set { _ContractNumber = value; }
        }

        public DateTime InitDate
        {
            get { return _initDate; }
            // DateTime.MinValue means unset and is not saved.
            set { _initDate = value; }
        }
        #endregion
    }
}
