/*
 * Wraps the lower-level DMClient so that the rest of the program gets failures as return values
 * instead of exceptions. The constructor creates one DMClient, and every method on this instance
 * uses it. That inner client stores the session cookie set by a successful Auth, so GetKM,
 * GetManagersInnForDebtor, UploadDeals and Using calls made afterwards carry that session. Proxy
 * properties pass straight through to the same instance. Each failure is logged through log4net
 * and becomes false, an empty string, an empty list or nothing.
 */
using System;
using System.Collections.Generic;
using DatamartClient.Interfaces;
using DatamartClient.Models;
using log4net;

namespace DatamartClient
{
    public class Client : IDatamartClient
    {
        /// <summary>
        /// Static, so all Client instances write to the same logger.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(Client));

        /// <summary>
        /// Default service address, used when the constructor receives null or an empty string.
        /// </summary>
        private const string DATAMART_URL = "https://datamart.example/";
        /// <summary>
        /// Holds the session id and the proxy settings, so state set by one call stays in effect
        /// for later calls on this Client.
        /// </summary>
        private readonly fa.datamart.DMClient _dmClient;

        public string BaseAuthUrl => _dmClient.BaseAuthUrl;
        /// <summary>
        /// The inner client reads these proxy values each time it builds a request, so a change
        /// applies from the next call onward.
        /// </summary>
        public string ProxyHost { get => _dmClient.ProxyHost; set => _dmClient.ProxyHost = value; }
        public int ProxyPort { get => _dmClient.ProxyPort; set => _dmClient.ProxyPort = value; }
        public string ProxyLogin { get => _dmClient.ProxyLogin; set => _dmClient.ProxyLogin = value; }
        public string ProxyPassword { get => _dmClient.ProxyPassword; set => _dmClient.ProxyPassword = value; }

        public Client(string base_url = null)
        {
            // An empty string is handled like null and falls back to DATAMART_URL.
            var url = !string.IsNullOrEmpty(base_url) ? base_url : DATAMART_URL;
            _dmClient = new fa.datamart.DMClient(url);
        }
        /// <summary>
        /// Authenticates the the datamart with the specified parameters.
        /// </summary>
        /// <param name="license_token">The licence token.</param>
        /// <param name="viewer_email">The viewer email.</param>
        /// <param name="time">The time.</param>
        public bool Auth(string license_token, string viewer_email, DateTime? time = null)
        {
            // The inner Auth either returns true or throws on a bad status, a reply without
            // cookies, an unparsable body or an error reply; each of these cases ends here as
            // false.
            try
            {
                return _dmClient.Auth(license_token, viewer_email, time);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Auth failed: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets the mass objects of the elected debtor.
        /// </summary>
        /// <param name="debtor_inn">The INN of the debtor.</param>
        public string GetKM(string debtor_inn)
        {
            try
            {
                // On a 200 reply the body is returned exactly as received; any failure returns
                // string.Empty.
                return _dmClient.GetKM(debtor_inn);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка при получении конкурсной массы для ИНН {0}: {1}", debtor_inn, ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Получить список всех АУ, управлявших в разное время должником
        /// </summary>
        /// <param name="debtor_inn">ИНН должника</param>
        /// <returns>список управляющих</returns>
        public List<DatamartManager> GetManagersInnForDebtor(string debtor_inn)
        {
            try
            {
                // The inner call deserializes a JSON array. Exceptions from the request, from
                // parsing or from the mapping below all end in the catch and produce an empty
                // list.
                var managers = _dmClient.GetManagersInnForDebtor(debtor_inn);
                return DatamartManagerModelAdapter(managers);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка получения списка управляющих с Витрины данных для ИНН {0}: {1}", debtor_inn, ex.Message);
                return new List<DatamartManager>();
            }
        }
        /// <summary>
        /// Преобразует список управляющих с витрины в список Models.DatamartManager
        /// </summary>
        /// <param name="managers">Список арбитражных управляющих</param>
        private List<DatamartManager> DatamartManagerModelAdapter(fa.datamart.АУ[] managers)
        {
            // Keeps the server's order and copies the five fields one to one. A null array would
            // throw on the foreach, and the caller's catch turns that into an empty list.
            var result = new List<DatamartManager>();
            foreach (var m in managers)
            {
                result.Add(new DatamartManager()
                {
                    SecondName = m.Фамилия,
                    FirstName = m.Имя,
                    MiddleName = m.Отчество,
                    INN = m.ИНН,
                    EfrsbNumber = m.Номер_ЕФРСБ
                });
            }
            return result;
  
        }

        /// <summary>
        /// Static helper with no network call and no session use; it only builds the encrypted
        /// query string.
        /// </summary>
        public string PrepareUrlArguments(string license_token, string email, string contract, string debtor_inn, string section = null, DateTime? time = null)
        {
            return fa.datamart.DMClient.PrepareUrlArguments(license_token, email, contract, debtor_inn, section, time);
        }

        /// <summary>
        /// Подготавливает строку аргумента fauth для аутентификации в виртуальной машине
        /// </summary>
        public string PrepareUrlArgument_fauth(string license_token, string email, DateTime? time = null)
        {
            return fa.datamart.DMClient.PrepareUrlArgument_fauth(license_token, email, time);
        }
        /// <summary>
        /// Загрузка сделок должника
        /// </summary>
        /// <returns>true, если все хорошо; в остальных случаях false</returns>
        public bool UploadDeals(string debtor_inn, string manager_inn, string deals_xml)
        {
            try
            {
                // The inner UploadDeals returns nothing and throws on any failure, so reaching the
                // next line means the upload succeeded.
                _dmClient.UploadDeals(debtor_inn, manager_inn, deals_xml);
                return true;
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка при загрузке сделок {0}:", ex.Message);

                // DatamartClientException carries the server reply (cut to 100 lines when the
                // status is not 200), which is logged on its own line after the message.
                if(ex is fa.datamart.DMClient.DatamartClientException)
                    _log.Error((ex as fa.datamart.DMClient.DatamartClientException)?.response_body);
                return false;
            }
        }

        /// <summary>
        /// Отправка запроса МЭР
        /// </summary>
        /// <param name="ContractNumber">Номер контракта</param>
        /// <param name="license_token">токен для аутентификации</param>
        /// <param name="section">раздел (km.xml, buhbalans.xml, ...)</param>
        public void Using(string ContractNumber, string license_token, string section)
        {
            try
            {
                // A failure is only logged, so the caller gets no signal that the request did not
                // go through.
                _dmClient.Using(ContractNumber, license_token, section);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка при отправке запроса Using {0}:", ex.Message);
            }
        }
    }
}
