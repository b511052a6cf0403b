/*
 * Talks to a backend over HttpWebRequest. Auth posts an encrypted login token built by
 * Prepare_auth, and on success keeps the PHPSESSID cookie in _phpsessid. HttpGet and HttpPost
 * attach that cookie to every later request, so Auth must run before GetKM,
 * GetManagersInnForDebtor or UploadDeals for them to go out inside the session. All actions go to
 * _baseBackendUrl with an action query parameter, and SafeFixProxy applies the proxy settings per
 * request. Failures are raised as DatamartClientException carrying the HTTP status and response
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;


namespace fa.datamart
{
    public class DMClient : IClient
    {
        /// <summary>
        /// Host of the base URL, used as the cookie domain so the session cookie is sent to that
        /// host.
        /// </summary>
        public string _domain { get; private set; } = "local.test";

        /// <summary>
        /// Null until Auth succeeds; while it is null, requests go out without a session cookie.
        /// </summary>
        public string _phpsessid;

        public bool _testMode;

        public string _baseUrl { get; private set; } = "http://local.test/";

        public string BaseAuthUrl { get { return _baseUrl + "/ui.php"; } }

        public string _baseBackendUrl { get { return _baseUrl + "/ui-backend.php";} }

        public string ProxyHost { get; set; }

        public int ProxyPort { get; set; }

        public string ProxyLogin { get; set; }

        public string ProxyPassword { get; set; }

        /// <summary>
        /// With a base URL, new Uri throws UriFormatException for a relative or malformed string;
        /// without one, the default host and URL remain.
        /// </summary>
        public DMClient(string base_url = null)
        {
            if (!string.IsNullOrEmpty(base_url)) {
                Uri u = new Uri(base_url);
                this._domain = u.Host;
                this._baseUrl = base_url;
            }
        }
        
        /// <summary>
        /// The CookieContainer is created only when a session exists, and HttpWebRequest fills
        /// response cookies only through a container, so without a session the returned cookie
        /// collection is empty.
        /// </summary>
        string HttpGet(string url, out HttpStatusCode status, out CookieCollection cookies)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            this.SafeFixProxy(request);
            if (this._phpsessid != null) {
                CookieContainer c = request.CookieContainer = new CookieContainer();
                Cookie cookie = new Cookie("PHPSESSID", this._phpsessid, "/", this._domain);
                c.Add(cookie);
            }
            request.Method = "GET";

            return ReadResponse(request, out status, out cookies);
        }

        string HttpPost(string url, byte[] postBytes, out HttpStatusCode status, out CookieCollection cookies, string ContentType = "application/x-www-form-urlencoded")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            this.SafeFixProxy(request);

            // Always created, even before login, so the Set-Cookie of the login response lands in
            // the returned collection; without it Auth would see no cookies and throw.
            CookieContainer c = request.CookieContainer = new CookieContainer();
            if ( this._phpsessid != null ) {
                Cookie cookie = new Cookie("PHPSESSID", this._phpsessid, "/", this._domain);
                c.Add(cookie);
            }

            request.Method = "POST";
            request.ContentType = ContentType;

            // A null or empty body sends ContentLength 0 without opening the request stream.
            if (postBytes == null || postBytes.Length == 0) {
                request.ContentLength = 0;
            } else {
                request.ContentLength = postBytes.Length;
                using (var ps = request.GetRequestStream()) {
                    
                    ps.Write(postBytes, 0, postBytes.Length);
                    ps.Flush();
                    ps.Close();
                }
            }

            return ReadResponse(request, out status, out cookies);
        }

        static string ReadResponse(HttpWebRequest request, out HttpStatusCode status, out CookieCollection cookies)
        {
            // Response, stream and reader are all disposed here, releasing the connection once the
            // text is read.
            using (HttpWebResponse r = (HttpWebResponse)request.GetResponse()) {
                using (Stream s = r.GetResponseStream()) {
                    using (StreamReader sr = new StreamReader(s, Encoding.UTF8)) {
                        status = r.StatusCode;
                        string t = ReadResponseText(status, sr);
                        cookies = r.Cookies;
                        return t;
                    }

                }
            }
        }

        static string ReadResponseText(HttpStatusCode status, StreamReader readStream)
        {
            if (HttpStatusCode.OK == status) {
                return readStream.ReadToEnd();
            } else {
                StringBuilder result = new StringBuilder();
                for (int c = 0; c < 100; ++c) {
                    string l = readStream.ReadLine();
                    if (l == null) break;
                    result.AppendLine(l);
                }
                return result.ToString();
            }
        }

        /// <summary>
        /// Requires status 200, at least one cookie and a JSON body whose ok is true. Only then is
        /// the session id stored; otherwise DatamartClientException is thrown with the body.
        /// </summary>
        void Auth(string url, string data)
        {

            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] AFormData = encoding.GetBytes(data);

            HttpStatusCode status;
            CookieCollection cookies;
            string resp_body = HttpPost(url, AFormData, out status, out cookies,
                                                                "application/x-www-form-urlencoded");
            if (HttpStatusCode.OK != status)
                throw new DatamartClientException("Can not auth. Bad Http status code", status, resp_body);

            if (cookies.Count == 0)
                throw new DatamartClientException("Can not auth. Empty cookies.", status, resp_body);

            JavaScriptSerializer json = new JavaScriptSerializer();

            Auth_responce resp_obj = null;
            try {
                resp_obj = json.Deserialize<Auth_responce>(resp_body);
            } catch (Exception x) {
                throw new DatamartClientException("can not parse responce!", status, resp_body, x);
            }
            if (resp_obj.ok)
                this._phpsessid = cookies["PHPSESSID"].Value;
            else
                throw new DatamartClientException("auth error: " + resp_obj.error, status, resp_body);

        }

        /// <summary>
        /// Returns true whenever it returns at all, because every failure throws from the private
        /// overload. Login and Password are sent empty, so the token alone identifies the viewer.
        /// Encrypt has already URL-encoded fauth, and it is encoded once more here as a form value.
        /// </summary>
        public bool Auth(string license_token, string viewer_email, DateTime? time = null)
        {
            string fauth = Prepare_auth(license_token, viewer_email, time);
            string url = string.Format("{0}?action=login&as=viewer", _baseBackendUrl);
            string data = "Login=&Password=&fauth="+HttpUtility.UrlEncode(fauth);
            Auth(url, data);
            return true;
        }

        public string GetKM(string debtor_inn)
        {
            // Returns the body as text without parsing it; debtor_inn is inserted into the query
            // as given.
            string url = string.Format("{0}?action=procedure.info&inn={1}&section=km.xml",_baseBackendUrl,debtor_inn);            

            HttpStatusCode status;
            CookieCollection cookies;
            string resp_body = HttpGet(url, out status, out cookies);
            if (HttpStatusCode.OK != status)
                throw new DatamartClientException("Can not get mass objects. Http status code not equal condition",
                                                                                            status, resp_body);

            return resp_body;
        }

        /// <summary>
        /// Builds the same token that Auth sends, without any network call.
        /// </summary>
        public static string PrepareUrlArgument_fauth(string license_token, string email, DateTime? time = null)
        {
            string fauth = Prepare_auth(license_token, email, time);
            return fauth;
        }

        /// <summary>
        /// The result starts with the bare token and no parameter name. For example, section "s"
        /// and INN 123 give token&amp;debtor_inn=123&amp;section=s, and a null or empty section
        /// drops the last pair.
        /// </summary>
        public static string PrepareUrlArguments(string license_token, string email, 
                    string contract, string debtor_inn, string section = null, DateTime? time = null)
        {
            string fauth = PrepareUrlArgument_fauth(license_token, email, time);
            if ( !string.IsNullOrEmpty(section) )
                return string.Format( "{0}&debtor_inn={1}&section={2}", fauth, debtor_inn, section);
            return string.Format("{0}&debtor_inn={1}", fauth, debtor_inn);
        }

        /// <summary>
        /// ok defaults to false, so a body without an ok field counts as a failed login.
        /// </summary>
        public class Auth_responce
        {
            public bool ok = false;
            public string error = null;
        }

        /// <summary>
        /// When Encrypt serializes it, its public fields become the JSON keys license_token, time
        /// and email.
        /// </summary>
        public class Auth_info
        {
            public string license_token;
            public string time;
            public string email;

            /// <summary>
            /// Serializes this object to JSON and encrypts the UTF-8 bytes with TripleDES in ECB
            /// mode under the ASCII bytes of key. It then Base64-encodes and URL-encodes the
            /// result. The key must give 16 or 24 bytes, or setting Key throws. With PKCS7 padding,
            /// a 50-byte JSON becomes 56 bytes and then 76 Base64 characters.
            /// </summary>
            public string Encrypt(string key)
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();

                string text = ser.Serialize(this);

                TripleDESCryptoServiceProvider encryptor = new TripleDESCryptoServiceProvider();
                encryptor.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(key);
                encryptor.Mode = CipherMode.ECB;
                Byte[] bytes = UTF8Encoding.UTF8.GetBytes(text);
                string result = HttpUtility.UrlEncode(
                                        Convert.ToBase64String(
                                            encryptor.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length) ) );
                return result;
            }
        }
        /// <summary>
        /// A missing time means the current local time. ConvertTimeToUtc treats local and
        /// unspecified values as local, and the round-trip "O" format then writes an ISO 8601
        /// string ending in Z.
        /// </summary>
        static private string Prepare_auth( string license_token, string email, DateTime? time, string key = "PLACEHOLDER_KEY_24_CHARS")
        {
            if ( !time.HasValue ) time = DateTime.Now;
            
            Auth_info info = new Auth_info();
            info.license_token = license_token;
            info.time = TimeZoneInfo.ConvertTimeToUtc(time.Value).ToString("O");
            info.email = email;

            string fauth = info.Encrypt(key);

            return fauth;
        }
        
        /// <summary>
        /// Changes the request only when ProxyHost is set, leaving the default proxy otherwise;
        /// credentials are attached only when ProxyLogin is non-empty.
        /// </summary>
        void SafeFixProxy(HttpWebRequest request)
        {
            if (!string.IsNullOrEmpty(ProxyHost)) {
                var proxy_cfg = new System.Net.WebProxy(ProxyHost, ProxyPort);
                if (!string.IsNullOrEmpty(ProxyLogin)) {
                    proxy_cfg.Credentials = new NetworkCredential(ProxyLogin, ProxyPassword);
                }
                request.Proxy = proxy_cfg;
            }
        }

        /// <summary>
        /// Expects a JSON array whose objects map onto АУ by property name; unlike Auth and
        /// UploadDeals, no ok flag is checked.
        /// </summary>
        public АУ[] GetManagersInnForDebtor(string debtor_inn)
        {
            HttpStatusCode status;
            string resp_body;
            string url = string.Format("{0}?action=fa.debtor-managers&debtor-inn={1}", _baseBackendUrl, debtor_inn);
            CookieCollection cookies;
            resp_body = this.HttpGet(url, out status, out cookies);

            if (HttpStatusCode.OK != status)
                throw new DatamartClientException("Can not get managers!", status, resp_body);

            JavaScriptSerializer json = new JavaScriptSerializer();
            АУ[] objs = json.Deserialize<АУ[]>(resp_body);
            return objs;
        }

        /// <summary>
        /// Wraps the XML in an Open Packaging Conventions zip holding a single part, /deals.xml.
        /// The package is disposed before ToArray because closing it writes the zip directory. A
        /// null deals_xml writes nothing and leaves an empty part.
        /// </summary>
        private byte[] prepare_deals_content(string deals_xml)
        {
            byte[] result;
            using (var ms = new MemoryStream()) {
                using (Package pkg = Package.Open(ms, FileMode.Create)) {
                    Uri u = PackUriHelper.CreatePartUri(new Uri("deals.xml", UriKind.Relative));
                    var part = pkg.CreatePart(u, "text/xml", CompressionOption.Fast);
                    using (Stream ps = part.GetStream())
                    using (TextWriter w = new StreamWriter(ps))
                        w.Write(deals_xml);
                }
                result = ms.ToArray();
            }
            return result;
        }

        public void UploadDeals(string debtor_inn, string manager_inn, string deals_xml)
        {
            // A null deals_xml changes only the content type; the body is still the package built
            // below.
            string ContentType = deals_xml == null ? "application/null" : "application/zip";
            HttpStatusCode status;
            string resp_body;
            string url = string.Format("{0}?action=fa.upload-deals&debtor-inn={1}&manager-inn={2}", _baseBackendUrl, debtor_inn, manager_inn);
            byte[] Bytes = this.prepare_deals_content(deals_xml);
            CookieCollection cookies;
            resp_body = this.HttpPost(url, Bytes, out status, out cookies, ContentType);
            if (HttpStatusCode.OK != status)
                throw new DatamartClientException("Can not upload deals!", status, resp_body);

            JavaScriptSerializer json = new JavaScriptSerializer();
            // The body must be a JSON object whose ok is true. A missing or false ok throws
            // DatamartClientException, while a non-object body or a non-boolean ok fails on the
            // casts.
            Dictionary<string, object> resp_obj = (Dictionary<string, object>)json.DeserializeObject(resp_body);
            object ok;
            if (!resp_obj.TryGetValue("ok", out ok) || !(bool)ok)
                throw new DatamartClientException("Can not upload deals!", status, resp_body);


        }

        /// <summary>
        /// Carries the status and the text from ReadResponseText, so for a non-200 status
        /// response_body holds at most 100 lines.
        /// </summary>
        public class DatamartClientException : Exception
        {
            public HttpStatusCode status;
            public string response_body;
            public DatamartClientException(string text, HttpStatusCode s, string b) : base(text)
            {
                this.status = s;
                this.response_body = b;
            }

            public DatamartClientException(string text, HttpStatusCode s, string b, Exception e) : base(text, e)
            {
                this.status = s;
                this.response_body = b;
            }
        }
    }
}
