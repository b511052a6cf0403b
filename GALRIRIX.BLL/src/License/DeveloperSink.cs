/*
 * Builds, decrypts and checks license packages that travel as Triple DES encrypted, Base64 encoded
 * XML. CreateCustomerPackage writes a c-pkg document about the product, this machine and its
 * managers, and encrypts it with the customer key. ParseDeveloperPackage decrypts a d-pkg reply,
 * re-encrypts its h element with StrongEncrypt, and returns a chain of LicenceResponse items, one
 * per manager. The Validate methods take that re-encrypted h and undo both layers. They compare
 * hashes of the product code, machine info, module codes or manager names with its contents and
 * throw on a mismatch. Each public check tries the trial developer key first and falls back to the
 * full key when anything throws.
 */
using System;
using System.Text;
using System.Xml;
using GALRIRIX.License;
using System.Security.Cryptography;
using log4net;
using System.IO;
using System.Collections;

namespace GALRIRIX.License
{
    internal class DeveloperSink
    {
        private ILog _log;

        public DeveloperSink()
        {
            _log = LogManager.GetLogger(typeof(DeveloperSink));
        }

        /// <summary>
        /// Key and IV strings are turned into bytes with UTF-8, so each key must encode to a length
        /// Triple DES accepts and each IV to exactly 8 bytes.
        /// </summary>
        protected const string AMANGDeveloperKey = "AMANG_DEVELOPER_KEY_0000";
        protected const string AMANGDeveloperKeyTrial = "AMANG_DEV_KEY_TRIAL_0000";
        protected const string AMANGDeveloperIV = "AMANG_IV";

        protected const string AMARUDeveloperKey = "AMARU_DEVELOPER_KEY_0000";
        protected const string AMARUDeveloperKeyTrial = "AMARU_DEV_KEY_TRIAL_0000";
        protected const string AMARUDeveloperIV = "AMARU_IV";

        protected string CustomerKey 
        { 
            get {
                return "CUSTOMER_KEY_PLACEHOLDER"; 
            }
        }

        protected string CustomerIV 
        {
            get 
            {
                return "CUST_IV_";
            }
        }

        /// <summary>
        /// Virtual, so a derived sink can substitute its own developer key, trial key and IV; every
        /// developer encrypt, decrypt and validate path reads them through these properties.
        /// </summary>
        protected virtual string DeveloperKey
        {
            get
            {
                return AMANGDeveloperKey;
            }
        }

        protected virtual string DeveloperKeyTrial
        {
            get
            {
                return AMANGDeveloperKeyTrial;
            }
        }

        protected virtual string DeveloperIV 
        { 
            get 
            { 
                return AMANGDeveloperIV;
            } 
        }

        /// <summary>
        /// Passed as extra entropy to DataProtector; decryption needs the same bytes that
        /// encryption used.
        /// </summary>
        protected string AdditionalEntropy 
        { 
            get 
            {
                return "ADDITIONAL_ENTROPY_PLACEHOLDER"; 
            } 
        }

        /// <summary>
        /// Triple DES key and IV for the StrongEncrypt and StrongDecrypt branches that do not use
        /// DataProtector.
        /// </summary>
        protected string EntropyKey
        {
            get
            {
                return "ENTROPY_KEY_PLACEHOLDER_";
            }
        }

        protected string EntropyIV
        {
            get
            {
                return "ENTR_IV_";
            }
        }

        /// <summary>
        /// Base64-decodes the cipher text, decrypts it with DeveloperIV and the UTF-8 bytes of
        /// DevKey, and reads the result as UTF-8. Invalid Base64 throws FormatException. A wrong
        /// key either throws or yields text that later fails XML parsing, and the trial-then-full
        /// fallback depends on one of these exceptions.
        /// </summary>
        public string DecryptDeveloperPackage(string CipherText, string DevKey)
        {
            Decryptor decryptor = new Decryptor(EncryptionAlgorithm.TripleDes);
            decryptor.IV = Encoding.UTF8.GetBytes(DeveloperIV);

            return Encoding.UTF8.GetString(decryptor.Decrypt(Convert.FromBase64String(CipherText), Encoding.UTF8.GetBytes(DevKey)));
        }

