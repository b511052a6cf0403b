/*
 * Builds license_request objects through chained extension methods and turns the result into
 * encrypted JSON. A caller starts from OrNew, applies With methods that each set one field only
 * when the input carries text, and ends with ToEncryptedJson. ToEncryptedJson passes the output of
 * JsonFunctions.WriteToString to RijndaelCrypto.Encrypt. CryptoKeyProvider exposes a resource
 * string as Key.
 */
using System;
using GALRIRIX.FA.License.ServerLicense.Models;


namespace App
{
    internal class CryptoKeyProvider
    {
        public static string Key
        {
            get
            {
                return Resources.ResourceMessages.BS();
            }
        }
    }

    internal static class LicenseRequestExtensions
    {
        /// <summary>
        /// Lets a chain start from a possibly null request, so the With methods that follow receive
        /// an instance.
        /// </summary>
        public static license_request OrNew(this license_request request)
        {
            if (request == null) return new license_request();
            return request;
        }
        // Добавление телефона
        public static license_request WithPhone(this license_request request, string phone)
        {
            // Null, empty or whitespace-only input leaves the existing value untouched; otherwise
            // the trimmed value replaces it. The same rule holds for every With method below; for
            // example, " 123 " stores "123".
            if (!String.IsNullOrEmpty(phone?.Trim()))
            {
                request.phone = phone.Trim();
            }
            return request;
        }
        public static license_request WithEmail(this license_request request, string email)
        {
            if (!String.IsNullOrEmpty(email?.Trim()))
            {
                request.email = email.Trim();
            }
            return request;
        }
        public static license_request WithCode(this license_request request, string code)
        {
            if (!String.IsNullOrEmpty(code?.Trim()))
            {
                request.code = code.Trim();
            }
            return request;
        }
        public static license_request WithSender(this license_request request, string sender)
        {
            if (!String.IsNullOrEmpty(sender?.Trim()))
            {
                request.sender = sender.Trim();
            }
            return request;
        }
        public static license_request WithDatabaseId(this license_request request, string databaseID)
        {
            if (!String.IsNullOrEmpty(databaseID?.Trim()))
            {
                request.database_id = databaseID.Trim();
            }
            return request;
        }
        public static license_request WithDiagnosticInfo(this license_request request, string diagnosticInfo)
        {
            if (!String.IsNullOrEmpty(diagnosticInfo?.Trim()))
            {
                request.diagnostic_info = diagnosticInfo.Trim();
            }
            return request;
        }
        /// <summary> Добавление информации о задолженностях </summary>
        public static license_request WithDebtors(this license_request request, Debtors debtors)
        {
            // Debtors are attached only when license_id is non-empty and debtorsList has at least
            // one entry; with a null list the lifted comparison is false.
            if (!String.IsNullOrEmpty(debtors?.license_id) && debtors != null)
            {
                if (debtors.debtorsList?.Count > 0) request.debtors = debtors;
            }
            return request;
        }

        public static string ToEncryptedJson(this license_request request)
        {
            // Serialising comes before encrypting, so the result is Base64 text that Decrypt turns
            // back into the same JSON.
            return RijndaelCrypto.Encrypt(JsonFunctions.WriteToString(request));
        }
    }
}
