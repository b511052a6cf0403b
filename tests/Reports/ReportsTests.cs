using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Web.Script.Serialization;
using GALRIRIX.BLL;
using GALRIRIX.ReportGeneration;
using GALRIRIX.ReportGeneration.Domain;
using GALRIRIX.ReportLib;
using GALRIRIX.UIKernel;
using GALRIRIX.ZALTARIX.Reports;
using Xunit;

namespace GALRIRIX.Tests.Reports
{
    // The report context and the documents work on Home, which is process-wide: the tests share one class
    // and run one at a time, each on its own copy of the shipped database (fa.data) in a temporary folder.
    public class ReportsTests : ShippedDatabase
    {
        public override void Dispose()
        {
            Home.Instance.ActiveFinAnalysisId = null;
            base.Dispose();
        }

        static Dictionary<string, object> Obj(object value) => (Dictionary<string, object>)value;

        // A yearly analysis 2019-2021 (four year-end periods) of a company with the full balance; the last
        // period gets cash, payables, revenue and costs as the balance grid enters them.
        private static CFinAnalysis CreateAnalysis(Home home)
        {
            var party = new CParty("ООО «Ромашка»")
            {
                INN = "7707083893",
                BalanceOption = home.BalanceOptionsFacade.GetByName("Полный"),
                RegAddress = new CAddress { City = "Казань", Region = "Республика Татарстан" }
            };
            home.PartyFacade.Save(party);
            var fa = new CFinAnalysis
            {
                Deptor = party, Name = "Анализ 2019-2021", FactorUnit = FactorUnits.RUR_1K, Step = FinAnalysisSteps.Year,
                StartDate = new DateTime(2019, 1, 1), EndDate = new DateTime(2021, 12, 31)
            };
            home.FinAnalizFacade.Save(fa);

            CPeriod last = home.PeriodFacade.GetByFinAnalysis(fa).Last();
            foreach (var line in new Dictionary<FCode, decimal> { { FCode.b1250, 500m }, { FCode.b1520, 1000m },
                { FCode.r2110, 1000m }, { FCode.r2120, 600m }, { FCode.r2210, 100m }, { FCode.r2220, 100m } })
                home.FinAnalizFacade.ChangeFactorValue(last.SortedValues.First(v => v.Code == line.Key), line.Value);

            home.ReloadMainSession();
            fa = home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id);
            // As the analysis card does on opening: the recommended conclusions are generated and kept.
            fa.Outputs = FinAnalysisOutputs_Serializer.Serialize(home.FinAnalizFacade.GenerateOutputs(home.PeriodFacade.GetByFinAnalysis(fa)));
            home.FinAnalizFacade.Save(fa);
            // The analysis is the open one (its card is the active page).
            home.ActiveFinAnalysisId = fa.Id;
            return fa;
        }

        // CmdPrintFA's path: the context prepares the data, FAReport turns it into the report page's JSON.
        private static Dictionary<string, object> ReportJson(CtxFinAnalysis ctx)
        {
            using (var report = new FAReport())
            {
                report.GenerateJsonOnly(ctx.PrepareDataToFAReport());
                return Obj(new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(report.GetJsonForTemplate()));
            }
        }