        public string StrongDecrypt(string CipherText)
        {

            // Chooses the scheme by the number WinVersion.GetWindowsVersion returns: 7 to 10 use
            // the machine-store DataProtector with AdditionalEntropy, and anything else uses
            // Triple DES with EntropyKey and EntropyIV. A value only decrypts if it goes through
            // the same scheme that encrypted it.
            switch (WinVersion.GetWindowsVersion())
            {
                case 7:
                case 8:
                case 9:
                case 10:
                    DataProtector innerDataProtector = new DataProtector(DataProtector.StoreKind.USE_MACHINE_STORE);
                    return Encoding.UTF8.GetString(innerDataProtector.Decrypt(Convert.FromBase64String(CipherText), Encoding.UTF8.GetBytes(AdditionalEntropy)));
                default:
                    Decryptor decryptor = new Decryptor(EncryptionAlgorithm.TripleDes);
                    decryptor.IV = Encoding.UTF8.GetBytes(EntropyIV);

                    return Encoding.UTF8.GetString(decryptor.Decrypt(Convert.FromBase64String(CipherText), Encoding.UTF8.GetBytes(EntropyKey)));

            }
        }

        public string StrongEncrypt(string Value)
        {
            try
            {
                // Values 6 to 10 take the DataProtector branch and the rest take Triple DES. Any
                // exception in the try, including from the version lookup, falls through to the
                // Triple DES path in the catch, so the Base64 output does not show which scheme
                // produced it.
                switch (WinVersion.GetWindowsVersion())
                {
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        DataProtector innerDataProtector = new DataProtector(DataProtector.StoreKind.USE_MACHINE_STORE);
                        return Convert.ToBase64String(innerDataProtector.Encrypt(Encoding.UTF8.GetBytes(Value), Encoding.ASCII.GetBytes(AdditionalEntropy)));
                    default:
                        Encryptor encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
                        encryptor.IV = Encoding.UTF8.GetBytes(EntropyIV);

                        return Convert.ToBase64String(encryptor.Encrypt(Encoding.UTF8.GetBytes(Value), Encoding.UTF8.GetBytes(EntropyKey)));
                }
            }
            catch (Exception ex)
            {
                Encryptor encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
                encryptor.IV = Encoding.UTF8.GetBytes(EntropyIV);

                return Convert.ToBase64String(encryptor.Encrypt(Encoding.UTF8.GetBytes(Value), Encoding.UTF8.GetBytes(EntropyKey)));
            }
        }

        /// <summary>
        /// Возвращает закрытый пакет, который может использоваться клиентом ТОЛЬКО для определения количества активных менеджеров.  
        /// </summary>
        public string CreateCustomerPackage( ManagerProperties mp, Configuration.ProductConfiguration config)
        {
            // The single manager is wrapped in a list and passed on with IsLogging set to false;
            // the list overload below passes true.
            ArrayList ml = new ArrayList();
            ml.Add(mp);

            string result = CreateCustomerPackage(ml, config, false);     
            return result;
        }

        public string CreateCustomerPackage(ArrayList list, Configuration.ProductConfiguration config)
        {
            return CreateCustomerPackage(list, config, true);
        }

        /// <summary>
        /// Writes a c-pkg document and encrypts its UTF-8 text with CustomerKey and CustomerIV,
        /// then Base64-encodes it. For one manager the layout is c-pkg holding v = 1, bv = product
        /// code, pc = product name, ci = level-2 machine info, and m with cnt="1" and one mi
        /// element.
        /// </summary>
        public string CreateCustomerPackage(ArrayList list, Configuration.ProductConfiguration config, bool IsLogging)
        {
            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(sw);

            xw.WriteStartElement("c-pkg");

            xw.WriteElementString("v", "1");
            xw.WriteElementString("bv", config.ProductCode);
            xw.WriteElementString("pc", config.ProductName);

            xw.WriteStartElement("ci");
            // WriteRaw inserts the machine info text without escaping, so that text must already
            // be well-formed XML content for the package to parse.
            xw.WriteRaw(LicenceContext.GetMachineInfo(2).ToString());
            xw.WriteEndElement();

            xw.WriteStartElement("m");
            xw.WriteAttributeString("cnt", list.Count.ToString());
            
            Hashtable hashTable = new Hashtable();

            foreach (ManagerProperties mp in list)
            {
                xw.WriteElementString("mi", mp.ToString());
                // Hashtable.Add throws on a duplicate key, so two managers with equal ToString
                // values make the whole call fail.
                hashTable.Add(mp.ToString(), mp.GetString());
            }

            xw.WriteEndElement();
            
            xw.WriteEndElement();

            // Closing the writer finishes the document in sw before sw is read for encryption.
            xw.Close();

            Encryptor encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
            encryptor.IV = Encoding.UTF8.GetBytes(CustomerIV);

            return Convert.ToBase64String(encryptor.Encrypt(Encoding.UTF8.GetBytes(sw.ToString()), Encoding.UTF8.GetBytes(CustomerKey)));
        }

