/*
 * Defines the data contracts exchanged with the license server and kept on disk, plus JSON helpers
 * that turn them into and out of strings. A license_request carries machine fingerprints and
 * contact fields out to the server. A license_envelope brings back an encrypted license with its
 * signature, and license_unpacked is the decoded payload that the fingerprint checks compare
 * against. license_file keeps both forms together with a recording time and a validity window for
 * offline use. JsonFunctions uses DataContractJsonSerializer, so in the DataContract types only
 * members marked DataMember take part in the JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using GALRIRIX.FA.License.ServerLicense.Models;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using log4net;

namespace GALRIRIX.FA.License.ServerLicense.Models
{ 
    /// <summary>
    /// Downloaded and decrypted by SLFunctions.getLicenseParams; when that fails, its fallback sets
    /// 340 hours and both flags to false.
    /// </summary>
    [DataContract]
    public class license_params
    {
        [DataMember]
        public bool useIronKey { get; set; }

        [DataMember]
        public bool useLicenseFromFile { get; set; }

        [DataMember]
        public int hoursActiveLicenseFile { get; set; }

        public void BlockObfuscator() { }

    }

    [DataContract]
    public class license_file
    {
        [DataMember]
        public license_envelope license_envelope { get; set; }

        [DataMember]
        public license_unpacked license_unpacked { get; set; }

        /// <summary>
        /// Set to the current local time when the object is constructed; DataContractJsonSerializer
        /// does not run field initializers when reading, so a loaded file keeps the stored value,
        /// or default(DateTime) if the value is absent.
        /// </summary>
        [DataMember]
        public DateTime date_recording = DateTime.Now;

        /// <summary>
        /// Reading SLFunctions.licenseParams here can trigger the first download of license
        /// parameters, so constructing a license_file may make a network call.
        /// </summary>
        [DataMember]
        public int hours_active_license = SLFunctions.licenseParams.hoursActiveLicenseFile;

        public void BlockObfuscator() { }
    }

    /// <summary>
    /// Built by SLFunctions.requestParams from cached machine data, then extended for each
    /// operation before it is encrypted and sent.
    /// </summary>
    [DataContract]
    public class license_request
    {
        [DataMember]
        public string contract_number { get; set; }

        [DataMember]
        public string pcname { get; set; }

        [DataMember]
        public string mac_adress { get; set; }

        [DataMember]
        public string all_mac_addreses { get; set; }

        [DataMember]
        public string processor_id { get; set; }

        [DataMember]
        public string machine_info { get; set; }

        [DataMember]
        public string fa_version { get; set; }

        [DataMember]
        public string fa_edition { get; set; }

        [DataMember]
        public Debtors debtors { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string phone { get; set; }

        [DataMember]
        public string code { get; set; }

        [DataMember]
        public string current_state_register { get; set; }

        [DataMember]
        public string sender { get; set; }

        /// <summary>
        /// Carries the serialized full_info report when SLFunctions.SendDiagnosticInfo posts it.
        /// </summary>
        [DataMember]
        public string diagnostic_info { get; set; }

        /// <summary>
        /// Уникальный идентификатор диска, где установлена программа
        /// </summary>
        [DataMember]
        public string unique_drive_id { get; set; }

        [DataMember]
        public string database_id { get; set; }

        [DataMember]
        public bool isPostgres { get; set; }

        public void BlockObfuscator() { }
    }

    [DataContract]
    public class Debtors
    {
        [DataMember]
        public string license_id { get; set; }

        [DataMember]
        public List<debtor> debtorsList { get; set; }
    }

    [DataContract]
    public class license_response
    {
        [DataMember]
        public license_response_error error { get; set; }

        [DataMember]
        public string contract_number { get; set; }

        [DataMember]
        public license_envelope license_envelope { get; set; }

        [DataMember]
        public license_unpacked license_unpacked { get; set; }

        public void BlockObfuscator() { }
    }

    [DataContract]
    public class license_response_error
    {
        [DataMember]
        public string message { get; set; }

        [DataMember]
        public string message_display { get; set; }
    }

    /// <summary>
    /// license holds Base64 ciphertext and license_signature a Base64 signature over the decrypted
    /// text; SLFunctions.DecryptLicenseAMA consumes the two together.
    /// </summary>
    [DataContract]
    public class license_envelope
    {
        [DataMember]
        public string license { get; set; }

        [DataMember]
        public string license_signature { get; set; }

        [DataMember]
        public string error { get; set; }

        public void BlockObfuscator() { }
    }

    [DataContract]
    public class boolean_answer
    {
        [DataMember]
        public string answer { get; set; }

        [DataMember]
        public string date { get; set; }

        public void BlockObfuscator() { }
    }

    /// <summary>
    /// Decoded license payload; pcname, processor_id, unique_drive_id and edition are compared with
    /// the current machine by SLFunctions.IsValidLicenseFromFile.
    /// </summary>
    [DataContract]
    public class license_unpacked
    {
        [DataMember]
        public string edition { get; set; }
        [DataMember]
        public string version { get; set; }
        [DataMember]
        public string email { get; set; }
        [DataMember]
        public string phone { get; set; }
        [DataMember]
        public string mac { get; set; }
        [DataMember]
        public string pcname { get; set; }
        [DataMember]
        public int work_place_count { get; set; }
        [DataMember]
        public string blocked { get; set; }
        [DataMember]
        public string tech_support { get; set; }
        [DataMember]
        public string trial_date_start { get; set; }
        [DataMember]
        public string processor_id { get; set; }
        [DataMember]
        public int terminal_count { get; set; }
        [DataMember]
        public string rsit_login { get; set; }
        [DataMember]
        public string rsit_password { get; set; }
        [DataMember]
        public string unique_drive_id { get; set; }

        [DataMember]
        public bool use_unique_drive_id { get; set; }

        [DataMember]
        public string license_id { get; set; }

        public void BlockObfuscator() { }
    }

    // Класс для расшифровки лицензии
    [DataContract]
    public class license_decrypt
    {
        [DataMember]
        public string contract_number { get; set; }

        [DataMember]
        public license_unpacked license_unpacked { get; set; }


        public void BlockObfuscator() { }

        public license_decrypt(string contract_number, license_unpacked license_unpacked)
        {
            this.contract_number = contract_number;
            this.license_unpacked = license_unpacked;
        }
    }

    [DataContract]
    public class blocking_workplace
    {
        [DataMember]
        public bool blocking_result { get; set; }

        [DataMember]
        public string transfer_code { get; set; }

        public void BlockObfuscator() { }
    }

    /// <summary>
    /// CollectionDataContract makes the list serialize as a bare JSON array of versionItem objects.
    /// </summary>
    [CollectionDataContract]
    public class versions : List<versionItem>
    {

    }

    [DataContract]
    public class versionItem
    {
        [DataMember]
        public string version { get; set; }
        [DataMember]
        public string date { get; set; }
        [DataMember]
        public string download_link { get; set; }
        [DataMember]
        public string md5_file { get; set; }

        /// <summary>
        /// Drops the last dot-separated segment: "3.2.15" gives "3.2", a version with no dot gives
        /// an empty string, and a null version throws.
        /// </summary>
        public string GetVersionNumberWithoutFix()
        {
            var items = version.Split('.');

            return String.Join(".", items.Take(items.Length - 1).ToArray());
        }
    }

    [DataContract]
    public class debtor
    {
        [DataMember]
        public string title { get; set; }

        [DataMember]
        public string inn { get; set; }

        [DataMember]
        public string ogrn { get; set; }

        [DataMember]
        public string okved { get; set; }

        [DataMember]
        public string period { get; set; }

        [DataMember]
        public string procedure_type { get; set; }

        [DataMember]
        public string manager_name { get; set; }
    }

    //по этой схеме собирается JSON с параметрами прокси для правильной его десериализации
    public class ProxySettings
    {
        public bool USE_PROXY { get; set; }
        public string PROXY_ADDRESS { get; set; }
        public string PROXY_PORT { get; set; }
        public string PROXY_LOGIN { get; set; }
        public string PROXY_PASSWORD { get; set; }
    }

    public static class JsonFunctions
    {
        private static ILog _log = LogManager.GetLogger(typeof(JsonFunctions));

        /// <summary>
        /// Trims the input, encodes it as UTF-8 and deserializes it as T; the instance created
        /// first only supplies the runtime type for the serializer. A null json throws at Trim,
        /// before any parsing, and every failure is rethrown to the caller after the check below.
        /// </summary>
        public static T ReadFromString<T>(string json) where T : class, new()
        {
            try
            {
                T instance = Activator.CreateInstance<T>();
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json.Trim()));
                var serializer = new DataContractJsonSerializer(instance.GetType());
                T result = serializer.ReadObject(stream) as T;
                stream.Close();

                return (T)Convert.ChangeType(result, typeof(T));
            }
            catch (Exception ex)
            {
                // The JSON and the exception are logged for every input except the empty string, a
                // null json included.
                if (json != String.Empty)
                {
                    _log.ErrorFormat("Ошибка при чтении JSON: {0}\nОписание ошибки: {1}", json, ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Serializes with the declared type T rather than the runtime type and returns the UTF-8
        /// text of the JSON.
        /// </summary>
        public static string WriteToString<T>(T license)
        {
            MemoryStream stream = new MemoryStream();
            var serializer = new DataContractJsonSerializer(typeof(T));
            serializer.WriteObject(stream, license);
            byte[] bytes = stream.ToArray();
            stream.Close();

            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
    }
}