        [Fact]
        public void ReportDataOfAnAnalysisHoldsItsPeriodsRatiosConclusionsAndBreakEven()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home);
            var ctx = new CtxFinAnalysis(fa);

            var root = ReportJson(ctx);

            var dates = new[] { 2018, 2019, 2020, 2021 }.Select(y => new DateTime(y, 12, 31).ToShortDateString()).ToArray();
            var balances = (object[])root["PrimaryBalances"];
            Assert.Equal(dates, balances.Select(b => (string)Obj(b)["Date"]));
            var lastAccounts = ((object[])Obj(balances[3])["Accounts"]).Select(Obj).ToDictionary(a => (int)a["Code"], a => Convert.ToDecimal(a["Value"]));
            Assert.Equal(500m, lastAccounts[1250]);

            // КАбЛ = cash / current liabilities: 0 before, 0.5 at the end; its conclusion is the recommended one.
            var kabl = Obj(Obj(root["PureParameters"])["КАбЛ"]);
            Assert.Equal(dates, ((object[])kabl["Values"]).Select(v => (string)Obj(v)["Date"]));
            Assert.Equal(0.5m, Convert.ToDecimal(Obj(((object[])kabl["Values"])[3])["Value"]));
            Assert.Equal(ctx.FAOutputs["КАбЛ"].ВыводРекомендуемый, kabl["Conclusion"]);
            Assert.Contains("выше значения 0,35", (string)kabl["Conclusion"]);

            // Break-even of the last period: revenue 1000, variable costs 600, fixed costs 200 → 500, safety 50 %.
            var breakEven = Obj(root["BreakEvenComposes"]);
            Assert.Equal(500m.ToString("F2"), breakEven["BreakEven"]);
            Assert.Equal(50m.ToString("F2"), breakEven["FactorOfSafety"]);
            Assert.Equal(800m.ToString("F2"), breakEven["Costs"]);
            // A yearly analysis forecasts one year ahead of its last period.
            var revenue = ((object[])breakEven["RevenuePrediction"]).Select(Obj).ToArray();
            Assert.Equal(2, revenue.Length);
            Assert.Equal(1000m, Convert.ToDecimal(revenue[0]["Value"]));
            Assert.Equal(2022, ((DateTime)revenue[1]["Key"]).ToLocalTime().Year);

            var insolvent = Obj(root["Insolvent"]);
            Assert.Equal("ООО «Ромашка»", insolvent["Name"]);
            Assert.Equal("Республика Татарстан", insolvent["Region"]);
            var options = Obj(root["Options"]);
            Assert.Equal("тыс. руб.", options["Units"]);
            Assert.Equal(false, options["IsSimplified"]);
            // КТЛ 0.5 < 2: the report carries the recovery ratio.
            Assert.Equal(true, Obj(root["RecoveryOrLossFactorSolvency"])["IsFactorRecovery"]);
        }

        [Fact]
        public void ChosenConclusionGoesToTheReportUntilItsRecommendationChangesUnderTheSameTemplate()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home);
            var outputs = FinAnalysisOutputs_Serializer.DeSerialize(fa.Outputs);
            outputs["КАбЛ"].ВыводВыбранный = "Вывод аналитика";
            outputs["КТЛ"].ВыводВыбранный = "Старый вывод";
            outputs["КТЛ"].ВыводРекомендуемый = "Прежняя рекомендация";
            fa.Outputs = FinAnalysisOutputs_Serializer.Serialize(outputs);
            home.FinAnalizFacade.Save(fa);

            var parameters = Obj(ReportJson(new CtxFinAnalysis(fa))["PureParameters"]);

            Assert.Equal("Вывод аналитика", Obj(parameters["КАбЛ"])["Conclusion"]);
            // КТЛ's recommendation differs from the stored one with the same template: it replaces the choice.
            string recommended = home.FinAnalizFacade.GenerateOutputs(home.PeriodFacade.GetByFinAnalysis(fa))["КТЛ"].ВыводРекомендуемый;
            Assert.Equal(recommended, Obj(parameters["КТЛ"])["Conclusion"]);
            home.ReloadMainSession();
            var kept = FinAnalysisOutputs_Serializer.DeSerialize(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id).Outputs);
            Assert.Equal(recommended, kept["КТЛ"].ВыводВыбранный);
        }

        [Fact]
        public void GenerationOptionsAreKeptInTheAnalysisVariables()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home);
            var ctx = new CtxFinAnalysis(fa);
            // Unset options read as the report defaults.
            Assert.Equal(TableOrientation.Vertical, ctx.TableOrientation_Balance);
            Assert.Equal(TableOrientation.Horizontal, ctx.TableOrientation_Indicators);
            Assert.Equal(TableTextOrientation.Horizontal, ctx.TableTextOrientation_Balance);
            Assert.Equal(TypeTable.Simplified, ctx.TypeTable_Balance);

            // As the generation options dialog sets them, one after another.
            ctx.TableOrientation_Balance = TableOrientation.Horizontal;
            ctx.TypeTable_Balance = TypeTable.Detailed;
            ctx.ShowColumnWithDeflectionBetweenPeriods = false;
            ctx.DocPlace = "г. Казань";

            home.ReloadMainSession();
            var again = new CtxFinAnalysis(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id));
            Assert.Equal(TableOrientation.Horizontal, again.TableOrientation_Balance);
            Assert.Equal(TypeTable.Detailed, again.TypeTable_Balance);
            Assert.False(again.ShowColumnWithDeflectionBetweenPeriods);
            Assert.Equal("г. Казань", again.DocPlace);
            Assert.Equal(TableOrientation.Horizontal, again.TableOrientation_Indicators);

            var options = Obj(ReportJson(again)["Options"]);
            Assert.Equal((int)TableOrientation.Horizontal, Obj(options["TableOfBalance"])["TableOrientation"]);
            Assert.Equal((int)TypeTable.Detailed, Obj(options["TableOfBalance"])["TypeTable"]);
            Assert.Equal(false, options["ShowColumnWithDeflectionBetweenPeriods"]);
        }

        // CmdPrintGrid's path below the screen: the grid's context (built here without the WPF grid, which
        // does not load under Mono), the shipped list template, an Excel file in the temporary folder.
        [Fact]
        public void GridPrintWritesTheListRowsIntoTheListTemplate()
        {
            Start();
            string tmp = Path.Combine(_dir, "fa_temp");
            Directory.CreateDirectory(tmp);
            Config.TheInstance.TmpDir = tmp;
            Config.TheInstance.AppPrefix = "FA";
            var ctx = (CGridContext)FormatterServices.GetUninitializedObject(typeof(CGridContext));
            typeof(CGridContext).GetProperty("Columns").SetValue(ctx, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Name", "Наименование"),
                new KeyValuePair<string, string>("INN", "ИНН"),
                new KeyValuePair<string, string>("RegAddress.City", "Город")
            });
            typeof(CGridContext).GetProperty("Rows").SetValue(ctx, new List<object>
            {
                new CParty("ООО «Ромашка»") { INN = "7707083893", RegAddress = new CAddress { City = "Казань" } },
                new CParty("АО Лютик & Ко") { INN = "7812014560" }
            });

            IDocument doc = Documents.Instance.Produce(Documents.GridReportId, ctx);
            Documents.Instance.Generate(doc, string.Empty, Encoding.UTF8);

            string file = Directory.GetFiles(tmp).Single();
            Assert.StartsWith("FA_", Path.GetFileName(file));
            Assert.Equal(".xls", Path.GetExtension(file));
            string html = File.ReadAllText(file, Encoding.UTF8);
            Assert.DoesNotContain("{{", html);
            Assert.Contains("<th>Наименование</th><th>ИНН</th><th>Город</th>", html);
            Assert.Contains("<tr><td>ООО «Ромашка»</td><td>7707083893</td><td>Казань</td></tr>", html);
            Assert.Contains("<tr><td>АО Лютик &amp; Ко</td><td>7812014560</td><td></td></tr>", html);
        }
    }
}