        /// <summary>
        /// Any exception from decrypting or parsing with the trial key triggers a retry with the
        /// full key; an exception from the second attempt reaches the caller.
        /// </summary>
        public LicenceResponse ParseDeveloperPackage(string CipherText)
        {
            LicenceResponse result;
            try
            {
                result = ParseDeveloperPackageInner(CipherText, DeveloperKeyTrial);
            }
            catch 
            {
                result = ParseDeveloperPackageInner(CipherText, DeveloperKey);
            }
            return result;
        }

        public LicenceResponse ParseDeveloperPackageInner(string CipherText, string DevKey)
        {
            string PlainText = DecryptDeveloperPackage(CipherText, DevKey);

            LicenceResponse response = new LicenceResponse();

            // The decrypted text must be d-pkg with children in the fixed order v, h, k_d, s_d,
            // c_n, then an optional ms; ReadElementString throws if a name or the order differs.
            XmlTextReader reader = new XmlTextReader(PlainText, XmlNodeType.Element, null);
            reader.ReadStartElement("d-pkg");

            int responseVersion = Convert.ToInt32(reader.ReadElementString("v"));
            response.ResponseVersion = responseVersion;

            // h is re-encrypted here so the Validate methods can later reverse it with
            // StrongDecrypt before decrypting it with the developer key.
            string devPkg = StrongEncrypt(reader.ReadElementString("h"));

            // Dates are read with XmlConvert, so they must be in XML Schema date-time form.
            DateTime keyDate = XmlConvert.ToDateTime(reader.ReadElementString("k_d"));
            DateTime suporDate = XmlConvert.ToDateTime(reader.ReadElementString("s_d"));
            string contract_number = reader.ReadElementString("c_n");
            int count;

            LicenceResponse currResponse = null;

            // Without an ms element only response is returned, and its RegistrarName, DevPkg,
            // dates and contract number keep their defaults, because they are set only inside the
            // loop.
            if (reader.Name == "ms")
            {
                //processing the ManagersList
                reader.MoveToAttribute("cnt");
                // ReadAttributeValue moves onto the attribute's text node, so Value is the cnt
                // text; MoveToElement then returns to ms so that ReadStartElement can consume it.
                reader.ReadAttributeValue();
                count = Convert.ToInt32(reader.Value);
                reader.MoveToElement();

                reader.ReadStartElement("ms");

                bool firstItem = true;
                // Builds a singly linked chain: the first manager fills response itself and each
                // later one is appended through NextItem. For cnt="3" the chain is response, item
                // 2, item 3, all with the same h, dates and contract number. cnt must equal the
                // number of m children, or the ReadEndElement after the loop throws.
                while (count-- > 0)
                {
                    if (firstItem)
                    {
                        currResponse = response;
                        firstItem = false;
                    }
                    else
                    {
                        currResponse.NextItem = new LicenceResponse();
                        currResponse = currResponse.NextItem;
                    }

                    currResponse.ResponseVersion = responseVersion;

                    // Each m holds a manager name as Base64 of its UTF-8 bytes.
                    currResponse.RegistrarName = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadElementString("m")));
                    currResponse.DevPkg = devPkg;
                    currResponse.KeyDate = keyDate;
                    currResponse.SupDate = suporDate;
                    currResponse.ContractNumber = contract_number;
                }

                reader.ReadEndElement();
            }
            reader.ReadEndElement();
            reader.Close();

