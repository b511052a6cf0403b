// Stand-in for the web data service that GALRIRIX.BLL.FReuqests calls (base URL = Settings.MimelioUrl).
// Not the real service: a small local server on 127.0.0.1 that answers GET requests from a data folder, per INN,
// and with an empty answer when it holds nothing for that INN (the callers read "[]" as "no data").
//   <data>/<INN>/balances.json            /balancesFns/index.php?action=fa_balance&inn=..   [{name, balances, date, okpo, okfs, okved, inn, edizm, type}]
//   <data>/<INN>/counterpartySigns.json   /api2/counterpartySigns?inn=..                   {mass{..}, governmentСontracts{..}, legalList[..]}
//   <data>/<INN>/managers.json            /efrsb/Manager.php?action=GetManagerNameByDebtor&debtor_inn=..   [{FullName}]
//   <data>/<INN>/company.json             /rest/companyext/?query=<INN>, /rest/company?query=<INN>   {status, date, data{items[..]}}
//   <data>/<INN>/nalog.json               /ama.php?action=nalog&inn=..
//   <data>/<INN>/rosstat-averages.json    /ama.php?action=rosstat-averages&inn=..&okved=..
//   <data>/okveds.json                    /ama.php?action=okveds&codes=a,b   [{Code, Description, Section}], the requested codes only
// The access token the client sends is a placeholder in this build and is not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace DataServiceServer
{
    public class Server : LoopbackServer.Server
    {
        /// <summary>Путь [+ action] → параметр с ИНН, файл в папке ИНН, пустой ответ</summary>
        private static readonly Dictionary<string, string[]> Routes = new Dictionary<string, string[]>
        {
            { "/balancesFns/index.php?fa_balance", new[] { "inn", "balances.json", "[]" } },
            { "/api2/counterpartySigns", new[] { "inn", "counterpartySigns.json", "[]" } },
            { "/efrsb/Manager.php?GetManagerNameByDebtor", new[] { "debtor_inn", "managers.json", "[]" } },
            { "/rest/companyext", new[] { "query", "company.json", "{}" } },
            { "/rest/company", new[] { "query", "company.json", "{}" } },
            { "/ama.php?nalog", new[] { "inn", "nalog.json", "[]" } },
            { "/ama.php?rosstat-averages", new[] { "inn", "rosstat-averages.json", "[]" } },
        };

        /// <param name="port">0 - свободный порт</param>
        public Server(string dataFolder, int port = 0) : base(dataFolder, port)
        {
        }

        protected override void Handle(HttpListenerRequest req, HttpListenerResponse res)
        {
            string body = Answer(req);
            if (body == null)
                Reply(res, 404, "text/plain", "not found");
            else
                Reply(res, 200, "application/json; charset=utf-8", body);
        }

        /// <summary>Ответ на запрос; null - неизвестный путь</summary>
        private string Answer(HttpListenerRequest req)
        {
            // a base URL ending in "/" gives "//"; "/rest/companyext/" is called with a trailing slash
            string path = "/" + req.Url.AbsolutePath.Trim('/');
            var q = req.QueryString;
            if (path == "/ama.php" && q["action"] == "okveds")
                return Okveds(q["codes"]);

            string[] route;
            if (!Routes.TryGetValue(path + "?" + q["action"], out route) && !Routes.TryGetValue(path, out route))
                return null;
            string inn = q[route[0]];
            string file = !string.IsNullOrEmpty(inn) && Regex.IsMatch(inn, @"^\d+$") ? Path.Combine(DataFolder, inn, route[1]) : null;
            return file != null && File.Exists(file) ? File.ReadAllText(file, Encoding.UTF8) : route[2];
        }

        /// <summary>Описания запрошенных кодов ОКВЭД (через запятую) из okveds.json</summary>
        private string Okveds(string codes)
        {
            string file = Path.Combine(DataFolder, "okveds.json");
            if (string.IsNullOrEmpty(codes) || !File.Exists(file)) return "[]";
            var wanted = new HashSet<string>(codes.Split(',').Select(c => c.Trim()));
            var ser = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            var all = ser.Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(file, Encoding.UTF8));
            return ser.Serialize(all.Where(o => o.TryGetValue("Code", out object code) && wanted.Contains(Convert.ToString(code))).ToList());
        }
    }

    public static class Program
    {
        /// <summary>DataServiceServer.exe [папка данных] [порт]; порт 0 или без него - свободный</summary>
        public static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : "dataservice-data";
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            LoopbackServer.Server.RunUntilCancelled(new Server(data, port), "Data service");
        }
    }
}
