/*
 * Builds a GET request to a balances service with the given INN as a query parameter, and reads
 * the reply body back as one string. The constructor only prepares the request, and GetResponse
 * sends it, so the two run in that order on one instance. Both steps log the exception message and
 * rethrow.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using log4net;

namespace GALRIRIX.BLL
{
    public class ApiController
    {
        private string _url;
        private HttpWebRequest _request;
        private ILog _log = LogManager.GetLogger(typeof(ApiController));

        public ApiController(string query)
        {
            try
            {
                // The query is put into the URL as given, with no escaping.
                _url = String.Format("https://balances.example/ama.php?action=rosstat&inn={0}&auth_token=YOUR_AUTH_TOKEN",query);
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
                // The request goes out only here, not in the constructor; network or HTTP status
                // errors surface from this call.
                HttpWebResponse response = (HttpWebResponse)_request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream());
                StringBuilder sb = new StringBuilder();
                sb.Append(sr.ReadToEnd());
                // Closing the response also closes the stream the reader was reading.
                response.Close();
                _log.Info("Ответ прочтен");
                return sb.ToString();
            }
            catch (Exception e)
            {
                _log.ErrorFormat("Ошибка чтения ответа из таблицы Росстата {0}",e.Message);
                throw;
            }
        }
    }
}