            return response;
        }

        /// <summary>
        /// Returns a readable, formatted copy of a developer package: it decrypts the package and
        /// the nested h with the same key, and swaps each encrypted or Base64 substring for its
        /// plain form. String.Replace changes every occurrence, so a value that also appears
        /// elsewhere in the text is replaced there too.
        /// </summary>
        public string FullParseDeveloperPackage(string KeyText, string DevKey)
        {
            string PlainText = DecryptDeveloperPackage(KeyText, DevKey);
            string RetString = PlainText;

            XmlTextReader reader = new XmlTextReader(PlainText, XmlNodeType.Element, null);
            reader.ReadStartElement("d-pkg");
            reader.ReadElementString("v");

            string devPkg = reader.ReadElementString("h");
            // Here h is decrypted directly with DevKey, without StrongDecrypt, because it is still
            // the text from the package and not the StrongEncrypt copy.
            string devPkgDecrypted = DecryptDeveloperPackage(devPkg, DevKey);

            RetString = RetString.Replace(devPkg, devPkgDecrypted);

            reader.ReadElementString("k_d");
            reader.ReadElementString("s_d");
            reader.ReadElementString("c_n");

            if (reader.Name == "ms")
            {
                //processing the ManagersList
                reader.MoveToAttribute("cnt");
                reader.ReadAttributeValue();
                int Count = Convert.ToInt32(reader.Value);
                reader.MoveToElement();

                reader.ReadStartElement("ms");

                while (Count-- > 0)
                {
                    string s = reader.ReadElementString("m");
                    RetString = RetString.Replace(s, Encoding.UTF8.GetString(Convert.FromBase64String(s)));
                }

                reader.ReadEndElement();
            }
            reader.ReadEndElement();
            reader.Close();

            return XMLUtils.GetFormatXML(RetString);
        }


        public void ValidateDeveloperPackage(string DevPkg, int MachineInfoLevel)
        {
            try
            {
                ValidateDeveloperPackageInner(DeveloperKeyTrial, DevPkg, MachineInfoLevel);
            }
            catch
            {
                ValidateDeveloperPackageInner(DeveloperKey, DevPkg, MachineInfoLevel);
            }
        }
        public void ValidateDeveloperPackageInner(string DevKey, string DevPkg, int MachineInfoLevel)
        {
            // DevPkg is the StrongEncrypt output made by ParseDeveloperPackage. StrongDecrypt
            // yields the original h text, which is cipher text under the developer key, and
            // decrypting that gives the h XML read below.
            XmlTextReader reader = new XmlTextReader(DecryptDeveloperPackage(StrongDecrypt(DevPkg), DevKey), XmlNodeType.Element, null);
            
            try
            {
                reader.ReadStartElement("h");

                string dev = reader.ReadElementString("pc");

                MD5CryptoServiceProvider mdf = new MD5CryptoServiceProvider();
                
                // pc holds the Base64 MD5 of the product code; the current product's hash is
                // recomputed and compared as strings.
                string prodDev = Convert.ToBase64String(mdf.ComputeHash(Encoding.UTF8.GetBytes(LicenceContext.ProductCode)));

                if (dev != prodDev)
                {
                    throw new Exception("Ошибка при проверке лицензии: код 0x800100" + Environment.NewLine + dev + Environment.NewLine + prodDev);
                }

                string customer = reader.ReadElementString("ci");

                SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
                // ci holds the Base64 SHA-1 of the machine info text, so MachineInfoLevel must
                // equal the level used when ci was produced, or the hashes differ.
                string currCustomer = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(LicenceContext.GetMachineInfo(MachineInfoLevel).ToString())));

                if (customer != currCustomer)
                {
                    throw new Exception("Ошибка при проверке лицензии: код 0x800101" + Environment.NewLine + customer + Environment.NewLine + currCustomer);
                }

                while (reader.ReadToNextSibling("mi"));

                // ReadToNextSibling returns false at the end of h and leaves the reader on h's
                // closing tag, which ReadEndElement then consumes.
                reader.ReadEndElement();
            }
            finally
            {
                reader.Close();
            }
        }

        public void ValidateModule(string DevPkg, string moduleCode)
        {
            try
            {
                ValidateModuleInner(DeveloperKeyTrial, DevPkg, moduleCode);
            }
            catch
            {
                ValidateModuleInner(DeveloperKey, DevPkg, moduleCode);
            }
        }
        /// <summary>
        /// Passes when h has no md element. Otherwise the Base64 SHA-512 of moduleCode must equal
        /// at least one md value. The loop keeps reading after a match so that the reader still
        /// ends on h's closing tag.
        /// </summary>
        public void ValidateModuleInner(string DevKey, string DevPkg, string moduleCode)
        {
            XmlTextReader reader = new XmlTextReader(DecryptDeveloperPackage(StrongDecrypt(DevPkg), DevKey), XmlNodeType.Element, null);
            
            try
            {
                reader.ReadStartElement("h");

                if (reader.ReadToFollowing("md"))
                {
                    SHA512Managed mdf = new SHA512Managed();
                    string modCode = Convert.ToBase64String(mdf.ComputeHash(Encoding.UTF8.GetBytes(moduleCode)));

                    bool result = false;
                    string modDev = string.Empty;
                    do
                    {
                        modDev = reader.ReadElementString("md");
                        if (!result)
                        {
                            // Once a match is found, result stays true for the remaining md
                            // elements.
                            result = modDev == modCode;
                        }
                    } while (reader.LocalName == "md");

                    if (!result)
                    {
                        throw new Exception("Ошибка при проверке лицензии: код 0x800111" + Environment.NewLine + modCode);
                    }
                }

                reader.ReadEndElement();
            }
            finally
            {
                reader.Close();
            }
        }


        public void ValidateManager(string DevPkg, ManagerProperties mp)
        {
            try
            {
                ValidateManagerInner(DeveloperKeyTrial, DevPkg, mp);
            }
            catch
            {
                ValidateManagerInner(DeveloperKey, DevPkg, mp);
            }
        }
        /// <summary>
        /// The Base64 SHA-512 of mp.RegistrarName must equal one mi value. If h has no mi element,
        /// the ReadElementString below throws, and so does the check.
        /// </summary>
        public void ValidateManagerInner(string DevKey, string DevPkg, ManagerProperties mp)
        {
            XmlTextReader reader = new XmlTextReader(DecryptDeveloperPackage(StrongDecrypt(DevPkg), DevKey), XmlNodeType.Element, null);
            
            try
            {
                reader.ReadStartElement("h");

                reader.ReadToFollowing("mi");
                SHA512Managed mdf = new SHA512Managed();
                string mgrCode = Convert.ToBase64String(mdf.ComputeHash(Encoding.UTF8.GetBytes(mp.RegistrarName)));

                bool result = false;
                string regDev = string.Empty;
                do
                {
                    regDev = reader.ReadElementString("mi");
                    if (!result)
                    {
                        result = regDev == mgrCode;
                    }
                } while (reader.LocalName == "mi");

                if (reader.LocalName == "md")
                {
                    // The empty body keeps calling ReadToNextSibling until it returns false, which
                    // skips every md and leaves the reader on h's closing tag.
                    do
                    {
                    } while (reader.ReadToNextSibling("md"));
                }

                if (!result)
                {
                    throw new Exception("Ошибка при проверке лицензии: код 0x800110" + Environment.NewLine + mgrCode);
                }

                reader.ReadEndElement();
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Inverse of DecryptDeveloperPackage: it uses the same DeveloperIV and DevKey bytes and
        /// returns Base64.
        /// </summary>
        public string EncryptDeveloperPackage(string PackageString, string DevKey)
        {
            Encryptor encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
            encryptor.IV = Encoding.UTF8.GetBytes(DeveloperIV);

            return Convert.ToBase64String(encryptor.Encrypt(Encoding.UTF8.GetBytes(PackageString), Encoding.UTF8.GetBytes(DevKey)));
        }

        /// <summary>
        /// Applies the same Base64 SHA-1 comparison as the ci check, but hashes a new MachineInfo
        /// built at the given level.
        /// </summary>
        public bool ValidateMachineInfo(string machineInfo, int machineInfoLevel)
        {
            SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
            string currCustomer = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(new MachineInfo(machineInfoLevel).ToString())));

            return machineInfo == currCustomer;
        }
    }
}
