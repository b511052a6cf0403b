/*
 * Wraps HTTP GET calls to a remote service that supplies Rosstat data as JSON. The constructor
 * prepares one request for an INN, and GetResponse sends it and returns the body as a string.
 * GetAveragesRequest builds its own separate request for averages by OKVED and INN. The
 * constructor and GetResponse log any error and rethrow it.
 */
using log4net;
using GALRIRIX.FA.Interop.Services;
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;

namespace Interop.Services
{
    public class ApiController
    {
        private string _url;
        private HttpWebRequest _request;
        ILog _log = LogManager.GetLogger(typeof(ApiController));
        
        /// <summary>
        /// The request is only created here; nothing is sent until GetResponse is called.
        /// </summary>
        public ApiController(string query)
        {
            try
            {
                _url = string.Format("https://api.example/ama.php?action=rosstat&inn={0}&auth_token=<auth-token>", query);
                _log.InfoFormat("Запрашиваю данные из таблицы Росстата по ИНН {0}",query);
                _request = (HttpWebRequest)WebRequest.Create(_url);
                _request.Method = "GET";
                _request.Accept = "application/json";
            }
            catch (Exception e)
            {

                _log.ErrorFormat("Ошибка запроса данных из таблицы Росстата{0}", e.Message);
                throw;
            }
        }


        /// <summary>
        /// Independent of the request built in the constructor; exceptions are not caught and reach
        /// the caller.
        /// </summary>
        public string GetAveragesRequest(string inn, string okved)
        {
            string result = string.Empty;
            string apitoken = "<auth-token>";
            WebRequest request = WebRequest.Create(string.Format("https://api.example/ama.php?action=rosstat-averages&okved={0}&inn={1}&auth_token={2}", okved,inn,apitoken));
            WebResponse response = request.GetResponse();
            Stream dataStream = response.GetResponseStream();
            using (StreamReader sr = new StreamReader(dataStream, System.Text.Encoding.UTF8))
            {
                result = sr.ReadToEnd();
            }
            return result;
        }


        public string GetResponse()
        {
            try
            {
                _log.Info("Пытаюсь прочесть ответ");
                HttpWebResponse response = (HttpWebResponse)_request.GetResponse();
                // A StreamReader given no encoding reads the body as UTF-8.
                StreamReader reader = new StreamReader(response.GetResponseStream());
                StringBuilder sb = new StringBuilder();
                sb.Append(reader.ReadToEnd());
                response.Close();
                _log.Info("Ответ прочтен");
                return sb.ToString();
            }
            catch (Exception e)
            {

                _log.ErrorFormat("Ошибка чтения ответа из таблицы Росстата {0}", e.Message);
                throw;
            }
        }
    }
}
