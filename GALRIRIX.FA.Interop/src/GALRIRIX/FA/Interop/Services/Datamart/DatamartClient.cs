/*
 * Adapts DMClient to the application's IDatamartClient contract. One DMClient is created per
 * instance, and proxy settings pass straight through to it. Every network call is wrapped, so
 * exceptions are logged and turned into plain failure values (false, an empty string or an empty
 * list) instead of propagating. Auth must succeed first, because it stores the session cookie
 * inside the shared DMClient that GetKM, GetManagersInnForDebtor and UploadDeals then send.
 */
using log4net;
using System;
using System.Collections.Generic;
using fa.datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Interfaces;

namespace GALRIRIX.FA.Interop.Services.Datamart
{
    public class DatamartClient : IDatamartClient
    {
        /// <summary>
        /// Used whenever the constructor receives null or an empty string.
        /// </summary>
        private const string DATAMART_URL = "https://datamart.example/";
        private static ILog _log = LogManager.GetLogger(typeof(DatamartClient));
        /// <summary>
        /// Holds the session state and proxy settings; every call of this wrapper goes through this
        /// one instance, so a login persists across calls.
        /// </summary>
        private DMClient _dmClient;

        public string BaseAuthUrl { get { return _dmClient.BaseAuthUrl; } }

        /// <summary>
        /// DMClient reads the proxy properties when it builds each request, so setting them after
        /// construction still applies to the next call.
        /// </summary>
        public string ProxyHost { get { return _dmClient.ProxyHost; } set { _dmClient.ProxyHost = value; } }

        public int ProxyPort { get { return _dmClient.ProxyPort; } set { _dmClient.ProxyPort = value; } }

        public string ProxyLogin { get { return _dmClient.ProxyLogin; } set { _dmClient.ProxyLogin = value; } }

        public string ProxyPassword { get { return _dmClient.ProxyPassword; } set { _dmClient.ProxyPassword = value; } }

        public DatamartClient(string base_url = null)
        {
            string urlToRequest = !String.IsNullOrEmpty(base_url) ? base_url : DATAMART_URL;
            _dmClient = new DMClient(urlToRequest);
        }

        public bool Auth(string license_token, string viewer_email, DateTime? time = null)
        {
            try
            {
                // DMClient.Auth either returns true or throws, so false here always means an
                // exception was caught; only its message is logged.
                return _dmClient.Auth(license_token, viewer_email, time);
            }
            catch(Exception x)
            {
                _log.ErrorFormat("Auth failed: {0}", x.Message);
                return false;
            }
        }

        public string GetKM(string debtor_inn)
        {
            try
            {
                return _dmClient.GetKM(debtor_inn);
            }
            catch (Exception x)
            {
                _log.ErrorFormat("Ошибка при получении конкурсной массы для ИНН {0}: {1}", debtor_inn, x.Message);
                // Any failure returns an empty string, which callers cannot tell apart from a
                // successful but empty response body.
                return String.Empty;
            }
        }

        public List<DatamartManager> GetManagersInnForDebtor(string debtor_inn)
        {
            try
            {
                var querriedValue = _dmClient.GetManagersInnForDebtor(debtor_inn);
                // The conversion runs inside the try, so if deserialization yields a null array
                // the foreach throws and the caller receives an empty list.
                return DatamartManagerModelAdapter(querriedValue);
            }
            catch (Exception x)
            {
                _log.ErrorFormat("Ошибка получения списка управляющих с Витрины данных для ИНН {0}: {1}", debtor_inn, x.Message);
                return new List<DatamartManager>();
            }
        }

        /// <summary>
        /// Copies each element into a DatamartManager, one to one and in order.
        /// </summary>
        private List<DatamartManager> DatamartManagerModelAdapter(АУ[] managers)
        {
            var convertedManagers = new List<DatamartManager>();
            foreach(var manager in managers)
            {
                convertedManagers.Add(new DatamartManager
                {
                    SecondName = manager.Фамилия,
                    FirstName = manager.Имя,
                    MiddleName = manager.Отчество,
                    INN = manager.ИНН,
                    EfrsbNumber = manager.Номер_ЕФРСБ
                });
            }
            return convertedManagers;
        }

        public string PrepareUrlArguments(string license_token, string email,
                                            string contract, string debtor_inn, string section = null, DateTime? time = null)
        {
            // Static call: it only builds a query string, needs no login and sends nothing.
            return DMClient.PrepareUrlArguments(license_token, email, contract, debtor_inn, section, time);
        }

        public string PrepareUrlArgument_fauth(string license_token, string email, DateTime? time = null)
        {
            return DMClient.PrepareUrlArgument_fauth(license_token, email, time);
        }

        public bool UploadDeals(string debtor_inn, string manager_inn, string deals_xml)
        {
            try
            {
                _dmClient.UploadDeals(debtor_inn, manager_inn, deals_xml);
                return true;
            }
            catch (Exception x)
            {
                // Only DatamartClientException carries the response body, so other exceptions,
                // such as a WebException from the request itself, log just their message.
                _log.ErrorFormat("Ошибка при загрузке сделок {0}:", x.Message);
                if (x is DMClient.DatamartClientException)
                    _log.Error((x as DMClient.DatamartClientException)?.response_body);

                return false;
            }
        }

    }
}
