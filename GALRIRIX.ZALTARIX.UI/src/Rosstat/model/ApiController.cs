/*
 * Builds a GET request for one INN against a statistics API that is asked for JSON, then reads the
 * whole response body as a string. The constructor only prepares the request, and nothing is sent
 * until GetResponse runs. Both steps log a failure and rethrow it to the caller.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using log4net;

namespace GALRIRIX.ZALTARIX.UI.Rosstat.model
{
    public class ApiController
    {
        string _url;
        HttpWebRequest _request;
        ILog _log = LogManager.GetLogger(typeof(ApiController));
        public ApiController(string query)
        {
            try
            {
                string base_url = "https://statdata.example/api.php?action=rosstat&inn=";
                string auth = "&auth_token=YOUR_AUTH_TOKEN";
                // The query goes between the base address and the auth parameter without any
                // escaping, so the INN must already be URL-safe.
                _url = string.Format("{0}{1}{2}", base_url, query, auth);
                _log.InfoFormat("Запрашиваю данные из таблицы Росстата по ИНН {0}",query);
                _request = (HttpWebRequest)WebRequest.Create(_url);
                _request.Method = "GET";
                _request.Accept = "application/json";
            }
            catch (Exception e)
            {
                _log.ErrorFormat("Ошибка запроса данных из таблицы Росстата{0}",e.Message);
                throw;
            }
            
        }
        public string GetResponse()
        {
            try
            {
                _log.Info("Пытаюсь прочесть ответ");
                // The request is sent here. A non-success HTTP status surfaces as a WebException
                // and ends up in the catch below.
                HttpWebResponse response = (HttpWebResponse)_request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                StringBuilder output = new StringBuilder();
                output.Append(reader.ReadToEnd());
                response.Close();
                _log.Info("Ответ прочтен");
                return output.ToString();
            }
            catch (Exception e)
            {
                _log.ErrorFormat("Ошибка чтения ответа из таблицы Росстата {0}",e.Message);
                throw;
            }
            
        }
    }
}
