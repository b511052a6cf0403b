/*
 * HTTP client for the datamart backend. Auth posts an encrypted fauth token to the login action,
 * and on a JSON reply with ok true it stores the PHPSESSID cookie in _phpsessid. HttpGet and
 * HttpPost attach that cookie to every later request, so data calls rely on an earlier successful
 * Auth on the same instance. Every request passes through SafeFixProxy for an optional proxy and
 * through ReadResponse, which returns the status and body even for error replies so callers can
 * throw DatamartClientException with them. The static helpers build the fauth argument without any
 * network access.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace fa.datamart
{
    /// <summary>
    /// DMClient implements these operations by throwing DatamartClientException on failure instead
    /// of returning error values.
    /// </summary>
    public interface IClient
    {
        /// <summary>
        /// Генерирует ссылку для аутентификации в интерфейсе витрины
        /// </summary>
        string BaseAuthUrl { get; }
        /// <summary>
        /// Аутентификация на витрине данных
        /// </summary>
        /// <exception cref="DatamartClientException">При ошибках аутентификации</exception>
        /// <remarks>В сессии авторизации без изменений получение данных витрины возможно в течение 6 
        /// (шести) часов с момента успешной аутентификации</remarks>
        bool Auth(string license_token, string viewer_email, DateTime? time = null);
        /// <summary>
        /// Получить конкурсную массу должника
        /// </summary>
        /// <param name="debtor_inn">ИНН должника</param>
        /// <returns>XML с объектами конкурсной массы должника</returns>
        /// <exception cref="DatamartClientException">При ошибках HTTP-соединения или неправильном коде ответа</exception>
        string GetKM(string debtor_inn);
        /// <summary>
        /// Получить список всех АУ, управлявших в разное время должником
        /// </summary>
        /// <param name="debtor_inn">ИНН должника</param>
        /// <returns>список управляющих</returns>
        /// <exception cref="DatamartClientException">При ошибках HTTP-соединения или неправильном коде ответа</exception>
        АУ[] GetManagersInnForDebtor(string debtor_inn);
        /// <summary>
        /// Загрузка сделок должника
        /// </summary>
        /// <param name="debtor_inn">ИНН должника</param>
        /// <exception cref="DatamartClientException">При ошибках HTTP-соединения или неправильном коде ответа</exception>
        void UploadDeals(string debtor_inn, string manager_inn, string deals_xml);

        /// <summary>
        /// Отправка запроса МЭР
        /// </summary>
        /// <param name="ContractNumber">Номер контракта</param>
        /// <param name="license_token">токен для аутентификации</param>
        /// <param name="section">раздел (km.xml, buhbalans.xml, ...)</param>
        void Using(string ContractNumber, string license_token, string section);

    }

    public class DMClient : IClient
    {
        /// <summary>
        /// Null until Auth succeeds. Once set, it is sent as the PHPSESSID cookie on every request;
        /// it is public, so outside code can read or replace it.
        /// </summary>
        public string _phpsessid = null;
        /// <summary>
        /// Aдреc
        /// </summary>
        public string BaseAuthUrl
        {
            get
            {
                // Worked out on each read from _baseUrl, so it follows the address passed to the
                // constructor.
                return _baseUrl + "/ui.php";
            }
        }

        /// <summary>
        /// Every API action in this class is a query parameter on this single backend path.
        /// </summary>
        public string _baseBackendUrl
        {
            get
            {
                return _baseUrl + "/ui-backend.php";
            }
        }

        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyLogin { get; set; }
        public string ProxyPassword { get; set; }

        /// <summary>
        /// Used as the domain of the session cookie. It must match the host of the request URLs, or
        /// the cookie is not sent; the constructor takes it from the same address as _baseUrl.
        /// </summary>
        public string _domain { get; private set; } = "local.test";
        public string _baseUrl { get; private set; } = "http://local.test/";

        public bool _testMode = false;

        public DMClient(string base_url = null)
        {
            // A non-empty but malformed or relative base_url makes new Uri throw, so construction
            // fails instead of keeping the defaults.
            if (!String.IsNullOrEmpty(base_url))
            {
                Uri u = new Uri(base_url);
                _domain = u.Host;
                _baseUrl = base_url;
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
            // Values are appended without URL encoding. For example, license T, contract C1 and
            // section km.xml give
            // ui-backend.php?action=fa.using&license=T&contract=C1&section=km.xml.
            StringBuilder url = new StringBuilder();
            url.Append(_baseBackendUrl)
                .Append("?action=fa.using&license=")
                .Append(license_token);

            if (!String.IsNullOrEmpty(ContractNumber))
                url.Append("&contract=").Append(ContractNumber);
            if (!String.IsNullOrEmpty(section))
                url.Append("&section=").Append(section);

            string url_used = url.ToString();
            CookieCollection responce_cookies;
            HttpStatusCode status;
            // The status and body are discarded, so a non-200 reply passes silently; only
            // exceptions from connecting or reading reach the caller.
            HttpGet(url_used, out status, out responce_cookies);
        }

        private string HttpGet(string url, out HttpStatusCode status, out CookieCollection cookies)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);

            SafeFixProxy(request);

            // A cookie container is created only when a session exists, because GET callers never
            // need cookies from the reply.
            if (_phpsessid != null)
            {
                CookieContainer cookieContainer = request.CookieContainer = new CookieContainer();
                Cookie cookie = new Cookie("PHPSESSID", _phpsessid, "/", _domain);
                cookieContainer.Add(cookie);
            }
            request.Method = "GET";

            return ReadResponse(request, out status, out cookies);
        }

        private string HttpPost(string url, byte[] postBytes, out HttpStatusCode status, out CookieCollection cookies, string ContentType = "application/x-www-form-urlencoded")
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            SafeFixProxy(request);
            // The container is always created here because HttpWebResponse.Cookies is filled only
            // when the request has a CookieContainer, and the private Auth relies on it to read
            // the new PHPSESSID.
            CookieContainer cookieContainer = request.CookieContainer = new CookieContainer();
            if (_phpsessid != null)
            {
                Cookie cookie = new Cookie("PHPSESSID", _phpsessid, "/", _domain);
                cookieContainer.Add(cookie);
            }
            request.Method = "POST";
            request.ContentType = ContentType;

            // ContentLength must be set before GetRequestStream is opened. A null or empty body is
            // sent as a zero-length POST.
            if (postBytes == null || postBytes.Length == 0)
            {
                request.ContentLength = 0;
            }
            else
            {
                request.ContentLength = postBytes.Length;

                using (Stream writeStream = request.GetRequestStream())
                {
                    writeStream.Write(postBytes, 0, postBytes.Length);
                    writeStream.Flush();
                    writeStream.Close();
                }
            }

            return ReadResponse(request, out status, out cookies);
        }

        private static string ReadResponse(HttpWebRequest request, out HttpStatusCode status, out CookieCollection cookies)
        {
            // The status and cookies are taken before the using blocks dispose the response and
            // its stream.
            using (var response = GetResponseOrError(request))
            using (var body_stream = response.GetResponseStream())
            using (var readStream = new StreamReader(body_stream, Encoding.UTF8))
            {
                status = response.StatusCode;                
                string responseText = ReadResponseText(status, readStream);

                cookies = response.Cookies;
                return responseText;
            }
        }

        private static HttpWebResponse GetResponseOrError(HttpWebRequest request)
        {
            try
            {
                // GetResponse throws WebException for 4xx and 5xx codes. The filter turns those
                // into an ordinary response so the status and body can be inspected. Failures with
                // no HTTP response, such as a timeout, still propagate.
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                return (HttpWebResponse)ex.Response;
            }
        }

        private static string ReadResponseText(HttpStatusCode status, StreamReader readStream)
        {
            if (HttpStatusCode.OK == status)
                return readStream.ReadToEnd();
            else // read few lines of responce for debug
            {
                var sb = new StringBuilder();
                for (int counter = 0; counter < 100; counter++)
                {
                    string line = readStream.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    sb.AppendLine(line);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The checks run in order: status, then the presence of any cookie, then JSON parsing,
        /// then the ok flag. An error page is therefore rejected before parsing, and the session is
        /// stored only after every check passes.
        /// </summary>
        private void Auth(string url, string data)
        {
            // ASCII is enough because the form body is made of literal text and a URL-encoded
            // value.
            var encoding = new ASCIIEncoding();
            var postBytes = encoding.GetBytes(data);
            HttpStatusCode status;
            CookieCollection cookies;
            string text = HttpPost(url, postBytes, out status, out cookies);

            if (HttpStatusCode.OK != status)
            {
                throw new DatamartClientException(string.Format("Can not auth. Bad Http status code"), status, text);
            }

            if (cookies.Count == 0)
            {
                throw new DatamartClientException("Can not auth. Empty cookies.", status, text);
            }

            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
            Auth_responce result = null;
            try
            {
                result = jsSerializer.Deserialize<Auth_responce>(text);
            }
            catch (Exception ex)
            {
                throw new DatamartClientException("can not parse responce!", status, text, ex);
            }

            if (result.ok)
            {
                _phpsessid = cookies["PHPSESSID"].Value;
            }
            else
            {
                throw new DatamartClientException("auth error: " + result.error, status, text);
            }
        }

        /// <summary>
        /// Shape of the login reply. ok starts as false, so a reply without that field counts as a
        /// failure.
        /// </summary>
        public class Auth_responce
        {
            public bool ok = false;
            public string error;
        }

        /// <summary>
        /// Never returns false, because every failure of the private overload is thrown as
        /// DatamartClientException.
        /// </summary>
        public bool Auth(string license_token, string viewer_email, DateTime? time = null)
        {
            string argument_fauth = Prepare_auth(license_token, viewer_email, time);
            string url = string.Format("{0}?action=login&as=viewer", _baseBackendUrl);

            // Login and Password are sent empty. The fauth value from Prepare_auth is already
            // URL-encoded once and is encoded again here, so after the server decodes the form,
            // the field still holds the once-encoded Base64 text.
            string DataAuthenticationDatamart = "Login=" + "&Password=&fauth=" + HttpUtility.UrlEncode(argument_fauth);
            Auth(url, DataAuthenticationDatamart);

            return true;
        }

        public string GetKM(string debtor_inn)
        {
            // debtor_inn goes into the query without encoding. The session cookie from Auth is
            // what authorizes this GET.
            string url = string.Format("{0}?action=procedure.info&inn={1}&section=km.xml", _baseBackendUrl, debtor_inn);

            HttpStatusCode status;
            CookieCollection cookies;
            string text = HttpGet(url, out status, out cookies);

            if (HttpStatusCode.OK != status)
            {
                throw new DatamartClientException("Can not get mass objects. Http status code not equal condition", status, text);
            }

            return text;
        }

        /// <summary>
        /// Подготавливает строку аргумента fauth для аутентификации в виртуальной машине
        /// </summary>
        public static string PrepareUrlArgument_fauth(string license_token, string email, DateTime? time = null)
        {
            // Returns the same once-encoded token the login form uses, ready to be placed directly
            // into a query string.
            return Prepare_auth(license_token, email, time);
        }
        /// <summary>
        /// Подготавливает строку аргументов для аутентификации в виртуальной машине
        /// </summary>
        public static string PrepareUrlArguments(string license_token, string email, string contract, string debtor_inn, string section = null, DateTime? time = null)
        {
            string argument_fauth = PrepareUrlArgument_fauth(license_token, email, time);

            // With section null the result is fauth&debtor_inn=INN; with section km.xml,
            // &section=km.xml is added. No value is encoded here.
            string arguments = string.IsNullOrEmpty(section) 
                ? string.Format("{0}&debtor_inn={1}", argument_fauth, debtor_inn)
                : string.Format("{0}&debtor_inn={1}&section={2}", argument_fauth, debtor_inn, section);
            return arguments;
        }

        /// <summary>
        /// JavaScriptSerializer turns these public fields into the JSON keys license_token, time
        /// and email, which form the plaintext before encryption.
        /// </summary>
        public class Auth_info
        {
            public string license_token;
            public string time;
            public string email;

            /// <summary>
            /// The steps are JSON, then UTF-8 bytes, then TripleDES in ECB mode with the provider's
            /// default padding, then Base64, then URL encoding, which turns the Base64 characters
            /// plus, slash and equals into escapes. The key's ASCII bytes must be a valid TripleDES
            /// key length, or the Key setter throws.
            /// </summary>
            public string Encrypt(string key)
            {
                JavaScriptSerializer jsSerializer = new JavaScriptSerializer();
                string text = jsSerializer.Serialize(this);
                var tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = ASCIIEncoding.ASCII.GetBytes(key);
                tdes.Mode = CipherMode.ECB;
                byte[] bytes = UTF8Encoding.UTF8.GetBytes(text);
                byte[] bytesEncrypted = tdes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length);
                string encoded_POST_argument = HttpUtility.UrlEncode(Convert.ToBase64String(bytesEncrypted));
                return encoded_POST_argument;
            }
        }

        /// <summary>
        /// Подготовка аргумента для поддержки авторизации в интерфейсе витрины
        /// </summary>
        /// <returns>зашифрованную строку для аргумента "fauth"</returns>
        private static string Prepare_auth(string license_token, string email, DateTime? time, string key = "PLACEHOLDER_3DES_KEY_24C")
        {
            // With no time given, the current local time is used. ConvertTimeToUtc treats Local
            // and Unspecified values as local time and leaves Utc values unchanged, and "O" gives
            // the ISO 8601 round-trip form ending in Z.
            if (!time.HasValue)
                time = DateTime.Now;

            Auth_info info = new Auth_info
            {
                license_token = license_token,
                time = TimeZoneInfo.ConvertTimeToUtc(time.Value).ToString("O"),
                email = email
            };

            return info.Encrypt(key);
        }

        /// <summary>
        /// A proxy is set only when ProxyHost is not empty, and credentials are added only when
        /// ProxyLogin is not empty. Otherwise the request keeps its default proxy.
        /// </summary>
        private void SafeFixProxy(HttpWebRequest request)
        {
            if (!String.IsNullOrEmpty(this.ProxyHost))
            {
                var proxy = new WebProxy(this.ProxyHost, this.ProxyPort);
                if (!String.IsNullOrEmpty(ProxyLogin))
                    proxy.Credentials = new NetworkCredential(this.ProxyLogin, this.ProxyPassword);
                request.Proxy = proxy;
            }
        }

        /// <summary>
        /// Получить список всех АУ, управлявших в разное время должником
        /// </summary>
        /// <param name="debtor_inn">ИНН должника</param>
        /// <returns>список управляющих</returns>
        public АУ[] GetManagersInnForDebtor(string debtor_inn)
        {
            HttpStatusCode status;
            string text;
            // On a 200 reply the body must be a JSON array whose object keys map by name onto the
            // Cyrillic fields of АУ.
            string url = string.Format("{0}?action=fa.debtor-managers&debtor-inn={1}", _baseBackendUrl, debtor_inn);
            CookieCollection CookieCollection;
            text = HttpGet(url, out status, out CookieCollection);
            if (HttpStatusCode.OK != status)
            {
                throw new DatamartClientException("Can not get managers!", status, text);
            }

            var deserializer = new JavaScriptSerializer();
            var arrOfManagers = deserializer.Deserialize<АУ[]>(text);
            return arrOfManagers;
        }

        /// <summary>
        /// Wraps the XML in a zip package with a single part, /deals.xml, of type text/xml. The
        /// package must be disposed before ms.ToArray so its zip directory is written out. A null
        /// deals_xml writes nothing, which leaves the part empty.
        /// </summary>
        byte[] prepare_deals_content(string deals_xml)
        {
            using (var ms = new MemoryStream())
            {
                using (var package = Package.Open(ms, FileMode.Create))
                {
                    Uri partUri = PackUriHelper.CreatePartUri(new Uri("deals.xml", UriKind.Relative));
                    PackagePart part = package.CreatePart(partUri, "text/xml", CompressionOption.Fast);

                    using (Stream partStream = part.GetStream())
                    {
                        using (TextWriter tw = new StreamWriter(partStream))
                        {
                            tw.Write(deals_xml);
                        }
                    }
                }

                return ms.ToArray();
            }
        }


        public void UploadDeals(string debtor_inn, string manager_inn, string deals_xml)
        {
            // The content type only marks a null input; the body is always a package built by
            // prepare_deals_content.
            string content_type = null == deals_xml ? "application/null" : "application/zip";
            HttpStatusCode status;
            string text;
            string url = string.Format("{0}?action=fa.upload-deals&debtor-inn={1}&manager-inn={2}", _baseBackendUrl, debtor_inn, manager_inn);
            byte[] postBytes = prepare_deals_content(deals_xml);
            CookieCollection CookieCollection;
            text = HttpPost(url, postBytes, out status, out CookieCollection, content_type);

            if (HttpStatusCode.OK != status)
            {
                throw new DatamartClientException("Can not upload deals!", status, text);
            }

            System.Web.Script.Serialization.JavaScriptSerializer deserializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The reply must be a JSON object, or this cast throws. The upload counts as
            // successful only when that object holds an ok entry that is boolean true.
            var result =(System.Collections.Generic.Dictionary<string, object>) deserializer.DeserializeObject(text);
            object ok;

            if (!result.TryGetValue("ok", out ok) || !(bool) ok)
            {
                throw new DatamartClientException("Can not upload deals!", status, text);
            }
        }

        /// <summary>
        /// Carries the HTTP status and the reply body (cut to 100 lines when the status is not
        /// 200), so callers such as Client can log what the server answered.
        /// </summary>
        public class DatamartClientException : Exception
        {
            public HttpStatusCode status;
            public string response_body;
            public DatamartClientException(string text, HttpStatusCode s, string b) : base(text)
            {
                status = s;
                response_body = b;
            }

            public DatamartClientException(string text, HttpStatusCode s, string b, Exception e) : base(text, e)
            {
                status = s;
                response_body = b;
            }
        }
    }
    /// <summary>
    /// One manager record from the debtor-managers reply. JavaScriptSerializer fills these fields
    /// by matching JSON keys to the field names, so renaming a field stops that key from being
    /// read.
    /// </summary>
    public class АУ
    {
        public string Фамилия;
        public string Имя;
        public string Отчество;
        public string ИНН;
        public string Номер_ЕФРСБ;
    }
}
