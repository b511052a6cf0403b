/*
 * Exercises the deals export that a DatamartController exposes. The controller is built on a
 * Client aimed at a local DatamartServer and on an in-test IDatamartRepository. The server works
 * from files under a fresh temporary folder: it answers from a debtor's managers.json and stores
 * each upload as deals-<manager>.xml in the debtor's folder. One test sees the sign-in refused and
 * nothing sent. Another makes the deals XML with GetDealsXml, uploads it with the client and reads
 * the stored file back through XPath. The last checks which deals the export reads from the
 * analysis's stored JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using DatamartClient;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Interfaces;
using GALRIRIX.FA.License.ServerLicense.Models;
using Interop.Services.Deals.Models;
using Xunit;

namespace GALRIRIX.Tests.Interop
{
    // The export of the analysis deals to the datamart (DatamartController.ExportDealsService, as GALRIRIX.ZALTARIX.UI's export views
    // use it) against the datamart stand-in (stubs/DatamartServer) on 127.0.0.1. The analysis, debtor and online
    // licence come through IDatamartRepository, the seam the controller takes. The datamart sign-in needs the online
    // licence, which the stand-in never accepts: the export stops at "no access", and the deals document it makes is
    // sent through the client's data request, as a signed-in export sends it.
    public class DatamartExportTests : IDisposable
    {
        const string Debtor = "7707083893", Manager = "770000000001";
        /// <summary>
        /// Only Mono defines the Mono.Runtime type, so its presence tells which runtime runs the
        /// tests. The flag skips checks that JavaScriptSerializer can't meet there.
        /// </summary>
        static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        readonly string _data = Path.Combine(Path.GetTempPath(), "datamart-" + Guid.NewGuid().ToString("N"));
        readonly DatamartServer.Server _server;
        readonly Repository _repository = new Repository();

        /// <summary>
        /// The analysis and licence are settable properties that the tests change between calls.
        /// The debtor is read through the analysis each time it is asked for. The manager and proxy
        /// lookups give fixed empty answers.
        /// </summary>
        class Repository : IDatamartRepository
        {
            public CFinAnalysis CurrentFinAnalysis { get; set; }
            public CParty CurrentDebtor { get { return CurrentFinAnalysis.Deptor; } }
            public license_unpacked CurrentOnlineLicense { get; set; }
            public string GetManagerByCurrentDebtor() { return string.Empty; }
            public ProxySettings GetProxySettings() { return null; }
        }

        public DatamartExportTests()
        {
            _server = new DatamartServer.Server(_data);
            // The debtor carries an INN, an OGRN and a registered address so the document has a
            // full Должник element. The address is later compared with FmtRegAddress rather than
            // with a literal.
            _repository.CurrentFinAnalysis = new CFinAnalysis
            {
                Deptor = new CParty("ООО «Ромашка»") { INN = Debtor, OGRN = "1027700132195", RegAddress = new CAddress { City = "Москва", AddressLine = "ул. Вавилова, 19" } }
            };
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_data, true);
        }

        /// <summary>
        /// Builds a new controller on every call, so each export sees the repository as it stands
        /// at that moment. The last test relies on this after clearing BankrupsyJson.
        /// </summary>
        GALRIRIX.FA.Interop.Services.Datamart.Export.DatamartExportDeals Export()
        {
            return new DatamartController(new Client(_server.BaseUrl), _repository).ExportDealsService;
        }

        /// <summary>
        /// The contract number, date, subject and supplier counterparty's INN are fixed. Only the
        /// name, the amount text, the suspect flag and the executions vary between deals.
        /// </summary>
        static Сделки Deal(string party, string sum, bool suspect, params Исполнение[] executions)
        {
            return new Сделки
            {
                Контрагент = new Контрагент { Наименование = party, Инн = "7736050003", Поставщик = true },
                Договор = new Договор { Номер = "15", Дата = "01.02.2020", Сумма = sum, Предмет = "Поставка" },
                Подозрительная = suspect,
                КраткийКоммент = "цена ниже рыночной",
                Исполнение = executions.ToList()
            };
        }

        [Fact]
        public void ExportStopsAtNoAccessAndSendsNothing()
        {
            // The debtor's folder does hold one manager. So the empty GetManagers result below
            // comes from the refused sign-in, not from missing data.
            Directory.CreateDirectory(Path.Combine(_data, Debtor));
            File.WriteAllText(Path.Combine(_data, Debtor, "managers.json"), "[{\"ИНН\":\"" + Manager + "\"}]", new UTF8Encoding(false));
            _repository.CurrentOnlineLicense = new license_unpacked { license_id = "licence-token", email = "user@example.org" };
            var export = Export();

            Assert.False(export.IsHasAccessDatamart);
            Assert.Empty(export.GetManagers());
            Assert.False(export.ExportDeals(new List<Сделки> { Deal("ООО Поставщик", "100", true) }, Manager));
            // Besides the false return, the absence of any deals-*.xml file shows nothing reached
            // the server.
            Assert.Empty(Directory.GetFiles(Path.Combine(_data, Debtor), "deals-*.xml"));
            // The email is served straight from the licence even though access was refused.
            Assert.Equal("user@example.org", export.GetCurrentEmail());
        }

        [Fact]
        public void DealsDocumentCarriesTheDebtorTheDealsAndTheirExecutionsToTheDatamart()
        {
            // Amounts are given as a user may type them: "1 000,50" with a space and a decimal
            // comma, "2500.25" with a point, and "120,5" with a comma. The document must carry
            // them in invariant form, e.g. "1 000,50" becomes 1000.5 and "120,5" becomes 120.5.
            var deals = new List<Сделки>
            {
                Deal("ООО Поставщик", "1 000,50", false,
                    new Исполнение { Дата = "05.02.2020", Сумма = "500", Тип = "Денежные средства", Приходящие = false,
                        Дополнительные_поля = new Дополнительные_поля { Платежный_документ_название = "Платежное поручение", Платежный_документ_номер = "7" } }),
                Deal("ООО Покупатель", "2500.25", true,
                    new Исполнение { Дата = "10.03.2020", Сумма = "2500,25", Тип = "Недвижимое имущество", Приходящие = true,
                        Дополнительные_поля = new Дополнительные_поля { Вид_имущества = "Здание", Наименование = "Склад", Площадь = "120,5", Кадастровый_номер = "77:01:0001001:1001" } })
            };

            // GetDealsXml needs no sign-in. The document the export makes is uploaded directly
            // with UploadDeals, and the server stores it as deals-<manager>.xml under the debtor.
            string xml = Export().GetDealsXml(deals);
            Assert.True(new Client(_server.BaseUrl).UploadDeals(Debtor, Manager, xml));

            var doc = new XmlDocument();
            doc.Load(Path.Combine(_data, Debtor, "deals-" + Manager + ".xml"));
            var ns = new XmlNamespaceManager(doc.NameTable);
            // The document's elements sit in the default namespace myNamespace, and XPath can only
            // reach them through a bound prefix, here d.
            ns.AddNamespace("d", "myNamespace");
            // The null-conditional gives null instead of throwing when a path matches nothing.
            Func<string, string> text = path => doc.SelectSingleNode(path, ns)?.InnerText;
            Assert.Equal(Debtor, text("/d:Оперативно_рабочая_информация_о_сделках/d:Должник/d:ИНН"));
            Assert.Equal(_repository.CurrentDebtor.FmtRegAddress, text("//d:Должник/d:Адрес"));
            var sent = doc.SelectNodes("//d:Сделки/d:Сделка", ns);
            Assert.Equal(2, sent.Count);
            Assert.Equal("1000.5", sent[0].SelectSingleNode("d:Договор/d:Сумма", ns).InnerText);
            Assert.Equal("false", sent[0].SelectSingleNode("d:Подозрительная", ns).InnerText);
            Assert.Equal("7", sent[0].SelectSingleNode("d:Исполнения/d:Исполнение/d:Подтверждающий_документ/d:Номер", ns).InnerText);
            // The first execution is a payment, so it has no real-estate block. Its Приходящие
            // false is written as Контрагенту, while the incoming one in the second deal is
            // written as Должнику.
            Assert.Null(sent[0].SelectSingleNode("d:Исполнения/d:Исполнение/d:Недвижимое_имущество", ns));
            Assert.Equal("Контрагенту", sent[0].SelectSingleNode("d:Исполнения/d:Исполнение/d:Передано", ns).InnerText);
            Assert.Equal("true", sent[1].SelectSingleNode("d:Подозрительная", ns).InnerText);
            Assert.Equal("2500.25", sent[1].SelectSingleNode("d:Исполнения/d:Исполнение/d:Сумма", ns).InnerText);
            Assert.Equal("77:01:0001001:1001", sent[1].SelectSingleNode("d:Исполнения/d:Исполнение/d:Недвижимое_имущество/d:Кадастровый_номер", ns).InnerText);
            Assert.Equal("120.5", sent[1].SelectSingleNode("d:Исполнения/d:Исполнение/d:Недвижимое_имущество/d:Площадь", ns).InnerText);
            Assert.Equal("Должнику", sent[1].SelectSingleNode("d:Исполнения/d:Исполнение/d:Передано", ns).InnerText);
        }

        [Fact]
        public void SelectionTakesTheDealsOfTheAnalysisAndTheSuspectOnes()
        {
            var model = new BankrupsyModel { Сделки = new List<Сделки> { Deal("ООО А", "100", false), Deal("ООО Б", "200", true), Deal("ООО В", "300", false) } };
            // Stores three deals, one of them suspect, as the analysis's BankrupsyJson, which is
            // where the export reads them from.
            _repository.CurrentFinAnalysis.BankrupsyJson = new JavaScriptSerializer().Serialize(model);
            var export = Export();
            // Mono's JavaScriptSerializer binds no member with a non-ASCII name, and every member of the deals model
            // is Cyrillic: the stored deals read back empty there, so the selection can only be seen on .NET Framework.
            if (IsMono) return;

            Assert.Equal(new[] { "ООО А", "ООО Б", "ООО В" }, export.GetAllDeals().Select(d => d.Контрагент.Наименование));
            Assert.Equal("ООО Б", export.GetSuspectDeals().Single().Контрагент.Наименование);
            // With no stored JSON, a fresh export yields an empty list rather than failing.
            _repository.CurrentFinAnalysis.BankrupsyJson = null;
            Assert.Empty(Export().GetAllDeals());
        }
    }
}
