// Stand-in for the datamart web service (ui-backend.php, ui.php) that DatamartClient's fa.datamart.DMClient calls.
// Not the real datamart: a small local server on 127.0.0.1 that answers from its data folder and keeps what it is sent.
//   <data>/<debtor INN>/km.xml                     action=procedure.info&inn=..&section=km.xml (404 when absent)
//   <data>/<debtor INN>/managers.json              action=fa.debtor-managers&debtor-inn=.. (JSON array of АУ; [] when absent)
//   <data>/<debtor INN>/deals-<manager INN>.xml    written by action=fa.upload-deals (part deals.xml of the posted package)
// Sign-in (action=login&as=viewer) carries the online licence token, which this build never has and only the licence
// server could judge: the stand-in refuses every sign-in, so the program's own paths stop at "no access".
using System;
using System.IO;
using System.IO.Packaging;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml;

namespace DatamartServer
{
    public class Server : LoopbackServer.Server
    {
        /// <summary>Корневой элемент XML сделок (Оперативно_рабочая_информация_о_сделках в GALRIRIX.FA.Interop)</summary>
        public const string DealsRoot = "Оперативно_рабочая_информация_о_сделках";

        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();

        /// <param name="port">0 - свободный порт</param>
        public Server(string dataFolder, int port = 0) : base(dataFolder, port)
        {
        }

        /// <summary>Папка должника в хранилище; null, если ИНН не из цифр</summary>
        public string DebtorFolder(string inn)
        {
            return !string.IsNullOrEmpty(inn) && Regex.IsMatch(inn, @"^\d+$") ? Path.Combine(DataFolder, inn) : null;
        }

        protected override void Handle(HttpListenerRequest req, HttpListenerResponse res)
        {
            // the client appends "/ui-backend.php" to the base URL, so a base URL ending in "/" gives "//"
            string path = "/" + req.Url.AbsolutePath.TrimStart('/');
            if (path == "/ui.php")
            {
                Reply(res, 403, "text/html", "<html><body>Нет доступа: вход на витрину данных требует онлайн-лицензии.</body></html>");
                return;
            }
            var q = req.QueryString;
            if (path != "/ui-backend.php")
            {
                Reply(res, 404, "text/plain", "not found");
                return;
            }
            switch (q["action"])
            {
                case "login":
                    // PHP starts a session for every visitor; the sign-in itself is refused
                    res.Cookies.Add(new Cookie("PHPSESSID", Guid.NewGuid().ToString("N")));
                    Reply(res, 200, "application/json; charset=utf-8", _json.Serialize(new { ok = false, error = "Нет доступа: лицензия не подтверждена" }));
                    break;
                case "procedure.info":
                    string folder = DebtorFolder(q["inn"]);
                    string section = q["section"] ?? "";
                    string file = folder != null && section.Length > 0 && Path.GetFileName(section) == section ? Path.Combine(folder, section) : null;
                    if (file != null && File.Exists(file))
                        Reply(res, 200, "text/xml; charset=utf-8", File.ReadAllBytes(file));
                    else
                        Reply(res, 404, "text/plain", "no data");
                    break;
                case "fa.debtor-managers":
                    string managers = DebtorFolder(q["debtor-inn"]) is string f ? Path.Combine(f, "managers.json") : null;
                    Reply(res, 200, "application/json; charset=utf-8", managers != null && File.Exists(managers) ? File.ReadAllBytes(managers) : Encoding.UTF8.GetBytes("[]"));
                    break;
                case "fa.upload-deals":
                    string error = req.HttpMethod != "POST" ? "POST expected" : UploadDeals(req.InputStream, q["debtor-inn"], q["manager-inn"]);
                    Reply(res, 200, "application/json; charset=utf-8", _json.Serialize(error == null ? (object)new { ok = true } : new { ok = false, error }));
                    break;
                default:
                    Reply(res, 404, "text/plain", "unknown action");
                    break;
            }
        }

        /// <summary>Сохраняет deals.xml из OPC-пакета у должника; возвращает текст ошибки или null</summary>
        private string UploadDeals(Stream body, string debtorInn, string managerInn)
        {
            string folder = DebtorFolder(debtorInn);
            if (folder == null) return "bad debtor-inn";
            if (!string.IsNullOrEmpty(managerInn) && !Regex.IsMatch(managerInn, @"^\d+$")) return "bad manager-inn";

            string xml;
            try
            {
                var ms = new MemoryStream();
                body.CopyTo(ms);
                ms.Position = 0;
                using (var package = Package.Open(ms, FileMode.Open, FileAccess.Read))
                using (var reader = new StreamReader(package.GetPart(new Uri("/deals.xml", UriKind.Relative)).GetStream(), Encoding.UTF8))
                    xml = reader.ReadToEnd();
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                if (doc.DocumentElement.LocalName != DealsRoot) return "deals.xml: root " + DealsRoot + " expected";
            }
            catch (Exception e)
            {
                return "not a deals package: " + e.Message;
            }
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "deals-" + managerInn + ".xml"), xml, new UTF8Encoding(false));
            return null;
        }
    }

    public static class Program
    {
        /// <summary>DatamartServer.exe [папка данных] [порт]; порт 0 или без него - свободный</summary>
        public static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : "datamart-data";
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            LoopbackServer.Server.RunUntilCancelled(new Server(data, port), "Datamart");
        }
    }
}
