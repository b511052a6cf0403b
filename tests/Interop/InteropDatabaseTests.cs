/*
 * Checks what each import into a saved analysis leaves in the database. Official balances from the
 * data service go through RosstatLoader. The company lookup and a hand-filled company page go
 * through MasterScriptingContext. Deals go through BankrupsyJsonFabric, and a balance XML file
 * goes through XmlLoader. The overridden Start points RequestsFacade at a local HTTP server that
 * answers from files in a data folder, and tests write those files before calling the loaders.
 * Static events and static MasterScriptingContext state are restored in finally blocks because
 * they outlive a test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Xml;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop;
using GALRIRIX.FA.Interop.Services.Rosstat;
using GALRIRIX.Interop.Loaders;
using Interop.Services.Deals.Models;
using Interopt.Services.Master;
using Xunit;

namespace GALRIRIX.Tests.Interop
{
    // The imports into an analysis: official balances from the data service (RosstatLoader, as GALRIRIX.ZALTARIX.UI's RosstatViewModel
    // runs it), deals (BankrupsyJsonFabric, as the deals page and the import views run it) and the 1C balance XML
    // (XmlLoader, as CmdLoadBalanceFromXml runs it). Home is process-wide, so they share one class and each runs on its
    // own copy of the shipped database (fa.data) in a temporary folder, started as the program starts it; the data
    // service is its stand-in (stubs/DataServiceServer) on 127.0.0.1.
    public class InteropDatabaseTests : ShippedDatabase
    {
        const string Inn = "7707083893";
        /// <summary>
        /// It is checked once per process; tests that read Cyrillic-named members back return early
        /// when it is true.
        /// </summary>
        static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        readonly DataServiceServer.Server _server;

        public InteropDatabaseTests()
        {
            // The server's data folder lies in this test's own temporary directory, so it serves
            // only files written by this test.
            _server = new DataServiceServer.Server(Path.Combine(_dir, "data"));
        }

        /// <summary>
        /// Stops the server first, then runs the base class's disposal.
        /// </summary>
        public override void Dispose()
        {
            _server.Dispose();
            base.Dispose();
        }

        protected override Home Start()
        {
            Home home = base.Start();
            // From here on, every service request of this Home goes to the local server.
            home.RequestsFacade.MimelioUrl = _server.BaseUrl;
            return home;
        }

        static CPeriod Period(Home home, Guid finAnalysisId, int year)
        {
            home.ReloadMainSession();
            // Single throws unless the analysis has exactly one period in that year.
            return home.PeriodFacade.GetByFinAnalysis(home.FinAnalizFacade.GetById<CFinAnalysis>(finAnalysisId)).Single(p => p.Date.Year == year);
        }

        [Fact]
        public void OfficialBalancesFillThePeriodOfTheirDateInTheUnitsOfTheAnalysis()
        {
            Home home = Start();
            // The analysis' company carries Inn, the same INN the server's file is stored under.
            CFinAnalysis fa = CreateAnalysis(home, "Полный", inn: Inn);
            // 259 values in RNames order, in thousands (edizm 384); lines 1250 and 1520, revenue 2110, for 31.12.2020
            List<string> codes = new RNames().GetCodes();
            // Every position starts at 0, so only the four values set below are non-zero; GetCodes
            // gives each code's position in the comma-separated balances string.
            var values = codes.Select(c => "0").ToArray();
            values[codes.IndexOf("b12503")] = "500";
            // The 450 on b12504 reaches b1250 of none of the three years checked below.
            values[codes.IndexOf("b12504")] = "450";
            values[codes.IndexOf("b15203")] = "300";
            values[codes.IndexOf("b21103")] = "1000";
            Directory.CreateDirectory(Path.Combine(_server.DataFolder, Inn));
            // The server answers a lookup for this INN with this file: one record whose date
            // matches one period of the analysis.
            File.WriteAllText(Path.Combine(_server.DataFolder, Inn, "balances.json"),
                "[{\"name\":\"ООО «Ромашка»\",\"balances\":\"" + string.Join(",", values) + "\",\"date\":\"2020-12-31\",\"inn\":\"" + Inn + "\",\"edizm\":\"384\",\"type\":\"1\"}]",
                new UTF8Encoding(false));
            var imported = new List<BalancesImportArgs>();
            RosstatLoader.BalancesImportEventHandler handler = (sender, args) => imported.Add(args);
            // BalancesHasImported is static, so the handler is removed in finally to keep it from
            // collecting imports in later tests.
            RosstatLoader.BalancesHasImported += handler;
            try
            {
                var loader = new RosstatLoader();
                List<BalancesByDateModel> balances = loader.getLoadedItems(Inn);
                Assert.Single(balances);
                // One parsed record is expected to produce exactly one message.
                Assert.Single(loader.Messages);

                // Filling changes the analysis' periods in memory; Save writes them and raises the
                // import event.
                loader.FillPeriodsByRosstatBalances(fa, balances);
                loader.Save(fa);
            }
            finally
            {
                RosstatLoader.BalancesHasImported -= handler;
            }

            // The event carries the record's date as text, just as the file gave it.
            Assert.Equal("2020-12-31", imported.Single().BalancesByDates.Single().date);
            CPeriod filled = Period(home, fa.Id, 2020);
            Assert.Equal(500m, filled[FCode.b1250]);
            Assert.Equal(300m, filled[FCode.b1520]);
            Assert.Equal(1000m, filled[FCode.r2110]);
            // Only the period whose date matches the record is filled; the years on either side
            // stay 0.
            Assert.Equal(0m, Period(home, fa.Id, 2021)[FCode.b1250]);
            Assert.Equal(0m, Period(home, fa.Id, 2019)[FCode.b1250]);
        }

        // The new-company wizard's page looks the company up (MasterScriptingContext.StartCreationProcess): the balances
        // the data service holds for it go to the wizard (ExtGeneral keeps them with the company) and the page hears of them.
        [Fact]
        public void CompanyLookupHandsTheOfficialBalancesToTheWizard()
        {
            // The returned Home is not kept; starting it points service requests at the local
            // server.
            Start();
            Directory.CreateDirectory(Path.Combine(_server.DataFolder, Inn));
            // Two records in date order, with no name or inn fields.
            File.WriteAllText(Path.Combine(_server.DataFolder, Inn, "balances.json"),
                "[{\"balances\":\"1,2\",\"date\":\"2019-12-31\",\"edizm\":\"384\"},{\"balances\":\"3,4\",\"date\":\"2020-12-31\",\"edizm\":\"384\"}]");
            var found = new List<RosstatBalancesFindedEventArgs>();
            // The empty handler gives the static start event a subscriber while the lookup runs.
            MasterScriptingContext.DataFeedHasStarted started = (sender, args) => { };
            MasterScriptingContext.RosstatBalancesFinded handler = (sender, args) => found.Add(args);
            MasterScriptingContext.OnDataFeedProcessStartedEvent += started;
            MasterScriptingContext.OnRosstatBalancesFindedEvent += handler;
            try
            {
                // StartCreationProcess returns one balance as JSON, and the test expects the
                // record with the later date.
                string last = new MasterScriptingContext().StartCreationProcess(Inn);

                Assert.Equal(new[] { "2019-12-31", "2020-12-31" }, found.Single().BalancesByDate.Select(b => b.date));
                Assert.Equal("2020-12-31", Json(last)["date"]);
            }
            finally
            {
                MasterScriptingContext.OnDataFeedProcessStartedEvent -= started;
                MasterScriptingContext.OnRosstatBalancesFindedEvent -= handler;
                // The lookup can set this static flag, so it is reset for later tests.
                MasterScriptingContext.IsNeedShowFormImportBalances = false;
            }
        }

        [Fact]
        public void NoBalancesForTheInnLeaveTheAnalysisAsItWas()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, "Полный", inn: Inn);
            var loader = new RosstatLoader();

            // An INN the server has no file for yields an empty list, no messages and nothing in
            // RosstatBalances.
            List<BalancesByDateModel> balances = loader.getLoadedItems("7736050003");
            loader.FillPeriodsByRosstatBalances(fa, balances);
            loader.Save(fa);   // nothing matched: no save and no event (a raised event without subscribers would throw)

            Assert.Empty(balances);
            Assert.Empty(loader.Messages);
            Assert.Empty(loader.RosstatBalances);
        }

        // The new-analysis wizard's company page (html/Master), filled by hand with the simplified balance; the wizard
        // hands what the page gives over to MasterScriptingContext, copies it into the new company as
        // SCreateFAWizard.UpdateDebtorByClientSide does on leaving the page (the wizard's state holds WPF pages and
        // can't load under Mono, so its copy is repeated here), saves the company, then the analysis.
        [Fact]
        public void CompanyPageWithTheSimplifiedBalanceGivesTheNewAnalysisTheSimplifiedForm()
        {
            // The host object answers getModelForApplication with an empty model and ignores the
            // other calls, so only the fields the driver sets matter.
            const string fake = "{ getModelForApplication: '{}', setApplicationState: undefined, " +
                "UpdateCurrentCounterparyPackage: undefined, saveFieldAsPackageByPropExternal: undefined }";
            // The first validation fails on a non-numeric employee count, and the second passes
            // once the count is a number.
            const string driver = @"
function set(id, value) { document.getElementById(id).value = value; }
set('Inn', '7707083893'); set('Name', 'ООО «Ромашка»'); set('BalanceType', 'Упрощенный');
set('EmployeesCount', '25 человек'); validateApplication();
set('EmployeesCount', '25'); validateApplication();
getApplicationContent();";
            // The page runs before Home is started and needs no database.
            var calls = Html.PageHarness.Run("Master/index.html", fake, driver).Calls;
            Assert.Equal(new[] { "false", "true" }, calls.Where(c => c.Name == "setApplicationState").Select(c => c.Args[0]));
            Home home = Start();

            // The package from the last host call is handed to MasterScriptingContext, whose
            // static Counterparty then holds the page's fields.
            new MasterScriptingContext().UpdateCurrentCounterparyPackage(calls.Last().Args[0]);
            var page = MasterScriptingContext.Counterparty;
            // int.Parse gets only the numeric count the page accepted, and the balance option is
            // looked up by the page's short text.
            var party = new CParty
            {
                Name = page.Name, INN = page.Inn, OGRN = page.Ogrn, Okved = page.Okved, ZKPO = page.Okpo,
                NumberOfEmployees = int.Parse(page.EmployeesCount), BalanceOption = home.BalanceOptionsFacade.GetByName(page.BalanceType)
            };
            home.PartyFacade.Save(party);
            var fa = new CFinAnalysis
            {
                Deptor = party, Name = "Финанализ ООО «Ромашка»", FactorUnit = FactorUnits.RUR, Step = FinAnalysisSteps.Year,
                StartDate = new DateTime(2021, 12, 31), EndDate = new DateTime(2023, 12, 31)
            };
            // Saving the analysis of a company with the simplified option builds its periods with
            // the simplified lines only.
            home.FinAnalizFacade.Save(fa);

            home.ReloadMainSession();
            CParty stored = home.PartyFacade.GetById<CParty>(party.Id);
            Assert.Equal(25, stored.NumberOfEmployees);
            // GetByName found the option by the page's short text, while its stored name is the
            // longer one.
            Assert.Equal("Упрощенный баланс", stored.BalanceOption.Name);
            int lines = CFactorInfo.UBalanceValues.Count + CFactorInfo.UResultValues.Count + CFactorInfo.UAdditionalValues.Count;
            Assert.All(home.PeriodFacade.GetByFinAnalysis(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id)),
                p => Assert.Equal(lines, p.FactorValues.Count));
        }

        static Сделки Deal(string party, string sum)
        {
            // Every deal has the same counterparty INN; only the name and the amount differ, and
            // an empty amount marks a deal that the save drops.
            return new Сделки { Контрагент = new Контрагент { Наименование = party, Инн = "7736050003" }, Договор = new Договор { Номер = "1", Сумма = sum } };
        }

        static Dictionary<string, object> Json(string json)
        {
            // MaxJsonLength is raised to the largest int, so large stored models are not refused
            // by the serializer's default limit.
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<Dictionary<string, object>>(json);
        }

        [Fact]
        public void DealsModelIsBuiltFromTheAnalysisAndImportedDealsAreAppendedToIt()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, "Полный", inn: Inn);
            IList<CPeriod> periods = home.PeriodFacade.GetByFinAnalysis(fa);
            CFactorValue debt = periods.Last().SortedValues.First(v => v.Code == FCode.b1700);
            // The last period's b1700 becomes 1500, which the model is expected to carry as
            // Задолженность.
            home.FinAnalizFacade.ChangeFactorValue(debt, 1500m);
            var variables = new FinAnalysisVariables { Manager = "Иванов Иван Иванович", Place = "Москва", Date = new DateTime(2022, 3, 1),
                Sro = "СРО «Союз»", SroPlace = "Казань", ArbitrationCourtName = "Арбитражный суд города Москвы" };
            var fabric = new BankrupsyJsonFabric(new BankrupsyReportArgs(fa, variables, periods));
            var messages = new List<string>();
            // The success message is collected to check how many deals were imported.
            fabric.DealsHasSuccessfullImportedToDataBase += (sender, e) => messages.Add(e.Message);
            var serializer = new JavaScriptSerializer();

            // The model is only written here (no member read back), so it holds on Mono too.
            Dictionary<string, object> model = Json(fabric.TransformModel());
            Assert.Equal(Inn, ((Dictionary<string, object>)model["Должник"])["ИНН"]);
            Assert.Equal("Иванов Иван Иванович", ((Dictionary<string, object>)model["АУ"])["Имя"]);
            Assert.Equal("01.03.2022", ((Dictionary<string, object>)model["CоставлениеЗаключения"])["Дата"]);
            Assert.Equal("Казань", ((Dictionary<string, object>)model["СРО"])["Адрес"]);
            Assert.Equal("", ((Dictionary<string, object>)model["Суд"])["Адрес"]);   // no court address is kept
            // The model holds one ЕдиничныйПериод entry per period of the analysis.
            Assert.Equal(periods.Count, ((ArrayList)model["ЕдиничныйПериод"]).Count);
            Assert.Equal(1500m, Convert.ToDecimal(model["Задолженность"]));
            Assert.Equal("RUR_1K", model["Unit"]);

            // The deals are passed as JSON; after the import the model with those deals is stored
            // on the analysis as BankrupsyJson.
            fabric.ImportDeals(serializer.Serialize(new List<Сделки> { Deal("ООО А", "100"), Deal("ООО Б", "200") }));

            Assert.Equal("Количество импортированных в базу сделок: 2", messages.Single());
            home.ReloadMainSession();
            Dictionary<string, object> stored = Json(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id).BankrupsyJson);
            Assert.Equal(2, ((ArrayList)stored["Сделки"]).Count);
            Assert.Equal("RUR_1K", stored["Unit"]);
            // Mono's JavaScriptSerializer binds no member with a non-ASCII name: the stored model, its debtor and its
            // deals (all Cyrillic) read back empty there, so what is kept across imports can only be seen on .NET.
            if (IsMono) return;

            Assert.Equal(Inn, ((Dictionary<string, object>)stored["Должник"])["ИНН"]);
            fa = home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id);
            // The second fabric is built from the reloaded analysis, so it starts from the stored
            // model and its import is appended to the two deals already kept.
            var again = new BankrupsyJsonFabric(new BankrupsyReportArgs(fa, variables, home.PeriodFacade.GetByFinAnalysis(fa)));
            again.ImportDeals(serializer.Serialize(new List<Сделки> { Deal("ООО В", "300"), Deal("ООО без суммы", "") }));
            home.ReloadMainSession();
            var deals = serializer.Deserialize<BankrupsyModel>(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id).BankrupsyJson).Сделки;
            // appended; a deal without an amount is dropped when saving
            Assert.Equal(new[] { "ООО А", "ООО Б", "ООО В" }, deals.Select(d => d.Контрагент.Наименование));
        }

        /// <summary>
        /// Writes UTF-8 without a byte-order mark into the test directory and returns the full path
        /// for the loader.
        /// </summary>
        string Write(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text, new UTF8Encoding(false));
            return path;
        }

        [Fact]
        public void BalanceXmlFromOneCFillsTheYearsOfTheReportAndAMalformedFileIsRefused()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, "Полный", inn: Inn);
            // One report-year document with current, previous and earlier amounts, which the
            // loader is expected to spread over three year periods.
            string good = Write("balance.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<Файл ИдФайл=\"NO_BUHOTCH_7707_7707_7707083893770701001_20220325_1\" ВерсФорм=\"5.03\">" +
                "<Документ КНД=\"0710099\" ДатаДок=\"25.03.2022\" ОтчетГод=\"2021\" ОКЕИ=\"384\">" +
                "<Баланс><Актив СумОтч=\"1500\"><ОбА СумОтч=\"500\"><ДенежнСр СумОтч=\"500\" СумПрдщ=\"400\" СумПрдшв=\"300\"/></ОбА></Актив>" +
                "<Пассив СумОтч=\"1500\"><ДолгосрОбяз СумОтч=\"100\"><ЗаемСредств СумОтч=\"100\"/></ДолгосрОбяз>" +
                "<КраткосрОбяз СумОтч=\"200\"><ЗаемСредств СумОтч=\"200\"/></КраткосрОбяз></Пассив></Баланс>" +
                "<ПрибУб><Выруч СумОтч=\"1000\" СумПред=\"900\"/></ПрибУб></Документ></Файл>");
            // The text stops inside open elements, so it is not well-formed XML.
            string broken = Write("broken.xml", "<Файл><Документ ОтчетГод=\"2021\" ОКЕИ=\"384\"><Баланс><Актив СумОтч=\"7\">");

            Assert.True(new XmlLoader(fa, good).TryToLoad());
            var refused = new XmlLoader(fa, broken);
            // The broken file makes TryToLoad return false and keeps the XmlException on its only
            // document; the values from the good file stay saved.
            Assert.False(refused.TryToLoad());

            Assert.IsAssignableFrom<XmlException>(refused.XmlDocuments.Single().Error);
            CPeriod year = Period(home, fa.Id, 2021);
            Assert.Equal(500m, year[FCode.b1250]);
            Assert.Equal(1500m, year[FCode.b1600]);
            // the same tag under the long-term and the short-term section
            Assert.Equal(100m, year[FCode.b1410]);
            Assert.Equal(200m, year[FCode.b1510]);
            Assert.Equal(1000m, year[FCode.r2110]);
            // СумПрдщ fills the year before and СумПрдшв the year before that, as the 400 and 300
            // on b1250 show; СумПред gives the year before its 900 of revenue.
            Assert.Equal(400m, Period(home, fa.Id, 2020)[FCode.b1250]);
            Assert.Equal(900m, Period(home, fa.Id, 2020)[FCode.r2110]);
            Assert.Equal(300m, Period(home, fa.Id, 2019)[FCode.b1250]);
        }
    }
}
