/*
 * Sends HTTP requests to the license server whose base address comes from the license
 * configuration. Download, Post and UploadFile each build a fresh TimeoutWebClient, apply the
 * stored proxy settings through CreateProxy, append the caller's url to ServerLicenseUrl and
 * return the reply as a string. A failed proxy setup is only logged, and the request still goes
 * out. VerifyAccess checks the server through Download with the stored settings, while VerifyProxy
 * tests proxy values passed in directly.
 */
using System;
using System.Net;
using System.Text;
using GALRIRIX.FA.License.ServerLicense.Models;
using log4net;

namespace App
{
    /// <summary> Класс для доступа к Web-серверу лицензий </summary>
    internal class LicenseServerClient
    {
        #region Конструктор
        /// <summary>
        /// Every request gets a timeout, no keep-alive and HTTP 1.0, so each call opens and closes
        /// its own connection. The casts assume an HTTP or HTTPS address; for any other scheme the
        /// request is not an HttpWebRequest and the cast throws.
        /// </summary>
        public class TimeoutWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                var wr = base.GetWebRequest(address);
                wr.Timeout = 30000; // 30 секунд
                ((HttpWebRequest)wr).KeepAlive = false;
                ((HttpWebRequest)wr).ProtocolVersion = HttpVersion.Version10;
                ((HttpWebRequest)wr).AllowWriteStreamBuffering = false;
                return wr;
            }
        }
        #endregion

        #region Закрытые поля
        static ILog _log = LogManager.GetLogger(typeof(LicenseServerClient));
        #endregion

        #region Статические методы
        /// <summary>
        /// Read anew on every call. The caller's url is appended with no separator, so any slash
        /// between the two must already be in one of them.
        /// </summary>
        public static string ServerLicenseUrl { get { return GALRIRIX.FA.License.LicenseConfiguration.ServerLicenseUrl; } }
        /// <summary> Выполнение Http-запроса GET </summary>
        public static string Download(string url)
        {
            // Stays empty when the request fails, so callers cannot tell a failed request from an
            // empty reply.
            string result = string.Empty;
            using (var webclient = new TimeoutWebClient())
            {
                webclient.Encoding = Encoding.UTF8;
                try
                {
                    // Установка прокси-сервера
                    var proxySettings = LicenseStatus.GetProxySettings();
                    // When the proxy is off or reading its settings throws, Proxy keeps the
                    // WebClient default.
                    if (proxySettings.USE_PROXY) webclient.Proxy = CreateProxy(proxySettings);
                }
                catch (Exception error)
                {
                    _log.ErrorFormat(Resources.ResourceMessages.Bn(), error.Message);
                }
                try
                {
                    result = webclient.DownloadString(ServerLicenseUrl + url);
                }
                catch (Exception error)
                {
                    _log.ErrorFormat(Resources.ResourceMessages.BO(), error.Message);
                }
            }
            return result;
        }

        /// <summary> Выполнение Http-запроса POST </summary>
        public static string Post(string url, string data)
        {
            string result = string.Empty;
            using (var webclient = new TimeoutWebClient())
            {
                webclient.Encoding = Encoding.UTF8;
                try
                {
                    // Установка прокси-сервера
                    var proxySettings = LicenseStatus.GetProxySettings();
                    if (proxySettings.USE_PROXY) webclient.Proxy = CreateProxy(proxySettings);
                }
                catch (Exception error)
                {
                    _log.ErrorFormat(Resources.ResourceMessages.Bn(), error.Message);
                }
                // Set before UploadString, which sends the body with POST because no method is
                // given.
                webclient.Headers[HttpRequestHeader.ContentType] = Resources.ResourceMessages.Bo();
                try
                {
                    result = webclient.UploadString(ServerLicenseUrl + url, data);
                }
                catch (Exception error)
                {
                    _log.ErrorFormat(Resources.ResourceMessages.BO(), error.Message);
                    // Unlike Download and UploadFile, a failed POST is rethrown after logging, so
                    // callers must handle the exception.
                    throw;
                }
            }
            return result;
        }

        public static string UploadFile(string url, string path)
        {
            string result = string.Empty;
            using (var webclient = new TimeoutWebClient())
            {
                webclient.Encoding = Encoding.UTF8;
                try
                {
                    // Установка прокси-сервера
                    var proxySettings = LicenseStatus.GetProxySettings();
                    if (proxySettings.USE_PROXY) webclient.Proxy = CreateProxy(proxySettings);
                }
                catch (Exception error)
                {
                    _log.ErrorFormat(Resources.ResourceMessages.Bn(), error.Message);
                }
                try
                {
                    // In this WebClient overload the second argument is the HTTP method. The file
                    // is sent as a multipart form, and the reply bytes are decoded as UTF-8
                    // whatever charset the server states.
                    var bytesResult = webclient.UploadFile(ServerLicenseUrl + url, Resources.ResourceMessages.BP(), path);
                    result = Encoding.UTF8.GetString(bytesResult);
                }
                catch (Exception error)
                {
                    _log.ErrorFormat(Resources.ResourceMessages.Bp(), error.Message);
                }
            }
            return result;
        }

        // Можно или нельзя обновлять лицензию
        public static bool VerifyProxy(bool useProxy, string proxyAddress, string proxyPort,
            string proxyLogin, string proxyPassword)
        {
            // Every failure, including an unreachable server or a non-numeric port in int.Parse,
            // ends in false.
            try
            {
                string result = string.Empty;
                using (var webclient = new TimeoutWebClient())
                {
                    webclient.Encoding = Encoding.UTF8;
                    WebProxy webProxy = null;
                    if (useProxy)
                        webProxy = new WebProxy(proxyAddress,
                            !string.IsNullOrEmpty(proxyPort) ? int.Parse(proxyPort) : 0)
                        {
                            Credentials = new NetworkCredential(proxyLogin, proxyPassword)
                        };
                    // Assigned even when useProxy is false; a null Proxy sends the request
                    // directly instead of through the system default proxy that Download keeps.
                    webclient.Proxy = webProxy;
                    result = webclient.DownloadString(ServerLicenseUrl + Resources.ResourceMessages.BQ() + ServerOperation.verifyingAccessLink.ToString());
                }
                // True only when the reply equals the Bq string exactly.
                return result == Resources.ResourceMessages.Bq() ? true : false;
            }
            catch
            {
                return false;
            }
        }

        public static bool VerifyAccess()
        {
            // Download returns an empty string on any failure, so an unreachable server gives
            // false without throwing.
            return Download(Resources.ResourceMessages.BQ() + ServerOperation.verifyingAccessLink.ToString()) == Resources.ResourceMessages.Bq() ? true : false;
        }

        /// <summary>
        /// Returns null when the proxy is off. An empty port becomes 0, and a non-numeric one makes
        /// int.Parse throw, which Download, Post and UploadFile catch and log with Bn. Credentials
        /// are attached even when login and password are empty.
        /// </summary>
        public static WebProxy CreateProxy(ProxySettings proxySettings)
        {
            WebProxy webProxy = null;
            if (proxySettings.USE_PROXY)
                webProxy = new WebProxy(proxySettings.PROXY_ADDRESS,
                    !string.IsNullOrEmpty(proxySettings.PROXY_PORT) ? int.Parse(proxySettings.PROXY_PORT) : 0)
                {
                    Credentials = new NetworkCredential(proxySettings.PROXY_LOGIN, proxySettings.PROXY_PASSWORD)
                };
            return webProxy;
        }
        #endregion
    }
}
