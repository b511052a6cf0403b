/*
 * Applies the application's proxy settings to an outgoing HttpWebRequest. PrepareProxy reads the
 * settings from the Home singleton and, when proxy use is on, assigns a WebProxy built from the
 * address, the port and optional credentials. The same request object is returned on every path,
 * so the call can be chained.
 */
using System.Net;
using log4net;
using GALRIRIX.FA.License.ServerLicense.Models;

namespace GALRIRIX.BLL
{
    public static class HttpWebRequestExtension
    {
        private static ILog _log = LogManager.GetLogger(typeof(HttpWebRequestExtension));

        public static HttpWebRequest PrepareProxy(this HttpWebRequest request)
        {
            try
            {
                ProxySettings settings = Home.Instance.GetProxySettings();
                if (settings != null && settings.USE_PROXY)
                {
                    request.Proxy = BuildWebProxyFromSettings(settings);
                }
                return request;
            }
            catch (System.Exception ex)
            {                
                // Any failure, such as a port that is not a number, is logged, and the request is
                // returned with its proxy unchanged.
                _log.ErrorFormat("Ошибка настройки прокси для доступа к внешним сервисам: {0}", ex.Message);
                return request;
            }
        }

        private static WebProxy BuildWebProxyFromSettings(ProxySettings settings)
        {
            // An empty port string is passed as 0, and credentials are attached only when a login
            // is set.
            WebProxy result = new WebProxy(settings.PROXY_ADDRESS, !string.IsNullOrEmpty(settings.PROXY_PORT) ? int.Parse(settings.PROXY_PORT) : 0);
            if (!string.IsNullOrEmpty(settings.PROXY_LOGIN))
            {
                result.Credentials = new NetworkCredential(settings.PROXY_LOGIN, settings.PROXY_PASSWORD);
            }
            return result;
        }
    }
}
