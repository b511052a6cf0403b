/*
 * Loads the deals HTML page in PageHarness, with Fake as the host object and Driver as the click
 * script, and gets back every host call with its arguments plus the final DOM. The test checks the
 * three saves, the deals report, the counterparties report and the negative conclusion shown on
 * the page. It then passes both reports to TrialDocumentWriter inside a user folder. Finally it
 * checks that each report gives one watermarked, encrypted PDF and that no intermediate files stay
 * in the temp folder.
 */
using System.IO;
using System.Linq;
using GALRIRIX.Tests.ReportGeneration;
using Interop.Services.Deals.ReportGenerator;
using Xunit;

namespace GALRIRIX.Tests.Html
{
    public class DealsPageTests
    {
        // BankrupsyModel as BankrupsyJsonFabric.TransformModel serializes it, with two deals.
        const string ModelJson = @"{""highlightReplacement"":false,
 ""АУ"":{""Имя"":""Иванов И. И."",""НомерОпределения"":"""",""ДатаУтверждения"":""""},
 ""Суд"":{""Наименование"":""Арбитражный суд города Москвы"",""Адрес"":""""},""СРО"":{""Наименование"":"""",""Адрес"":""""},
 ""CоставлениеЗаключения"":{""Место"":""Москва"",""Дата"":""01.02.2020""},
 ""ДелоОБанкротстве"":{""ДатаВынесРешения"":"""",""Номер"":""А40-1/2020""},
 ""Должник"":{""Наименование"":""ООО Ромашка"",""Адрес"":""Москва"",""ИНН"":""7707083893"",""ОКПО"":""""},
 ""ЕдиничныйПериод"":[{""ОтчетнаяДата"":""31.12.2018"",""КАБЛ"":0.2,""КТЛ"":1.5,""ПОД"":1.1,""СПТО"":3},
   {""ОтчетнаяДата"":""31.12.2019"",""КАБЛ"":0.1,""КТЛ"":1.2,""ПОД"":0.9,""СПТО"":5}],
 ""Сделки"":[
  {""Контрагент"":{""Наименование"":""ООО Василек"",""Инн"":""7701000001"",""Анализ"":null},""Договор"":{""Номер"":""1"",""Дата"":""01.03.2019"",""Сумма"":""100"",""Предмет"":""Поставка""},
   ""КраткийКоммент"":"""",""ПрилагаемыеДокументы"":[],""Подозрительная"":false,""ПодробныйАнализ"":"""",""Исполнение"":[],""Приходящие"":false},
  {""Контрагент"":{""Наименование"":""ООО Лютик"",""Инн"":""7701000002"",""Анализ"":null},""Договор"":{""Номер"":""2"",""Дата"":""01.04.2019"",""Сумма"":""5000"",""Предмет"":""Продажа склада""},
   ""КраткийКоммент"":"""",""ПрилагаемыеДокументы"":[],""Подозрительная"":false,""ПодробныйАнализ"":""Цена ниже рыночной"",""Исполнение"":[],""Приходящие"":true}],
 ""ПериодИсследования"":{""Начало"":""01.01.2018"",""Конец"":""31.12.2019""},""РазмерЕдиничногоПериода"":""Year"",
 ""ПризнакиПред"":{""key"":-1,""val"":""Вывод по преднамеренному банкротству не сделан""},
 ""ПризнакиФикт"":{""key"":-1,""val"":""Вывод по фиктивному банкротству не сделан""},""Задолженность"":1500,""Unit"":""RUR_1K""}";

        /// <summary>
        /// Used in three places: as the host's stored conclusion, as the first counterparty's
        /// analysis summary in the fake batch analysis, and in the page and report text expected
        /// below.
        /// </summary>
        const string Negative = "Между контрагентом и предприятием выявлены признаки аффилированности.";

        // Every public member of BankrupsyWebFormController (GALRIRIX.ZALTARIX.UI); a call to anything else fails the page.
        // The batch analysis answers like the controller: the deals back, each counterparty with its analysis.
        static readonly string Fake = @"{
  GetContent: " + ReportPageTests.Json(ModelJson) + @",
  SaveReportToDb: undefined, Trace: undefined, GenerateDealsReport: undefined, GenerateAnalysisCounterpartysReport: undefined,
  ImportFromBankStatements: '', AddDocumentDeal: '{}', OpenDocumentDeal: undefined, IsHasTechSupport: true,
  OpenExternalLink: undefined, DatamartExportDeals: undefined, 'Analysis\u0421ounterparty': '{}',
  GetNegativeConclusions: '{""AffiliationConclusion"":""" + Negative + @"""}',
  'Analysis\u0421ounterpartys': function (deals) {
    var list = JSON.parse(deals);
    list.forEach(function (d, i) { d.Контрагент.Анализ = { Аффилированный: i === 0, Недобросовестный: false, ОКВЭД: '47.11',
      РасшифровкаОКВЭД: '', АналитическоеРезюме: i === 0 ? '" + Negative + @"' : '' }; });
    return JSON.stringify({ Сделки: list, КоличествоСделок: 1, КоличествоКонтрагентов: 1 });
  } }";

        // The user marks the second deal suspicious, asks for the deals report, checks all counterparties
        // and asks for their report; then the window closes.
        const string Driver = @"
document.querySelector('input[data-act=suspicious][data-i=""1""]').click();
document.querySelector('button[data-act=""report-deals""]').click();
document.querySelector('button[data-act=""check-all""]').click();
document.querySelector('button[data-act=""report-counterparties""]').click();
SaveJsonToDataBase();";

        [Fact]
        public void MarksADealSuspiciousSavesItAndWritesTheReports()
        {
            var run = PageHarness.Run("Deals/index-fa.html", Fake, Driver);
            // The calls are kept in the order the page made them, so the saves below come in the
            // order the driver caused them.
            var calls = run.Calls;

            Assert.DoesNotContain(calls, c => c.Name == "__error" || c.Name == "Trace");
            var saves = calls.Where(c => c.Name == "SaveReportToDb").Select(c => c.Args[0]).ToList();
            Assert.Equal(3, saves.Count); // the mark, the analysis, the closing window
            // Splitting the first save at each "Контрагент": key gives the text before the deals,
            // then one piece per deal in order. So deals[1] is the first deal and deals[2] is the
            // second, the one the driver marked.
            var deals = saves[0].Split(new[] { "\"Контрагент\":" }, System.StringSplitOptions.None);
            Assert.Contains("\"Подозрительная\":false", deals[1]);
            Assert.Contains("\"Подозрительная\":true", deals[2]);
            Assert.Contains("\"CоставлениеЗаключения\":{\"Место\":\"Москва\"", saves[0]); // the rest of the model kept

            var report = calls.Single(c => c.Name == "GenerateDealsReport").Args[0];
            Assert.Contains("<img id=\"gma\" />", report);
            Assert.Contains("<img id=\"prirost\" />", report);
            // Traced from the model: КАБЛ falls from 0.2 to 0.1, and (0.1 - 0.2) / 0.2 × 100 =
            // -50. The row therefore shows 0,10 with -50,00 in brackets, written with decimal
            // commas.
            Assert.Contains("0,10 (-50,00)", report); // КАбЛ growth
            // The report describes only the suspicious deal, headed with its position in the list,
            // 2; the unmarked first deal gets no heading.
            Assert.Contains("<h2>2. ООО Лютик</h2>", report);
            Assert.Contains("Цена ниже рыночной", report);
            Assert.DoesNotContain("<h2>1. ООО Василек</h2>", report);

            // The second save carries the analysis that the fake function attached, where index 0,
            // the first counterparty, is marked affiliated.
            Assert.Contains("\"Аффилированный\":true", saves[1]);
            Assert.Contains("<div class=\"neg\">" + Negative + "</div>", run.Dom);
            var counterparties = calls.Single(c => c.Name == "GenerateAnalysisCounterpartysReport").Args[0];
            // The fake returns the activity code 47.11 with an empty decoding, which leaves a
            // trailing space in that cell.
            Assert.Contains("<td>ООО Василек</td><td>7701000001</td><td>47.11 </td><td class=\"num\">1</td><td class=\"num\">0</td><td>да</td>", counterparties);
            Assert.Contains("<p>" + Negative + "</p>", counterparties);

            // The trial build's writer of each report, as the controller's worker runs it (its reminder and progress
            // windows are WPF): through Word's stand-in to the protected PDF in the user's folder.
            ReportGenerationTests.InUserFolder(folder =>
            {
                // Each writer gets the report HTML, the debtor name and a ReportType; the name
                // reappears with its space removed in the file prefixes checked below.
                new TrialDocumentWriter(report, "ООО Ромашка", ReportType.куб).GenerateReport();
                new TrialDocumentWriter(counterparties, "ООО Ромашка", ReportType.аффилированность).GenerateReport();

                foreach (var prefix in new[] { "Заключение_о_сделках_ОООРомашка-", "Анализ_контрагентов_ОООРомашка-" })
                {
                    // Single requires exactly one matching PDF for each report.
                    var pdf = Directory.GetFiles(folder, prefix + "*.pdf").Single();
                    ReportGenerationTests.AssertWatermarkedAndEncrypted(pdf);
                    // The writer's intermediate files in the temp folder share the PDF's base
                    // name, and both the bare name and the .pdf one must be gone afterwards.
                    var html = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(pdf));
                    Assert.False(File.Exists(html));
                    Assert.False(File.Exists(html + ".pdf"));
                }
                // wm.png must not be left in the temp folder either.
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "wm.png")));
            });
        }
    }
}
