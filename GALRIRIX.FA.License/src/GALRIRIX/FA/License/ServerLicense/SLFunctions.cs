/*
 * Talks to the license server: it gathers machine fingerprints once per process, builds encrypted
 * requests for registration, confirmation, blocking, transfer and diagnostic calls, and decrypts
 * and checks the signatures of server payloads. Static fields initialize in declaration order on
 * first use of the type, reading MAC addresses, the processor id and a drive-derived id and
 * fetching license parameters over the network. Instance methods join those fingerprints with the
 * per-instance version, contract number, machine info and register state through requestParams, so
 * SetParams should run first. Server calls go through MakeRequest, and signed payloads through
 * DecryptLicenseAMA.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GALRIRIX.FA.License.ServerLicense.Models;
using System.Security.Cryptography;
using log4net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Management;
using System.IO;
using Microsoft.Win32;
using App;

namespace GALRIRIX.FA.License.ServerLicense
{
    public class SLFunctions
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(SLFunctions));

        private string _version;

        /// <summary>
        /// Static initializers run in declaration order, so these hardware reads happen once per
        /// process, when the type is first used.
        /// </summary>
        private static string _mac = getMac();

        private static string _macAll = getMacAll();

        private static string _processorId = getProcessorId();

        /// <summary>
        /// Must stay after _processorId, because getUniqueDriveId reads that field; if this ran
        /// first it would see null, land in its catch and yield an empty id.
        /// </summary>
        private static string _uniqueDriveId = getUniqueDriveId(String.Empty);

        public static Func<IList<debtor>> getFinAlalysisList;

        /// <summary>
        /// Evaluated once during type initialization, so it holds what the delegate returns at that
        /// moment, or null if the delegate is not yet assigned then.
        /// </summary>
        private static IList<debtor> _debtors = getFinAlalysisList?.Invoke();

        private string _contractNumber;

        private string _edition = Config.Edition;

        private string _pcname = Environment.MachineName;

        private string _machineInfo;

        private string _currentStatusRegister;


        /// <summary>
        /// Reading licenseParams here makes type initialization download and decrypt the license
        /// parameters; _licenseParams is still null at this point because its declaration has no
        /// initializer.
        /// </summary>
        public static bool UseOldRegMethod = licenseParams.useIronKey;

        private static license_params _licenseParams;
        /// <summary>
        /// Loaded on first access and cached in _licenseParams for later reads.
        /// </summary>
        public static license_params licenseParams
        {
            get
            {
                if (_licenseParams == null)
                {
                    _licenseParams = getLicenseParams();
                }

                return _licenseParams;
            }
        }

        /// <summary>
        /// Set by SendDiagnosticInfo only after its post returns; if the post throws, it stays
        /// false.
        /// </summary>
        public static bool diagnosticInfoIsSend = false;

        public SLFunctions()
        {

        }

        public SLFunctions(string version, string contract_number = null)
        {
            _version = version;
            _contractNumber = contract_number;
        }

        /// <summary>
        /// Copies the fingerprints and the current instance state into a new request; each caller
        /// then adds its own fields through the chained helpers, so later changes to instance state
        /// do not alter a request already built.
        /// </summary>
        private license_request requestParams()
        {
            return new license_request()
            {
                fa_edition = _edition,
                fa_version = _version,
                machine_info = _machineInfo,
                pcname = _pcname,
                mac_adress = _mac,
                all_mac_addreses = _macAll,
                processor_id = _processorId,
                contract_number = _contractNumber,
                unique_drive_id = _uniqueDriveId,
                current_state_register = _currentStatusRegister
            }.OrNew();
        }

        /// <summary>
        /// Инициализация параметров (необходимо вызывать перед вызовом методов на сервере лицензий)
        /// </summary>
        /// <param name="machine_info">информация о машине Демо/Полная версии</param>		
        public void SetParams(string machine_info)
        {
            // Stored only on this instance; requestParams copies it into machine_info of every
            // later request.
            _machineInfo = machine_info;
        }

        /// <summary>
        /// A non-empty body is posted as a form field named request to the endpoint made of
        /// MethodPrefix plus the operation name. An empty body switches to a download of the same
        /// endpoint, which is how GetVersions and GetCurrentDate call it.
        /// </summary>
        private string MakeRequest(ServerOperation method, string request_body_base64 = "")
        {
            if (request_body_base64 != String.Empty)
            {
                //Время отправлять запрос
                return LicenseServerClient.Post(FnMethodParams.MethodPrefix + method.ToString(), "request=" + request_body_base64);
            }
            else
            {
                //Время получать запрос
                return LicenseServerClient.Download(FnMethodParams.MethodPrefix + method.ToString());
            }
        }

        /// <summary>
        /// Найти договор по информации о машине
        /// </summary>
        /// <returns>Номер договора</returns>
        public string FindContractByMachineInfo()
        {
            return MakeRequest(ServerOperation.findContractByMachineInfo, requestParams().ToEncryptedJson());
        }

        /// <summary>
        /// Зарегистрировать программу
        /// </summary>		
        /// <param name="email">Электронная почта</param>
        /// <returns></returns>
        public string GetLicense(string CurrentStatusRegister, string email = "", string phone = "", string sender = "")
        {

            // Stored on the instance before the request is built, because requestParams reads it;
            // it also stays set for later requests from this instance.
            _currentStatusRegister = CurrentStatusRegister;
            return MakeRequest(ServerOperation.getLicense, requestParams().WithEmail(email).WithPhone(phone).WithSender(sender).ToEncryptedJson());
        }

        /// <summary>
        /// Отправить код подтверждения
        /// </summary>
        /// <param name="email">Электронная почта</param>
        /// <returns></returns>
        public string SendConfirmCode(string email)
        {
            return MakeRequest(ServerOperation.sendConfirmCode, requestParams().WithEmail(email).ToEncryptedJson());
        }


        /// <summary>
        /// Отправить код подтверждения в SMS
        /// </summary>
        /// <param name="phone">Телефон</param>
        /// <returns></returns>
        public string SendConfirmCodeSms(string phone)
        {
            return MakeRequest(ServerOperation.sendConfirmCodeSms, requestParams().WithPhone(phone).ToEncryptedJson());
        }


        /// <summary>
        /// Подтвердить код подтверждения
        /// </summary>
        /// <param name="email">Электронная почта</param>
        /// <param name="code">Код подтверждения</param>
        /// <returns></returns>
        public string VerifyConfirmCode(string email, string code)
        {
            return MakeRequest(ServerOperation.verifyConfirmCode, requestParams().WithEmail(email).WithCode(code).ToEncryptedJson());
        }


        /// <summary>
        /// Подтвердить код подтверждения в SMS
        /// </summary>
        /// <param name="phone">Телефон</param>
        /// <param name="code">Код подтверждения</param>
        /// <returns></returns>
        public string VerifyConfirmCodeSms(string phone, string code)
        {
            return MakeRequest(ServerOperation.verifyConfirmCodeSms, requestParams().WithPhone(phone).WithCode(code).ToEncryptedJson());
        }


        public string SaveDatabaseId(string database_id)
        {
            return MakeRequest(ServerOperation.saveDatabaseId, requestParams().WithDatabaseId(database_id).ToEncryptedJson());
        }


        public string SaveDebtors(Debtors debtors)
        {
            return MakeRequest(ServerOperation.saveDebtors, requestParams().WithDebtors(debtors).ToEncryptedJson());
        }


        /// <summary>
        /// Получить список доступных версий
        /// </summary>
        /// <returns></returns>
        public string GetVersions()
        {
            return MakeRequest(ServerOperation.getFaVersions);
        }

        public string SendBlockingCode(string AccountType, string AccountLogin)
        {
            string reqBody = String.Empty;

            // When the account type equals AccountLogin, the login goes in the phone field,
            // otherwise in the email field; VerifyBlockingCode follows the same rule.
            if (AccountType == AccountParams.types.AccountLogin)
            {
                reqBody = requestParams().WithPhone(AccountLogin).ToEncryptedJson();
            }
            else
            {
                reqBody = requestParams().WithEmail(AccountLogin).ToEncryptedJson();
            }

            return MakeRequest(ServerOperation.sendBlockingCode, reqBody);
        }

        /// <summary>
        /// The parameter order is login, type, code, while SendBlockingCode takes the type first.
        /// </summary>
        public string VerifyBlockingCode(string AccountLogin, string AccountType, string Code)
        {
            string reqBody = String.Empty;

            if (AccountType == AccountParams.types.AccountLogin)
            {
                reqBody = requestParams().WithPhone(AccountLogin).WithCode(Code).ToEncryptedJson();
            }
            else
            {
                reqBody = requestParams().WithEmail(AccountLogin).WithCode(Code).ToEncryptedJson();
            }

            return MakeRequest(ServerOperation.verifyBlockingCode, reqBody);
        }

        /// <summary>
        /// Передача рабочего места
        /// </summary>
        /// <param name="Code"></param>
        /// <returns></returns>
        public string TransferWorkplace(string Code)
        {
            string reqBody = requestParams().WithCode(Code).ToEncryptedJson();
            return MakeRequest(ServerOperation.transferWorkplace, reqBody);
        }

        /// <summary>
        /// Проверка валидности лицензии из файла
        /// </summary>
        /// <param name="license">Лицензия из файла</param>
        /// <returns></returns>
        public bool IsValidLicenseFromFile(license_unpacked license, DateTime date_recording, int hoursActiveLicenseFile, string edition)
        {
            // All four identity values must match exactly; any mismatch logs and returns false,
            // whatever the elapsed time.
            if (_pcname == license.pcname && _processorId == license.processor_id && _uniqueDriveId == license.unique_drive_id && edition == license.edition)
            {
                // Elapsed hours are rounded to the nearest whole number before the comparison,
                // e.g. 339.6 hours rounds to 340 and fails a 340-hour window, while 339.4 rounds
                // to 339 and passes.
                if (Convert.ToInt32((DateTime.Now - date_recording).TotalHours) < hoursActiveLicenseFile)
                    return true;
                else
                    return false;
            }
            else
            {
                _log.Error("Срок действия лицензии истек." +
                    "\n" +
                    "\nПопробуйте подключиться к сети интернет и перезапустить программу.");
                return false;
            }
        }

        /// <summary>
        /// Получить текущую дату
        /// </summary>
        /// <returns></returns>
        public DateTime GetCurrentDate()
        {
            // A null result from decryption makes Replace throw, so failures reach the caller as
            // exceptions. Removing Z stops DateTime.Parse from converting the UTC time to local
            // time, so the clock value is kept as sent.
            var license = JsonFunctions.ReadFromString<license_envelope>(MakeRequest(ServerOperation.getCurrentDate));

            return DateTime.Parse(DecryptLicenseAMA(license.license, license.license_signature).Replace("Z", String.Empty));
        }

        /// <summary>
        /// Расшифровка лицензии
        /// </summary>
        /// <param name="licenseEncode"></param>
        /// <param name="licenseSignature"></param>
        /// <returns></returns>
        /// 
        public static string DecryptLicenseAMA(string licenseEncode, string licenseSignature)
        {
            string decryptedString = string.Empty;
            string licenseResult;
            byte[] key = Encoding.UTF8.GetBytes(DataLicensing.key + Config.Edition);
            byte[] IV = Encoding.UTF8.GetBytes(DataLicensing.iv);

            try
            {
                byte[] encodeBytes = Convert.FromBase64String(licenseEncode);

                using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
                {
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Mode = CipherMode.CBC;

                    licenseResult = Decrypt(encodeBytes, key, IV);

                    decryptedString = licenseResult;
                }
                if (licenseResult == Config.UnpackLicenseErrorParameters.Error)
                {
                    return licenseResult;
                }
                else
                {
                    string licenseRes = decryptedString;
                    bool licenseIsDecrypt = VerifyHash(licenseRes, licenseSignature);
                    if (!licenseIsDecrypt)
                    {
                        _log.Error("Лицензия не подтверждена");
                    }


                    return licenseIsDecrypt ? licenseRes : Config.UnpackLicenseErrorParameters.Error;
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("При расшифровке лицензии произошла ошибка.\nВ ближайшее время обратитесь в службу технической поддержки.\nОписание ошибки: {0}", ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Creates its own AES provider with the default CBC mode and PKCS7 padding and reads the
        /// whole plaintext through a StreamReader; a null or empty input throws
        /// ArgumentNullException, which DecryptLicenseAMA catches.
        /// </summary>
        private static string Decrypt(byte[] cipherTextBytes, byte[] key, byte[] IV)
        {
            if (cipherTextBytes == null || cipherTextBytes.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            string result = null;

            using (var tdes = new AesCryptoServiceProvider())
            {
                tdes.Key = key;
                tdes.IV = IV;

                ICryptoTransform decr = tdes.CreateDecryptor(tdes.Key, tdes.IV);

                using (MemoryStream mdecr = new MemoryStream(cipherTextBytes))
                using (CryptoStream crdecr = new CryptoStream(mdecr, decr, CryptoStreamMode.Read))
                using (StreamReader srdecr = new StreamReader(crdecr))
                    result = srdecr.ReadToEnd();

            }
            return result;
        }

        /// <summary>
        /// Despite the parameter name, checks the signature over the UTF-8 bytes of the decrypted
        /// plaintext, using the RSA key parsed from PEM and the hash algorithm named in
        /// Config.psAlgorithmHashance, mapped to its OID.
        /// </summary>
        private static bool VerifyHash(string hash, string licenseSignature)
        {
            byte[] msgBytes = Encoding.UTF8.GetBytes(hash);
            byte[] sigBytes = Convert.FromBase64String(licenseSignature);

            RSACryptoServiceProvider provider = RsaKeyParser.FromPem(CryptoKeyProvider.Key);

            string oid = CryptoConfig.MapNameToOID(Config.psAlgorithmHashance);

            return provider.VerifyData(msgBytes, oid, sigBytes);
        }


        /// <summary>
        /// Takes the physical address of the first interface that is up and has a non-empty
        /// address, in the order GetAllNetworkInterfaces returns them; if none qualifies or the
        /// enumeration throws, the result is an empty string.
        /// </summary>
        private static string getMac()
        {
            string result = String.Empty;
            try
            {
                NetworkInterface[] niInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in niInterfaces)
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        var address = adapter.GetPhysicalAddress().ToString();
                        if (address != String.Empty)
                        {
                            result += address;
                            break;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Произошла ошибка при получении информации по сетевому интерфейсу.\nВ ближайшее время обратитесь в службу технической поддержки.\nОписание ошибки: {0}", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Collects distinct non-empty addresses from every interface, whether up or not, stopping
        /// at 15, and joins them with semicolons: A and B build "A;B;", and the last separator is
        /// cut to give "A;B".
        /// </summary>
        private static string getMacAll()
        {
            var macs = new List<string>();
            string res = String.Empty;
            int maxMacs = 15;

            try
            {
                NetworkInterface[] niInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in niInterfaces)
                {
                    var address = adapter.GetPhysicalAddress().ToString();
                    if (address != String.Empty && !macs.Contains(address))
                    {
                        macs.Add(address);
                        if (macs.Count >= maxMacs)
                            break;
                    }
                }

                foreach (string mac in macs)
                {
                    res += mac + ";";
                }

            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Произошла ошибка при получении информации по сетевому интерфейсуm dmcm.\nВ ближайшее время обратитесь в службу технической поддержки.\nОписание ошибки: {0}", ex.Message);
            }

            return res.Length > 0 ? res.Substring(0, res.Length - 1) : res;
        }

        /// <summary>
        /// Queries Win32_Processor in Config.managementScope and keeps the ProcessorId of the first
        /// instance returned. If no instance comes back, the dictionary lookup throws, and that or
        /// any other exception ends in the catch, which returns Config.defaultProcessorId.
        /// </summary>
        private static string getProcessorId()
        {
            string strProcessorId = String.Empty;

            try
            {
                Dictionary<string, string> props = new Dictionary<string, string>();

                string query = "Select" + Config.select + " from Win32_Processor";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(Config.managementScope, query);
                foreach (ManagementObject obj in searcher.Get())
                {
                    props.Add("ProcessorId", obj["ProcessorId"].ToString());
                    if (props.ContainsKey("ProcessorId") && props["ProcessorId"] != string.Empty)
                        break;

                }

                strProcessorId = props["ProcessorId"];

            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Произошла ошибка при получении идентификатора процессора.\nВ ближайшее время обратитесь в службу технической поддержки.\nОписание ошибки: {0}", ex.Message);
                return Config.defaultProcessorId;
            }

            return strProcessorId;
        }

        public static string FileRetrievalService(string DeptorINN, string DeptorOGRN, string DeptorSNILS, string FileName)
        {
            // Fills the first FileRetrievalService template with INN, OGRN and SNILS as
            // placeholders 0 to 2, uploads the named file to the resulting address and returns the
            // server's reply.
            string req = string.Format(FnMethodParams.FileRetrievalService[0], DeptorINN, DeptorOGRN, DeptorSNILS);

            string result = LicenseServerClient.UploadFile(req, FileName);

            return result;
        }

        /// <summary>
        /// Combines the volume serial number of a drive with parts of the processor id; any
        /// failure, including a WMI error or a null processor id, yields an empty string.
        /// </summary>
        private static string getUniqueDriveId(string dirPath = "")
        {
            string uniqueDriveId = String.Empty;

            try
            {
                // With no path given, the root of the first ready drive is used, such as C:\.
                if (dirPath == String.Empty)
                {
                    DriveInfo[] driveInfo = DriveInfo.GetDrives();

                    foreach (var drive in driveInfo)
                    {
                        if (drive.IsReady)
                        {
                            dirPath = drive.RootDirectory.ToString();
                            break;
                        }
                    }
                }

                // Cuts the trailing backslash together with the colon, so C:\ becomes C, which the
                // WMI path below completes as C:. A path without a trailing backslash is used as
                // given.
                if (dirPath.EndsWith(@"\"))
                    dirPath = dirPath.Substring(0, dirPath.Length - 2);

                var dm = new ManagementObject(@"win32_logicaldisk.deviceid=""" + dirPath + @":""");
                dm.Get();
                string serialNumber = dm["VolumeSerialNumber"].ToString();
                dm.Dispose();

                string code = _processorId;

                // With a 16-character id ABCDEFGHIJKLMNOP and serial S, this gives NOP + BCDE + S
                // + EFGH; an id shorter than 13 characters is simply followed by the serial.
                if (code.Length >= 13)
                {
                    uniqueDriveId = code.Substring(13) + code.Substring(1, 4) + serialNumber + code.Substring(4, 4);
                }
                else
                    uniqueDriveId = code + serialNumber;
            }
            catch (Exception)
            {

            }

            return uniqueDriveId;
        }

        /// <summary>
        /// Builds a full_info report from the Diagnostic helpers, serializes it, embeds it in an
        /// encrypted request and posts it to DiagnosticInfoUrl without going through MakeRequest.
        /// The file-manager section uses the directory that contains db_path, so db_path must be a
        /// file path whose directory can be resolved.
        /// </summary>
        public void SendDiagnosticInfo(string db_path, string backup_create_date)
        {
            string info = JsonFunctions.WriteToString
                (
                    new ServerLicense.DiagnosticModel.full_info()
                    {
                        processor = Diagnostic.Processor.GetInfo(),
                        physical_memory = Diagnostic.PhysicalMemory.GetInfo(),
                        OS = Diagnostic.OS.GetInfo(),
                        hard_drive = Diagnostic.HardDrive.GetInfo(),
                        bd_info = Diagnostic.DatabaseInfo.GetInfo(db_path, backup_create_date),
                        fm_info = Diagnostic.FileManagerInfo.GetInfo(new FileInfo(db_path).Directory.ToString()),
                        monitors = Diagnostic.Monitors.GetInfo()
                    }
                );

            //Зашифруем данные
            string enc_info = requestParams().WithDiagnosticInfo(info).ToEncryptedJson();

            // Posted directly to its own URL, so it does not use the MethodPrefix endpoints that
            // MakeRequest builds.
            LicenseServerClient.Post(FnMethodParams.DiagnosticInfoUrl, "request=" + enc_info);

            diagnosticInfoIsSend = true;
        }

        private static license_params getLicenseParams()
        {
            var res = new license_params();

            try
            {
                // The parameters arrive as a signed envelope, like other server payloads, and are
                // decrypted and verified before they are parsed.
                license_envelope license = JsonFunctions.ReadFromString<license_envelope>(LicenseServerClient.Download(FnMethodParams.LicenseParamsUrl));

                res = JsonFunctions.ReadFromString<license_params>(DecryptLicenseAMA(license.license, license.license_signature));

            }
            catch (Exception)
            {
                // Fallback when the download, decryption or parsing fails: a 340-hour offline
                // window and both feature flags off. A null from DecryptLicenseAMA makes
                // ReadFromString throw and land here.
                res.hoursActiveLicenseFile = 340;
                res.useLicenseFromFile = false;
                res.useIronKey = false;
            }

            return res;
        }
    }
}
