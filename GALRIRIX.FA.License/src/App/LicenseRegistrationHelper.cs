/*
 * Wraps the license server requests for confirmation codes, workplace blocking and transfer,
 * contact lookup and debtor upload, and opens the modal registration dialogs. Each request method
 * builds a new SLFunctions from the base class's version and contract number and sends one
 * request. It parses the JSON reply into an envelope, decrypts the envelope's license and
 * signature with SLFunctions.DecryptLicenseAMA, and parses the decrypted JSON again into an answer
 * type. Failures come back in different ways: some methods return the text "False", some return
 * false, and in others exceptions from parsing or decryption reach the caller.
 */
using System.Collections.Generic;
using log4net;
using GALRIRIX.FA.License.LicenseOnline.Controllers;
using GALRIRIX.FA.License.LicenseOnline.UI;
using GALRIRIX.FA.License.LicenseOnline.UI.Registration;
using GALRIRIX.FA.License.ServerLicense;
using GALRIRIX.FA.License.ServerLicense.Models;

namespace App
{
    internal class LicenseRegistrationHelper:LicenseStatus
    {
        /// <summary>
        /// Every call builds a new instance and applies SetParams again, so separate requests share
        /// no SLFunctions object; a null _mi passes null to SetParams.
        /// </summary>
        private SLFunctions GetSlFunctions()
        {
            var SlFunctions = new SLFunctions(_version, _contractNumber);
            SlFunctions.SetParams(_mi?.ToString());
            return SlFunctions;
        }
        /// <summary>
        /// Sends a confirmation code by e-mail or SMS and returns the server's decrypted boolean
        /// answer as a string. Only the email and phone account types send anything; any other
        /// type leaves the reply empty before it is parsed.
        /// </summary>
        public string SendConfirmCode(string account_name, AccountType account_type)
        {
            SLFunctions SlFunctions=GetSlFunctions();
            string s = string.Empty;
            if (account_type == AccountType.email)
            {
                s = SlFunctions.SendConfirmCode(account_name);
            }
            else if (account_type == AccountType.phone)
            {
                s = SlFunctions.SendConfirmCodeSms(account_name);
            }
            var resultServerEnvelope = JsonFunctions.ReadFromString<license_envelope>(s);
            var decryptedString = SLFunctions.DecryptLicenseAMA(resultServerEnvelope.license,
                resultServerEnvelope.license_signature);
            boolean_answer unpacked_data = JsonFunctions.ReadFromString<boolean_answer>(decryptedString);
            return unpacked_data.answer;
        }
		
		//Запрос на блокировку по коду подтверждения
        public string SendBlockingCode2(string account_name, AccountType account_type)
        {
            
            // The account type goes to the server as its enum name, for example "email" or
            // "phone".
            string resultServerEnvelope = GetSlFunctions().SendBlockingCode(account_type.ToString(), account_name);
            // The same reply is read twice: first as license_response to find an error message,
            // then as license_envelope for the signed payload. A reply with error.message set
            // returns before the envelope is parsed.
            license_response response = JsonFunctions.ReadFromString<license_response>(resultServerEnvelope);
            if (!string.IsNullOrEmpty(response?.error?.message))
            {
                _log.ErrorFormat("message:{0}", response?.error?.message);
                // Errors come back as the text "False" from bool.ToString(), not as an exception;
                // the message itself only goes to the log.
                return false.ToString();
            }
            license_envelope resultServerEnvelope2 = JsonFunctions.ReadFromString<license_envelope>(resultServerEnvelope);
            // The second check looks at the envelope's own error field, which is logged as an
            // object through ErrorFormat.
            if (resultServerEnvelope2?.error != null)
            {
                _log.ErrorFormat("message:{0}", resultServerEnvelope2?.error);
                return false.ToString();
            }
            string decryptedString = SLFunctions.DecryptLicenseAMA(resultServerEnvelope2.license, resultServerEnvelope2.license_signature);
            boolean_answer decryptedObject = JsonFunctions.ReadFromString<boolean_answer>(decryptedString);
            return decryptedObject.answer;
        }

		//Запрос на подтверждение кода подтверждения
        public string VerifyBlockingCode2(string confirm_code, AccountType account_type, string account_name)
        {
            string resultServerEnvelope = GetSlFunctions().VerifyBlockingCode(confirm_code,account_type.ToString(),account_name);
            // Unlike SendBlockingCode2, only the envelope's error field is checked before
            // decrypting.
            license_envelope resultServerEnvelope2 = JsonFunctions.ReadFromString<license_envelope>(resultServerEnvelope);
            if (resultServerEnvelope2?.error != null)
            {
                _log.ErrorFormat("message:{0}", resultServerEnvelope2?.error);
                return false.ToString();
            }
            var decryptedString = SLFunctions.DecryptLicenseAMA(resultServerEnvelope2.license,
                resultServerEnvelope2.license_signature);
            // The decrypted JSON is parsed as blocking_workplace only to read blocking_result; the
            // caller receives the decrypted text itself, not the flag.
            blocking_workplace unpacked_data = JsonFunctions.ReadFromString<blocking_workplace>(decryptedString);
            if (unpacked_data.blocking_result)
            {
                // Local license files are deleted only after the reply has been decrypted and the
                // block confirmed, so a reply that fails decryption throws before anything is
                // removed.
                var licenseStorage = new LicenseStorage();
                licenseStorage.DeleteFiles();
            }
            return decryptedString;
        }

