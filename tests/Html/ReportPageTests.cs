/*
 * Runs the main report HTML page against a fake scripting context built from a cut-down report
 * model. The test checks the chart images the page pushes and its two GenerateMainReport calls,
 * the full report and then the annotation. It then gives the same model, images and report HTML to
 * TrialSaver, reached by reflection. That save must leave one protected PDF in the user folder and
 * no intermediate files in the temp folder. Json is also used by DealsPageTests to embed JSON text
 * in a JavaScript object literal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using GALRIRIX.FA.Interop.Services.ReportGenerator;
using GALRIRIX.FA.Interop.Services.ReportGenerator.Models;
using GALRIRIX.Tests.ReportGeneration;
using Interop.Services.ReportScriptingContext;
using Xunit;

namespace GALRIRIX.Tests.Html
{
    public class ReportPageTests
    {
        // The shape FAReport.GetJsonForTemplate serializes (FormattedDataReport), cut down to two periods.
        const string ReportJson = @"{
 ""Goals"": {""Output1"": ""Восстановление платежеспособности невозможно."", ""Output2"": """", ""Output3"": """"},
 ""Options"": {""Units"": ""тыс. руб."", ""IsSimplified"": false, ""ShowColumnWithDeflectionBetweenPeriods"": true,
   ""TableOfBalance"": {""MaxCountPeriodsHorizontal"": 7}, ""TableOfIndicators"": {""MaxCountPeriodsHorizontal"": 7}},
 ""Insolvent"": {""Name"": ""ООО Ромашка"", ""INN"": ""7707083893"", ""OGRN"": ""1027700132195"", ""Address"": ""Москва"",
   ""OKVED"": [{""Code"": ""47.11"", ""Description"": ""Торговля розничная""}],
   ""AmaItems"": [{""Name"": ""Склад на Лесной"", ""Gname"": ""Недвижимость"", ""Quantity"": 1, ""PriceBalance"": 500, ""PriceEstimation"": 450, ""Mortagee"": true, ""Exclude"": false}]},
 ""ArbitrationCourt"": {""Name"": ""Арбитражный суд города Москвы"", ""Number"": ""А40-1/2020""},
 ""TemporaryManager"": {""Name"": ""Иванов И. И."", ""SelfRregulatoryOrganization"": {""Name"": ""СРО"", ""Address"": """"}, ""Approved"": {""Number"": """", ""Date"": """"}},
 ""Venue"": {""Address"": ""Москва"", ""Date"": ""01.02.2020""}, ""Properties"": {""DateCompilation"": ""01.02.2020""},
 ""PrimaryBalances"": [
   {""Date"": ""31.12.2018"", ""Accounts"": [{""Code"": 1150, ""Value"": 1234}, {""Code"": 1600, ""Value"": 2000}, {""Code"": 2110, ""Value"": 900}]},
   {""Date"": ""31.12.2019"", ""Accounts"": [{""Code"": 1150, ""Value"": 1000}, {""Code"": 1600, ""Value"": 1500}, {""Code"": 2110, ""Value"": 700}]}],
 ""PureParameters"": {
   ""КАбЛ"": {""Values"": [{""Date"": ""31.12.2018"", ""Value"": 0.3}, {""Date"": ""31.12.2019"", ""Value"": 0.1}], ""Options"": {}, ""Conclusion"": ""<b>Коэффициент абсолютной ликвидности</b> снизился."", ""TimeEditConclusion"": """"},
   ""СА"": {""Values"": [{""Date"": ""31.12.2018"", ""Value"": 2000}, {""Date"": ""31.12.2019"", ""Value"": 1500}], ""Options"": {}, ""Conclusion"": """", ""TimeEditConclusion"": """"}},
 ""BreakEvenComposes"": {""Revenue"": ""700,00"", ""VariableCosts"": ""400,00"", ""FixedCosts"": ""200,00"", ""Costs"": ""600,00"", ""BreakEven"": ""466,67"", ""FactorOfSafety"": ""0,33"",
   ""RevenuePrediction"": [{""Key"": ""/Date(1546214400000)/"", ""Value"": 900}, {""Key"": ""/Date(1577750400000)/"", ""Value"": 700}],
   ""CostsPrediction"": [{""Key"": ""/Date(1546214400000)/"", ""Value"": 650}, {""Key"": ""/Date(1577750400000)/"", ""Value"": 600}], ""Diagram"": null},
 ""DealsJson"": ""[{\""Контрагент\"": {\""Наименование\"": \""ООО Лютик\"", \""Инн\"": \""7701000000\""}, \""Договор\"": {\""Номер\"": \""5\"", \""Сумма\"": \""100\""}, \""Подозрительная\"": true}]"",
 ""AmaObjectsJson"": """", ""MeetingInfo"": {},
 ""RecoveryOrLossFactorSolvency"": {""IsFactorRecovery"": true, ""Values"": [], ""ValueForLastPeriod"": 0, ""Conclusion"": """"},
 ""UseRecoveryOrLossFactorSolvency"": false
}";

        // Every public member of ReportScriptingContext (GALRIRIX.FA.Interop); a call to anything else fails the page.
        static readonly string Fake = @"{
  GetContentForMainReport: " + Json(ReportJson) + @",
  GenerateMainReport: undefined, makeRequestExternal: '', IsHasTechSupport: false, pushDiagrammArray: undefined,
  GetContent: '', SaveReportToDb: undefined, TraceLog: undefined }";

        /// <summary>
        /// Wraps text in single quotes as a JavaScript string literal. Backslashes are doubled
        /// first, so the escapes added afterwards are not doubled again. Single quotes are then
        /// escaped, carriage returns dropped and line feeds written as \n. For example, a\b'c
        /// followed by a line break becomes 'a\\b\'c\n'.
        /// </summary>
        internal static string Json(string s) =>
            "'" + s.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "").Replace("\n", "\\n") + "'";

        [Fact]
        public void BuildsTheReportPushesItsChartsAndSavesReportAndAnnotation()
        {
            // There is no driver script, so every call checked below comes from the page itself
            // without any clicks.
            var calls = PageHarness.Run("ReportGenerator/index.doc.html", Fake, "").Calls;

            Assert.DoesNotContain(calls, c => c.Name == "__error" || c.Name == "TraceLog");
            var pushed = calls.Single(c => c.Name == "pushDiagrammArray").Args[0];
            // Each pushed chart carries a Name, and each name must reappear below as an image
            // source in the report.
            var names = Regex.Matches(pushed, "\"Name\":\"([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(2, names.Count); // the ratio and the break-even forecast
            Assert.Equal(2, Regex.Matches(pushed, "\"Data\":\"data:image/png;base64,").Count);

            var saves = calls.Where(c => c.Name == "GenerateMainReport").ToList();
            Assert.Equal(2, saves.Count);
            // The report refers to the chart images by name, and the test requires them to be
            // pushed before the first report save.
            Assert.True(calls.IndexOf(calls.First(c => c.Name == "pushDiagrammArray")) < calls.IndexOf(saves[0]));
            var main = saves[0].Args;
            // The arguments after the HTML are the title and a flag: false for the full report and
            // true for the annotation checked below.
            Assert.Equal(new[] { "Финансовый анализ ООО Ромашка", "false" }, main.Skip(1));
            Assert.Contains("<style>", main[0]);
            // The TOC field instruction marks the table of contents, which the annotation below
            // must not contain.
            Assert.Contains("TOC \\o", main[0]);
            foreach (var name in names)
                Assert.Contains("<img data-src=\"" + name + ".png\" src=\"" + name + ".png\" />", main[0]);
            Assert.Contains("<img data-src=\"formula-kabl.png\"", main[0]);
            Assert.Contains("Основные средства (1150)", main[0]);
            // Account 1150 holds 1234 in the first period, written with a space between thousands
            // and a decimal comma; the next line's -234,00 is its change to 1000.
            Assert.Contains("1 234,00", main[0]);
            Assert.Contains("-234,00", main[0]); // the deflection column
            Assert.Contains("<p><b>Коэффициент абсолютной ликвидности</b> снизился.</p>", main[0]); // the conclusion's own markup
            // This value arrives already formatted in BreakEvenComposes, so the check is that it
            // is passed through unchanged.
            Assert.Contains("466,67", main[0]);
            // The deal comes from DealsJson, a JSON text nested inside the model; the next line
            // checks the asset item.
            Assert.Contains("ООО Лютик", main[0]);
            Assert.Contains("Склад на Лесной", main[0]);
            Assert.Contains("Восстановление платежеспособности невозможно.", main[0]);

            var annotation = saves[1].Args;
            Assert.Equal(new[] { "Аннотация ООО Ромашка", "true" }, annotation.Skip(1));
            Assert.Contains("<b>Коэффициент абсолютной ликвидности</b> снизился.", annotation[0]);
            Assert.DoesNotContain("TOC", annotation[0]);

            // The trial build's save of the report, as GenerateMainReport's worker runs it (its progress window is
            // WPF): TrialSaver, through Word's stand-in, to the protected PDF in the user's folder.
            ReportGenerationTests.InUserFolder(folder =>
            {
                // A fresh name per run, so the PDF and the temp files checked below cannot match
                // files from an earlier run.
                var name = "Финансовый анализ ООО Ромашка_" + Guid.NewGuid().ToString("N");
                // MaxJsonLength is raised because the pushed text carries base64 PNG data, which
                // can exceed the serializer's default limit.
                var images = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<List<DiagrammImage>>(pushed);
                // The type is looked up by name in ProSaver's assembly and namespace. It is then
                // created with CreateInstance's nonPublic flag, which also accepts a non-public
                // constructor.
                var trialSaver = typeof(ProSaver).Assembly.GetType(typeof(ProSaver).Namespace + ".TrialSaver");
                var saver = Activator.CreateInstance(trialSaver, true);
                // Precounstruct takes the name, the report JSON, the chart images and the report
                // HTML in these positions; the nulls fill its other parameters.
                trialSaver.GetMethod("Precounstruct").Invoke(saver, new object[] { null, null, name, null, ReportJson, images, main[0] });
                trialSaver.GetMethod("SaveReport").Invoke(saver, new object[] { ReportTypes.REPORT });

                ReportGenerationTests.AssertWatermarkedAndEncrypted(Path.Combine(folder, name + ".pdf"));
                // None of the intermediates may stay in the temp folder; each failed check names
                // its file.
                foreach (var intermediate in new[] { name + ".html", name + ".doc", name + ".pdf", "wm.png" })
                    Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), intermediate)), intermediate);
                // Directory.Delete throws when the folder does not exist, so this line also
                // requires the save to have created the _files folder, and it removes the folder
                // with its contents.
                Directory.Delete(Path.Combine(Path.GetTempPath(), name + "_files"), true);
            });
        }
    }
}
