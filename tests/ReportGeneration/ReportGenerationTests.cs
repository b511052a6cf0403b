/*
 * Checks the report side of the program from the outside. A PrimaryDataReport is serialized
 * through FAReport and read back with JavaScriptSerializer as nested dictionaries and arrays.
 * ExtrapolationFA's forecast is traced on small series, and DeliberateBankruptcyOutputs is checked
 * with last values on either side of its thresholds. A two-page PDF made with iTextSharp goes
 * through the trial watermark and encryption, with the Public environment variable pointed at a
 * temporary folder and restored in finally. InUserFolder and AssertWatermarkedAndEncrypted are
 * internal static, so other test classes of the assembly can use them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using GALRIRIX.ReportGeneration;
using GALRIRIX.ReportGeneration.Domain;
using GALRIRIX.ReportGeneration.Math;
using GALRIRIX.ReportGeneration.Utils;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace GALRIRIX.Tests.ReportGeneration
{
    public class ReportGenerationTests
    {
        /// <summary>
        /// Builds one dated value of a series in the shape GetGraph and GetOutputByFactorName take,
        /// so expected series can be written inline and compared element by element.
        /// </summary>
        static KeyValuePair<DateTime, decimal> Point(int year, int month, int day, decimal value)
        {
            return new KeyValuePair<DateTime, decimal>(new DateTime(year, month, day), value);
        }

        /// <summary>
        /// DeserializeObject gives JSON objects as Dictionary&lt;string, object&gt;, arrays as
        /// object[] and numbers as int or decimal. Each object node is cast through here, arrays
        /// are cast to object[], and numbers whose type may vary are read with Convert.ToDecimal.
        /// </summary>
        static Dictionary<string, object> Obj(object value) => (Dictionary<string, object>)value;

        // The print command's path: the prepared data, completed with the mass objects and the
        // deals, goes through GenerateJsonOnly and GetJsonForTemplate to the report page.
        [Fact]
        public void FaReportJsonCarriesPeriodsValuesTablesAndConclusions()
        {
            // Three year ends; period i gets account 1600 at 1000 + 100·i (1000, 1100, 1200) and
            // КТЛ at 1.5 − 0.25·i (1.5, 1.25, 1.0), the values checked in the JSON.
            var dates = new[] { new DateTime(2019, 12, 31), new DateTime(2020, 12, 31), new DateTime(2021, 12, 31) };
            var data = new PrimaryDataReport();
            data.Insolvent.Name = "ООО \"Ромашка\"";
            data.Options.Units = "тыс. руб.";
            // The enum goes into the JSON as its number, hence the (int) cast in the check below.
            data.Options.TableOfBalance.TypeTable = TypeTable.Detailed;
            data.Options.ShowColumnWithDeflectionBetweenPeriods = true;
            data.Goals.Output1 = "Вывод о платежеспособности";
            var ktl = new CalculatedParameter { Conclusion = "КТЛ ниже нормы" };
            for (int i = 0; i < dates.Length; i++)
            {
                data.PrimaryBalanses.Add(new PrimaryBalanse
                {
                    Date = dates[i].ToShortDateString(),
                    Accounts = { new Account { Code = 1600, Value = 1000m + 100m * i } }
                });
                // These doubles are exact in binary, so Convert.ToDecimal gives back exactly 1.5,
                // 1.25 and 1 in the comparison with decimals below.
                ktl.Values.Add(new CalculatedValue { Date = dates[i].ToShortDateString(), Value = 1.5 - 0.25 * i });
            }
            // Stored in CalculatedParameters, the parameter is expected back under PureParameters
            // in the JSON, keyed by the same name.
            data.CalculatedParameters.Add("КТЛ", ktl);
            // In yearly mode the graph holds the last actual point and one forecast a year on:
            // mean 110 plus mean step 10 gives 120 at 31.12.2022, so the JSON array has two
            // entries.
            data.BreakEvenComposes.RevenuePrediction = ExtrapolationFA.GetGraph(dates.Select((d, i) => new KeyValuePair<DateTime, decimal>(d, 100m + 10m * i)), true);
            data.RecoveryOrLossFactorSolvency = new RecoveryOrLossFactorSolvencyModel
            {
                IsFactorRecovery = true,
                Values = dates.Select(d => new KeyValuePair<string, decimal>(d.ToShortDateString(), 0.4m)),
                ValueForLastPeriod = 0.4m,
                Conclusion = "Восстановление платежеспособности невозможно"
            };
            // Both strings are carried as strings, not parsed: the checks compare them verbatim,
            // the first under the key AmaObjectsJson.
            data.AmaObjectJson = "[{\"Name\":\"Склад\"}]";
            data.DealsJson = "{\"Сделки\":[]}";

            string json;
            // GenerateJsonOnly fills the report from the data, and GetJsonForTemplate then returns
            // its JSON; both run before the report is disposed.
            using (var report = new FAReport())
            {
                report.GenerateJsonOnly(data);
                json = report.GetJsonForTemplate();
            }

            var root = Obj(new JavaScriptSerializer().DeserializeObject(json));
            Assert.Equal("ООО \"Ромашка\"", Obj(root["Insolvent"])["Name"]);
            Assert.Equal("Вывод о платежеспособности", Obj(root["Goals"])["Output1"]);
            var options = Obj(root["Options"]);
            Assert.Equal(true, options["ShowColumnWithDeflectionBetweenPeriods"]);
            Assert.Equal((int)TypeTable.Detailed, Obj(options["TableOfBalance"])["TypeTable"]);

            var balances = (object[])root["PrimaryBalances"];
            Assert.Equal(3, balances.Length);
            // The third period (i = 2): its only account holds 1000 + 100·2 = 1200. The code is
            // compared with an int because small whole numbers deserialize as int.
            var lastAccount = Obj(((object[])Obj(balances[2])["Accounts"])[0]);
            Assert.Equal(1600, lastAccount["Code"]);
            Assert.Equal(1200m, Convert.ToDecimal(lastAccount["Value"]));

            var ktlJson = Obj(Obj(root["PureParameters"])["КТЛ"]);
            Assert.Equal("КТЛ ниже нормы", ktlJson["Conclusion"]);
            Assert.Equal(new[] { 1.5m, 1.25m, 1m }, ((object[])ktlJson["Values"]).Select(v => Convert.ToDecimal(Obj(v)["Value"])));

            Assert.Equal(2, ((object[])Obj(root["BreakEvenComposes"])["RevenuePrediction"]).Length);
            var solvency = Obj(root["RecoveryOrLossFactorSolvency"]);
            Assert.Equal("Восстановление платежеспособности невозможно", solvency["Conclusion"]);
            Assert.Equal(3, ((object[])solvency["Values"]).Length);
            // With the recovery model set, the JSON is also expected to carry
            // UseRecoveryOrLossFactorSolvency as true.
            Assert.Equal(true, root["UseRecoveryOrLossFactorSolvency"]);
            Assert.Equal(data.AmaObjectJson, root["AmaObjectsJson"]);
            Assert.Equal(data.DealsJson, root["DealsJson"]);
        }

        [Fact]
        public void BreakEvenForecastAddsTheMeanStepToTheSeriesMean()
        {
            // Quarter ends with values 2, 4, 9, so the steps are 2 and 5. Quarterly forecasts move
            // three months from the last date and keep day 30 (30.09 → 30.12 → 30.03). Each adds
            // the mean step to the previous value: 5 + 3.5 = 8.5, then 8.5 + 3.5 = 12.
            var series = new[] { Point(2020, 3, 31, 2m), Point(2020, 6, 30, 4m), Point(2020, 9, 30, 9m) };

            // The last actual point comes first; mean 5, mean step 3.5.
            Assert.Equal(new[] { Point(2020, 9, 30, 9m), Point(2020, 12, 30, 8.5m), Point(2021, 3, 30, 12m) },
                ExtrapolationFA.GetGraph(series, false).ToArray());
            // Yearly mode gives a single forecast twelve months after the last date, with the same
            // first value, 8.5.
            Assert.Equal(new[] { Point(2020, 9, 30, 9m), Point(2021, 9, 30, 8.5m) },
                ExtrapolationFA.GetGraph(series, true).ToArray());
        }

        [Fact]
        public void BreakEvenForecastOfOnePeriodThrowsWhenRead()
        {
            // One period leaves no step between neighbouring points to average, yet building the
            // graph succeeds; only enumerating it throws.
            var graph = ExtrapolationFA.GetGraph(new[] { Point(2020, 12, 31, 5m) }, true);

            // The graph is lazy: it fails where it is read (the report JSON), not where it is made.
            Assert.Throws<InvalidOperationException>(() => graph.ToList());
        }

        /// <summary>
        /// The first two points are fixed at 0.9 and 0.95, and each row's last value sits on one
        /// side of its factor's threshold. Rows with a last value above 0.95 expect "роста", those
        /// below expect "снижения".
        /// </summary>
        [Theory]
        [InlineData("КТЛ", 1.25, "о достаточности у Должника", "роста")]
        [InlineData("КТЛ", 0.75, "о нехватке у Должника", "снижения")]
        [InlineData("ПООДеА", 1.0, "о достаточной степени", "роста")]
        [InlineData("ПООДеА", 0.5, "о недостаточной степени", "снижения")]
        [InlineData("СПпТО", 0.5, "этот показатель снизился", "снижения")]
        public void DeliberateBankruptcyConclusionFollowsTheLastValueAgainstItsThreshold(string factor, double last, string conclusion, string trend)
        {
            // Attribute arguments cannot be decimal in C#, so the last value comes in as double
            // and is cast here.
            var values = new[] { Point(2020, 3, 31, 0.9m), Point(2020, 6, 30, 0.95m), Point(2020, 9, 30, (decimal)last) };

            var output = DeliberateBankruptcyOutputs.GetOutputByFactorName(factor, values);

            Assert.Contains(conclusion, output.Conclusion);
            // AverageRate must open with "Средний темп", the trend word and a space; Conclusion is
            // checked only by substring.
            Assert.StartsWith("Средний темп " + trend + " ", output.AverageRate);
        }

        // The trial path after Word's PDF export: watermark under every page, then encryption
        // into the user's folder, with the "_t" suffix dropped and the unprotected copy deleted.
        [Fact]
        public void TrialPdfIsWatermarkedEncryptedAndNotPrintable()
        {
            // A fresh folder per run holds both the source PDF and, through the redirected Public
            // variable, the user folder the encrypted report is moved to.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            // The old value is kept so finally can put it back; the variable changes for this
            // process only.
            var oldPublic = Environment.GetEnvironmentVariable("Public");
            Environment.SetEnvironmentVariable("Public", Path.Combine(dir, "Public"));
            // The watermark image is made before the try and deleted in finally, after both
            // reports are produced.
            var watermark = ImageUtils.GetWatermarkPath();
            try
            {
                // The "_t" name marks the unprotected intermediate: the result is expected without
                // the suffix, and this file is expected to be gone.
                var pdf = Path.Combine(dir, "Отчет_t.pdf");
                // Each call writes a fresh text-only PDF, so any image found on a page afterwards
                // comes from the watermark. The watermarked path is handed to encryption, which
                // returns the final path.
                Func<string> report = () =>
                {
                    using (var stream = new FileStream(pdf, FileMode.Create))
                    {
                        var document = new Document();
                        PdfWriter.GetInstance(document, stream);
                        document.Open();
                        document.Add(new Paragraph("Page 1"));
                        document.NewPage();
                        document.Add(new Paragraph("Page 2"));
                        document.Close();
                    }
                    return PdfUtils.EncryptPdfAndGetPath(PdfUtils.GetWattermarkedPdfPath(pdf, watermark));
                };

                // The same report made twice: the second replaces the first.
                report();
                // The destination already exists from the first call; the second call must still
                // return the same path with a valid two-page file.
                var result = report();

                Assert.Equal(Path.Combine(dir, "Public", "Documents", "Ixralio Финанализ", "Отчет.pdf"), result);
                Assert.False(File.Exists(pdf));
                Assert.Equal(2, AssertWatermarkedAndEncrypted(result));
            }
            finally
            {
                // Cleanup runs even when an assertion fails: the image first, then the variable,
                // then the whole temporary tree.
                ImageUtils.DeleteWatermarkImageAfterGeneration(watermark);
                Environment.SetEnvironmentVariable("Public", oldPublic);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Runs a trial save with %Public% in a temporary folder, handing it the user's folder of the
        /// reports there (Public\Documents\Ixralio Финанализ).
        /// </summary>
        internal static void InUserFolder(Action<string> save)
        {
            // The folder is neither created here nor assumed to exist: save creates what it needs,
            // and cleanup deletes only what exists. The variable is restored even when save
            // throws.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var oldPublic = Environment.GetEnvironmentVariable("Public");
            Environment.SetEnvironmentVariable("Public", Path.Combine(dir, "Public"));
            try
            {
                save(Path.Combine(dir, "Public", "Documents", "Ixralio Финанализ"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("Public", oldPublic);
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        /// <summary>The trial PDF: encrypted, for screen readers only, a watermark picture under each page. Gives the page count.</summary>
        internal static int AssertWatermarkedAndEncrypted(string pdf)
        {
            // The reader is closed in finally, so a failed assertion still releases the file.
            var reader = new PdfReader(pdf);
            try
            {
                Assert.True(reader.IsEncrypted());
                // Permission bits: printing and copying must be off, screen-reader access on.
                Assert.False(PdfEncryptor.IsPrintingAllowed(reader.Permissions));
                Assert.False(PdfEncryptor.IsCopyAllowed(reader.Permissions));
                Assert.True(PdfEncryptor.IsScreenReadersAllowed(reader.Permissions));
                for (int page = 1; page <= reader.NumberOfPages; page++)
                {
                    // Each page's /Resources /XObject dictionary must hold at least one XObject
                    // whose /Subtype is /Image; GetPdfObject resolves the indirect reference to
                    // the object's own dictionary.
                    var xObjects = reader.GetPageN(page).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
                    Assert.Contains(xObjects.Keys.Cast<PdfName>(),
                        key => PdfName.Image.Equals(((PdfDictionary)PdfReader.GetPdfObject(xObjects.Get(key))).Get(PdfName.Subtype)));
                }
                // Callers compare this with the number of pages they wrote.
                return reader.NumberOfPages;
            }
            finally
            {
                reader.Close();
            }
        }
    }
}
