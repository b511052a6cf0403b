/*
 * Keeps a small set of private license values (version, managers, flags, contract number, start
 * date) in a file encrypted with TripleDES. The constructor calls InitStorage, which reads the
 * file named by the inherited StorageFileName, Base64-decodes it, decrypts it and parses the XML
 * back into the fields. WriteStorage runs the same chain in reverse on the output of ToString.
 * WriteToXWriter and ReadFromXReader must keep the same element order (p, v, optional c_n,
 * optional i_d, m, f), because the reader walks the elements in sequence. Any failure while
 * loading leaves the storage in its cleared default state.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

using GALRIRIX.Common;

namespace GALRIRIX.FA.License
{
    internal sealed class PrivateDataStorage: PublicDataStorage
    {
        /// <summary>
        /// The UTF-8 bytes of these two strings are the IV and key for both encrypting and
        /// decrypting, so changing either one makes every existing storage file unreadable; loading
        /// it then falls back to cleared defaults.
        /// </summary>
        private const string IV = "<IVPLCH>";
        private const string KEY = "<TRIPLEDES-KEY-24-CHARS>";

        private int _Version;
        
        public int Version
        {
            get { return _Version; }
        }

        private ManagerSet _Managers = new ManagerSet();

        public ManagerSet Managers
        {
            get { return _Managers; }
        }

        private FlagSet _Flags = new FlagSet();

        public FlagSet Flags
        {
            get { return _Flags; }
        }

        private string _ContractNumber = string.Empty;

        public string ContractNumber
        {
            get { return _ContractNumber; }
            set { _ContractNumber = value; }
        }

        private DateTime _initDate = DateTime.MinValue;

        public DateTime InitDate
        {
            get { return _initDate; }
            set { _initDate = value; }
        }

        public PrivateDataStorage()
        {
            InitStorage();
        }

        public void InitStorage()
        {
            // Clearing first means a missing file also yields defaults, not values left over from
            // an earlier load.
            ClearStorage();

            try
            {
                if (File.Exists(StorageFileName))
                {
                    string s = null;
                    using (StreamReader sr = File.OpenText(StorageFileName))
                    {
                        s = sr.ReadToEnd();
                        sr.Close();
                    }

                    Decryptor d = new Decryptor(EncryptionAlgorithm.TripleDes);
                    d.IV = ASCIIEncoding.UTF8.GetBytes(IV);
                    // Reverses WriteStorage step by step: Base64 text to cipher bytes, then
                    // decryption, then UTF-8 text, then XML fields.
                    FromString(ASCIIEncoding.UTF8.GetString(d.Decrypt(Convert.FromBase64String(s), ASCIIEncoding.UTF8.GetBytes(KEY))));
                }
            }
            catch
            {
                // A bad Base64 string, a wrong key or a decryption error all end here.
                ClearStorage();
            }
        }
        
        public void WriteStorage()
        {
            // CreateText overwrites any existing file. If ToString fails, it returns an empty
            // string; that empty text is then encrypted, and FromString will fail to parse it on
            // the next load, so the storage is cleared.
            using (StreamWriter sw = File.CreateText(StorageFileName))
            {
                Encryptor e = new Encryptor(EncryptionAlgorithm.TripleDes);
                e.IV = ASCIIEncoding.UTF8.GetBytes(IV);
                sw.Write(Convert.ToBase64String(e.Encrypt(ASCIIEncoding.UTF8.GetBytes(this.ToString()), ASCIIEncoding.UTF8.GetBytes(KEY))));
                sw.Flush();
                sw.Close();
            }
        }

        public void ClearStorage()
        {
            _Version = 0;
            _Managers = new ManagerSet();
            _Flags = new FlagSet();
            _ContractNumber = string.Empty;
            _initDate = DateTime.MinValue;
        }

        private void WriteToXWriter(XmlTextWriter xwriter)
        {
            xwriter.WriteStartElement("p");
            xwriter.WriteElementString("v", _Version.ToString());

            // The optional elements are written only when their values differ from the defaults;
            // ReadFromXReader checks for them before reading.
            if (_ContractNumber != string.Empty)
                xwriter.WriteElementString("c_n", _ContractNumber.ToString());

            if (_initDate != DateTime.MinValue)
                xwriter.WriteElementString("i_d", StringUtil.FormatDate(_initDate));
                
            xwriter.WriteStartElement("m");
            // The manager set's text is written raw, without escaping, so it must be well-formed
            // markup with a single root element; the reader reads it back with ReadOuterXml.
            xwriter.WriteRaw(_Managers.ToString());
            xwriter.WriteEndElement();
            xwriter.WriteElementString("f", _Flags.ToString());

            xwriter.WriteEndElement();
        }

        private void ReadFromXReader(XmlTextReader xreader, string s)
        {
            xreader.ReadStartElement("p");

            _Version = int.Parse(xreader.ReadElementString("v"));

            // The optional element's tag name is searched for in the whole raw string before it is
            // read. ReadElementString would throw if it met "i_d" or "m" where it expects "c_n".
            if (s.IndexOf("c_n") != -1)
                _ContractNumber = xreader.ReadElementString("c_n");

            if (s.IndexOf("i_d") >= 0)
            {
                _initDate = StringUtil.ParseDate(xreader.ReadElementString("i_d"), true);
                // A fixed date stands in for an unparsable one so the loaded value is never
                // MinValue. If it were MinValue, the next write would drop the element.
                if (_initDate == DateTime.MinValue)
                    _initDate = new DateTime(1976, 2, 3);
            }
            
            xreader.ReadStartElement("m");
            // ReadOuterXml returns the single element inside "m" and moves past it, so
            // ReadEndElement then closes "m".
            _Managers = ManagerSet.FromString(xreader.ReadOuterXml());
            xreader.ReadEndElement();

            _Flags = FlagSet.FromString(xreader.ReadElementString("f"));

            xreader.ReadEndElement();
        }

        public override string ToString()
        {
            try
            {
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlTextWriter xwriter = new XmlTextWriter(sw))
                    {
                        WriteToXWriter(xwriter);
                        // Closing the XML writer flushes it, so the StringWriter holds the
                        // complete text before it is read.
                        xwriter.Close();
                    }

                    return sw.ToString();
                }
            }
            catch (Exception e)
            {
                // An error is shown to the user and an empty string is returned, instead of
                // throwing to the caller.
                Alert.ShowErrorBox(e);
                return string.Empty;
            }
        }

        private void FromString(string s)
        {
            try
            {
                using (XmlTextReader xreader = new XmlTextReader(s, XmlNodeType.Element, null))
                {
                    // With no resolver, no external resources are fetched while the fragment is
                    // parsed.
                    xreader.XmlResolver = null;
                    this.ReadFromXReader(xreader, s);
                    xreader.Close();
                }
            }
            catch
            {                
                this.ClearStorage();
            }
        }
    }
}