		//Запрос на перенос рабочего места
        public bool TryTransferWorkplace(string confirm_code)
        {
            string resultServerEnvelope = GetSlFunctions().TransferWorkplace(confirm_code);
            license_response response = JsonFunctions.ReadFromString<license_response>(resultServerEnvelope);
            // GetLicense is inside the try, so any exception while reading the transferred license
            // is logged and reported as false; a JSON parse failure on the line above is outside
            // it and reaches the caller.
            try
            {
                license_unpacked licenseUnpacked = GetLicense(response);
                // An empty blocked field counts as a successful transfer, and
                // RegistrationSuccessComplited subscribers are notified before true is returned.
                if (string.IsNullOrEmpty(licenseUnpacked?.blocked))
                {
                    LicenseOnlinePublicController.RaiseRegistrationSuccess();
                    return true;
                }
            }
            catch (System.Exception e)
            {
                _log.ErrorFormat("message:{0}", e.Message);
                return false;
            }

            // Reached when the license carries a non-empty blocked value.
            return false;
        }
		
		// отправленный телефон или mail при активации лицензии
        public string GetRegisteredContact()
        {
            string account_name = string.Empty;
            try
            {
                license_file resultServerEnvelope = GetLicenseFile();
                if (resultServerEnvelope?.license_unpacked != null)
                {
                    // The phone number wins over the e-mail. A phone of only spaces is empty after
                    // Trim, so the e-mail is used instead; a phone of " 123 " gives "123".
                    if (!string.IsNullOrEmpty(resultServerEnvelope.license_unpacked?.phone?.Trim()))
                    {
                        account_name = resultServerEnvelope.license_unpacked.phone.Trim();
                    }
                    else
                    {
                        // If the e-mail is null here, Trim throws a NullReferenceException, the
                        // catch below logs it, and the method returns an empty string.
                        account_name = resultServerEnvelope.license_unpacked.email.Trim();
                    }
                }
            }
            catch (System.Exception e)
            {
                _log.ErrorFormat("message:{0}", e.Message);
            }

            // Empty when no license was found or an exception was caught.
            return account_name.Trim();
        }

		//Запрос на подтверждение кода подтверждения
        public bool IsConfirmCodeValid(string confirm_Code, string account_name, AccountType account_type)
        {
            SLFunctions SlFunctions=GetSlFunctions();
            string resultServerEnvelope = string.Empty;
            if (account_type == AccountType.email)
            {
                resultServerEnvelope = SlFunctions.VerifyConfirmCode(confirm_Code, account_name);
            }
            else if (account_type == AccountType.phone)
            {
                resultServerEnvelope = SlFunctions.VerifyConfirmCodeSms(confirm_Code, account_name);
            }
            
            // Other account types send no request and leave the reply empty, so they return false
            // without contacting the server.
            if (!string.IsNullOrEmpty(resultServerEnvelope))
            {
                license_response response = JsonFunctions.ReadFromString<license_response>(resultServerEnvelope);
                // Not wrapped in try: exceptions from parsing or GetLicense go to the caller. The
                // code counts as valid when the license returned for it has an empty blocked
                // field.
                license_unpacked licenseUnpacked = GetLicense(response);
                if (string.IsNullOrEmpty(licenseUnpacked?.blocked))
                {
                    return true;
                }
            }

            return false;
        }

        public bool ShowRegistrationForm()
        {
            // ShowDialog blocks until the form closes, and only then is the outcome read from the
            // form.
            RegistrationForm view = new RegistrationForm(RegistrationForm.RegistrationFormView.Full);
            view.ShowDialog();
            return view.IsSuccessRegistration();
        }

		//Блокировка рабочего места при переносе
        public void ShowBlockingWorkplaceForm()
        {
            // The same form class, in its BlockingWorkplace view; no result is read after it
            // closes.
            RegistrationForm registrationForm = new RegistrationForm(RegistrationForm.RegistrationFormView.BlockingWorkplace);
            registrationForm.ShowDialog();
        }

        // Список анализируемых должников уходит на сервер лицензий вместе с id онлайн-лицензии
        public void SaveDebtorsOnServer(List<debtor> debtors, string licenseId)
        {
            // Nothing from the server's reply is returned to the caller.
            GetSlFunctions().SaveDebtors(new Debtors { license_id = licenseId, debtorsList = debtors });
        }

        /// <summary>
        /// One static logger serves all instances; the ErrorFormat calls above write only the
        /// server or exception message.
        /// </summary>
        private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(LicenseRegistrationHelper));
    }
}
