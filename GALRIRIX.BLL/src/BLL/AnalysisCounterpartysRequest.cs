/*
 * Caches the last response text from the counterparty-analysis service along with the time it was
 * stored, so a caller can reuse it instead of sending a new request. Setting Response stores the
 * text and stamps the current time. Reading it returns the text only while fewer than 60 seconds
 * have passed since then; otherwise it returns an empty string, which tells the caller to query
 * again.
 */
using System;
using log4net;
using System.Web.Script.Serialization;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Класс используется для хранения результата последнего запроса к сервису Аналитика Контрагентов
    /// Данную информацию предполагается кешировать, так как сервис является платным и количество запросов не безгранично
    /// </summary>
    class AnalysisCounterpartysRequest
    {
        private static ILog _log = LogManager.GetLogger(typeof(AnalysisCounterpartysRequest));
        private string _response;

        public string Response
        {
            get 
            {
                // An empty or null stored value counts as no cache, so storing an empty string
                // never yields a hit.
                if (!String.IsNullOrEmpty(_response))
                {
                    // Example: if the response was stored at 10 s and read at 45 s, 35 < 60 and
                    // the cached text is returned. If it is read at 75 s, 65 is not below 60, so
                    // String.Empty is returned.
                    if ((DateTime.Now - _dateLastResposne).TotalSeconds < _numberOfSecondsToRepeatRequest)
                    {
                        _log.DebugFormat("AnalysisCounterpartysRequest: получаем данные из кеша, после последнего ответа прошло {0}", (DateTime.Now - _dateLastResposne).TotalSeconds);
                        return _response;
                    }
                }
                return String.Empty;
            }

            set
            {
                _log.Debug("AnalysisCounterpartysRequest: обновили данные");
                _response = value;
                // The timestamp is refreshed on every assignment, so each new response restarts
                // the 60-second window.
                _dateLastResposne = DateTime.Now;
            }
        }

        public string Inn { get; set; }

        private DateTime _dateLastResposne { get; set; }

        private double _numberOfSecondsToRepeatRequest
        {
            get { return 60.0; }
        }
    }
}
