/*
 * Each test writes its input into ShippedDatabase's temporary folder _dir and reads it through an
 * IImportModel with its events subscribed. It then checks the deals' JSON, the listed rows and the
 * errors. The bank statement is read inside a ConfiguredDomain through StatementReader, so the
 * model sees the MimelioUrl setting, and its result returns across the domain boundary as the
 * serializable Reading. Company answers counterparty lookups by writing one JSON file per INN
 * under the server's data folder. The constructor switches the thread to the program's culture,
 * and Dispose restores the one captured at construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GALRIRIX.BLL;
using GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement.model;
using GALRIRIX.ZALTARIX.UI.DealsImport.DealEventArgs;
using GALRIRIX.ZALTARIX.UI.DealsImport.Excel.model;
using GALRIRIX.ZALTARIX.UI.DealsImport.Interfaces;
using Interop.Services.Deals.Models;
using Xunit;

namespace GALRIRIX.Tests.UIImport
{
    // The deals imports of GALRIRIX.ZALTARIX.UI (DealsImportView's models, as the deals page and the card action start them): the bank
    // statement (the 1C exchange .txt in Windows-1251) through ImportBankStatementModel, its counterparties looked up in
    // the data service stand-in (stubs/DataServiceServer) on 127.0.0.1 through the MimelioUrl setting (read in a domain
    // configured for it), then imported into an analysis on a copy of the shipped database (fa.data) in a temporary
    // folder, as the view's import button does; and a workbook made here through ImportExcelModel and the Excel
    // stand-in (stubs/Excel).
    public class DealsImportTests : ShippedDatabase
    {
        /// <summary>
        /// Supplier and Bank get company files. Unknown gets none, so its deal keeps the payer name
        /// from the statement.
        /// </summary>
        const string Supplier = "7736050003", Bank = "7707083893", Unknown = "7702070139";
        /// <summary>
        /// The Mono.Runtime type exists only under Mono; the import test stops early there.
        /// </summary>
        static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        readonly DataServiceServer.Server _server;
        /// <summary>
        /// Captured when the fixture is made, before Locale changes the UI culture and before a
        /// test sets the invariant culture.
        /// </summary>
        readonly CultureInfo _culture = CultureInfo.CurrentCulture, _uiCulture = CultureInfo.CurrentUICulture;

        // The program runs in Russian (Locale); the Excel import reads amounts in the current culture.
        public DealsImportTests()
        {
            _server = new DataServiceServer.Server(Path.Combine(_dir, "data"));
            Locale.Instance.SetCurThreadUICulture();
        }

        public override void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            _server.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Writes what the lookup returns for one INN: a single item with full title, short title
        /// (stitle), OGRN, address and OKVED, as UTF-8 without a byte order mark. The deal's name
        /// is expected in the short form, e.g. "ООО «Поставщик»", not the full title.
        /// </summary>
        void Company(string inn, string title, string okved)
        {
            Directory.CreateDirectory(Path.Combine(_server.DataFolder, inn));
            File.WriteAllText(Path.Combine(_server.DataFolder, inn, "company.json"),
                "{\"status\":true,\"date\":\"2022-01-01\",\"data\":{\"total\":1,\"items\":[{\"ogrn\":\"1027700000001\",\"title\":\"ОБЩЕСТВО С ОГРАНИЧЕННОЙ ОТВЕТСТВЕННОСТЬЮ " + title +
                "\",\"stitle\":\"ООО " + title + "\",\"inn\":\"" + inn + "\",\"addressf\":\"г. Москва, ул. Тверская, 1\",\"okved\":\"" + okved + "\"}]}}",
                new UTF8Encoding(false));
        }

        /// <summary>
        /// Builds one payment document of the exchange text. Callers fill exactly one of received
        /// and written, so Дата is whichever is set. In the tests a written date goes with the
        /// debtor paying, and a received date with the debtor being paid.
        /// </summary>
        static string Payment(string number, string sum, string payer, string payerInn, string recipient, string recipientInn, string received, string written, string purpose)
        {
            return "СекцияДокумент=Платежное поручение\r\nНомер=" + number + "\r\nДата=" + (received + written) + "\r\nСумма=" + sum +
                   "\r\nПлательщикСчет=40702810000000000001\r\nПлательщик=" + payer + "\r\nПлательщикИНН=" + payerInn +
                   "\r\nПолучательСчет=40702810000000000002\r\nПолучатель=" + recipient + "\r\nПолучательИНН=" + recipientInn +
                   "\r\nДатаСписано=" + written + "\r\nДатаПоступило=" + received + "\r\nНазначениеПлатежа=" + purpose + "\r\nКонецДокумента\r\n";
        }

        /// <summary>
        /// The header declares Кодировка=Windows and the file is written in code page 1251 to
        /// match. Each call gets a unique name, and with no documents the statement holds only the
        /// header and the account section.
        /// </summary>
        string Statement(params string[] documents)
        {
            string path = Path.Combine(_dir, "statement-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, "1CClientBankExchange\r\nВерсияФормата=1.02\r\nКодировка=Windows\r\nДатаНачала=01.01.2020\r\nДатаКонца=31.12.2020\r\n" +
                "РасчСчет=40702810000000000001\r\nСекцияРасчСчет\r\nНачальныйОстаток=0.00\r\nКонецРасчСчет\r\n" + string.Concat(documents) + "КонецФайла\r\n",
                Encoding.GetEncoding(1251));
            return path;
        }

        /// <summary>
        /// Subscribes before reading, because the events fire during GetJsonDealsFromFile; deals
        /// stays null unless the success event fires. rows and errors are appended to, not cleared,
        /// so a second read with the same lists adds to them.
        /// </summary>
        static List<Сделки> Read(IImportModel model, string path, out string json, List<DealReadedEventsArgs> rows, List<string> errors)
        {
            List<Сделки> deals = null;
            model.DealHasReaded += (s, e) => rows.Add(e);
            model.DealHasError += (s, e) => errors.Add(e.ErrorMsg);
            model.DealsHasReadedSuccuefull += (s, e) => deals = e.Сделки;
            json = model.GetJsonDealsFromFile(path);
            return deals;
        }

        // What the view gets from reading a file: the deals' JSON, the rows it lists and the errors it logs.
        [Serializable]
        public class Reading
        {
            /// <summary>
            /// Reading is Serializable, so it is copied by value out of the configured domain.
            /// </summary>
            public string Json;
            public List<int> Indexes = new List<int>();
            public List<string> Errors = new List<string>();
        }

        /// <summary>
        /// A MarshalByRefObject, so calls on the instance the domain creates run inside that
        /// domain. Read collects each deal's Index and each error; the success event is not needed,
        /// because the JSON carries the deals.
        /// </summary>
        public class StatementReader : MarshalByRefObject
        {
            public Reading Read(string path)
            {
                var reading = new Reading();
                var model = new ImportBankStatementModel();
                model.DealHasReaded += (s, e) => reading.Indexes.Add(e.Index);
                model.DealHasError += (s, e) => reading.Errors.Add(e.ErrorMsg);
                reading.Json = model.GetJsonDealsFromFile(path);
                return reading;
            }
        }

        /// <summary>
        /// Deserialize&lt;ArrayList&gt; gives each deal as Dictionary&lt;string, object&gt;. Part
        /// returns one named object, and Executions returns the Исполнение array, which comes as an
        /// ArrayList.
        /// </summary>
        static Dictionary<string, object> Part(object deal, string name)
        {
            return (Dictionary<string, object>)((Dictionary<string, object>)deal)[name];
        }

        static IEnumerable<object> Executions(object deal)
        {
            return ((ArrayList)((Dictionary<string, object>)deal)["Исполнение"]).Cast<object>();
        }

        [Fact]
        public void BankStatementGivesOneDealACounterpartyWithItsPaymentsAndIsImportedIntoTheAnalysis()
        {
            // Five payments: 11 pays Supplier 1000.50, 12 takes 300.00 back from Supplier, 13 pays
            // Bank 50.00, 14 pays Supplier 200.00, and 15 receives 70.25 from the unknown INN.
            // They group by counterparty in order of first appearance into three deals: Supplier
            // (11, 12, 14), Bank (13) and Unknown (15).
            Company(Supplier, "«Поставщик»", "46.90");
            Company(Bank, "«Банк»", "64.19");
            string path = Statement(
                Payment("11", "1000.50", "ООО Ромашка", "7700000001", "Поставщик", Supplier, "", "05.02.2020", "Оплата по договору 5"),
                Payment("12", "300.00", "ООО Поставщик", Supplier, "ООО Ромашка", "7700000001", "10.02.2020", "", "Возврат аванса"),
                Payment("13", "50.00", "ООО Ромашка", "7700000001", "Банк", Bank, "", "11.02.2020", "Комиссия банка"),
                Payment("14", "200.00", "ООО Ромашка", "7700000001", "Поставщик", Supplier, "", "12.02.2020", "Оплата по договору 5"),
                Payment("15", "70.25", "ИП Петров", Unknown, "ООО Ромашка", "7700000001", "13.02.2020", "", "Оплата за товар"));
            Reading reading;
            using (var domain = new ConfiguredDomain(_dir, "MimelioUrl", _server.BaseUrl))
                reading = domain.Create<StatementReader>().Read(path);

            Assert.Empty(reading.Errors);
            // Indexes count deals from 1, not payment documents: three deals from five payments.
            Assert.Equal(new[] { 1, 2, 3 }, reading.Indexes);
            var deals = new JavaScriptSerializer().Deserialize<ArrayList>(reading.Json);
            Assert.Equal(new[] { "ООО «Поставщик»", "ООО «Банк»", "ИП Петров" }, deals.Cast<object>().Select(d => Part(d, "Контрагент")["Наименование"]));
            object supplier = deals[0];
            Assert.Equal(Supplier, Part(supplier, "Контрагент")["Инн"]);
            Assert.Equal("1027700000001", Part(supplier, "Контрагент")["ОГРН"]);
            Assert.Equal(new[] { "11", "12", "14" }, Executions(supplier).Select(x => ((Dictionary<string, object>)x)["Номер"]));
            Assert.Equal(new[] { "05.02.2020", "10.02.2020", "12.02.2020" }, Executions(supplier).Select(x => ((Dictionary<string, object>)x)["Дата"]));
            // Приходящие marks money coming to the debtor, which here is only payment 12.
            Assert.Equal(new object[] { false, true, false }, Executions(supplier).Select(x => ((Dictionary<string, object>)x)["Приходящие"]));
            Assert.Equal("Платежное поручение", Part(Executions(supplier).First(), "Дополнительные_поля")["Платежный_документ_название"]);
            // the deal's sum is what went out less what came back; its own date and number are the executions'
            Assert.Equal("900.50", Part(supplier, "Договор")["Сумма"]);
            Assert.Equal(string.Empty, Part(supplier, "Договор")["Номер"]);
            // Supplier both received and paid money, so it is marked both supplier and consumer.
            Assert.Equal(true, Part(supplier, "Контрагент")["Поставщик"]);
            Assert.Equal(true, Part(supplier, "Контрагент")["Потребитель"]);
            // a bank is neither supplier nor consumer; a counterparty the service does not know keeps the statement's name
            Assert.Equal(true, Part(deals[1], "Контрагент")["ЯвляетсяБанком"]);
            Assert.Equal(false, Part(deals[1], "Контрагент")["Поставщик"]);
            Assert.Equal("70.25", Part(deals[2], "Договор")["Сумма"]);
            // Unknown only paid the debtor, so it is a consumer only.
            Assert.Equal(true, Part(deals[2], "Контрагент")["Потребитель"]);
            Assert.Equal(false, Part(deals[2], "Контрагент")["Поставщик"]);

            // as DealsImportView's import button: the read deals go into the analysis
            Home home = Start();
            var party = new CParty("ООО Ромашка") { INN = "7700000001", BalanceOption = home.BalanceOptionsFacade.GetByName("Полный") };
            home.PartyFacade.Save(party);
            var fa = new CFinAnalysis { Deptor = party, Name = "Анализ 2020", FactorUnit = FactorUnits.RUR_1K, Step = FinAnalysisSteps.Year, StartDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2020, 12, 31) };
            home.FinAnalizFacade.Save(fa);
            var fabric = new BankrupsyJsonFabric(new BankrupsyReportArgs(fa, new FinAnalysisVariables(), home.PeriodFacade.GetByFinAnalysis(fa)));
            var messages = new List<string>();
            fabric.DealsHasSuccessfullImportedToDataBase += (s, e) => messages.Add(e.Message);
            // Takes the JSON string the view got from the read, not the Сделки list; the message
            // reports the number of deals, 3.
            fabric.ImportDeals(reading.Json);

            Assert.Equal("Количество импортированных в базу сделок: 3", messages.Single());
            // Mono's JavaScriptSerializer binds no member with a non-ASCII name: the deals read back empty there before
            // they are stored, so what is stored can only be seen on .NET Framework.
            if (IsMono) return;
            // The analysis is read again by Id after the session reload, so the checks look at
            // what was stored.
            home.ReloadMainSession();
            string stored = home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id).BankrupsyJson;
            Assert.Contains("\"Сумма\":\"900.50\"", stored);
            Assert.Contains("\"Номер\":\"14\"", stored);
        }

        [Fact]
        public void StatementWithoutDocumentsGivesNoDeals()
        {
            var rows = new List<DealReadedEventsArgs>();
            var errors = new List<string>();

            // With no documents the success event still fires, with an empty list rather than
            // null, and the JSON is "[]".
            List<Сделки> deals = Read(new ImportBankStatementModel(), Statement(), out string json, rows, errors);

            Assert.Empty(deals);
            Assert.Empty(rows);
            Assert.Empty(errors);
            Assert.Equal("[]", json);
        }

        /// <summary>
        /// An inline string keeps the text in the cell itself, so the workbook needs no shared
        /// strings part.
        /// </summary>
        static Cell Text(string reference, string text)
        {
            return new Cell { CellReference = reference, DataType = CellValues.InlineString, InlineString = new InlineString(new Text(text)) };
        }

        /// <summary>
        /// Without a DataType the cell is read as a number.
        /// </summary>
        static Cell Number(string reference, string value)
        {
            return new Cell { CellReference = reference, CellValue = new CellValue(value) };
        }

        // A workbook laid out as the import template: three heading rows, then one deal a row in columns A..L.
        string Workbook(params Row[] rows)
        {
            // The file name is always the same, so each workbook a test writes overwrites the
            // last. Row 2 is left out, so data begins at row 4 after rows 1 and 3.
            string path = Path.Combine(_dir, "deals.xlsx");
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                // style 1 is Excel's built-in date format (14), as a date typed into a cell gets it
                workbook.AddNewPart<WorkbookStylesPart>().Stylesheet = new Stylesheet(
                    new CellFormats(new CellFormat(), new CellFormat { NumberFormatId = 14, ApplyNumberFormat = true }));
                var sheet = workbook.AddNewPart<WorksheetPart>();
                var data = new SheetData(new Row(Text("A1", "Импорт сделок")) { RowIndex = 1 }, new Row(Text("A3", "Наименование")) { RowIndex = 3 });
                data.Append(rows);
                sheet.Worksheet = new Worksheet(data);
                workbook.Workbook.AppendChild(new Sheets(new Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Сделки" }));
            }
            return path;
        }

        [Fact]
        public void WorkbookRowsFromTheFourthBecomeDeals()
        {
            string path = Workbook(
                new Row(Text("A4", "ООО Поставщик"), Text("B4", Supplier), Text("C4", "1027700000001"), Text("D4", "г. Москва"),
                        Text("E4", "Договор поставки"), Text("F4", "15"), Text("G4", "01.02.2020"), Number("H4", "1234.567"),
                        Text("I4", "Поставка товара"), Text("J4", "цена ниже рыночной"), Text("K4", "подробно"), Text("L4", "Да")) { RowIndex = 4 },
                new Row(Text("A5", "ООО Покупатель"), Text("B5", Bank), new Cell { CellReference = "G5", CellValue = new CellValue("43871"), StyleIndex = 1 },
                        Number("H5", "200"), Text("L5", "нет")) { RowIndex = 5 });
            var rows = new List<DealReadedEventsArgs>();
            var errors = new List<string>();

            List<Сделки> deals = Read(new ImportExcelModel(), path, out string json, rows, errors);

            Assert.Empty(errors);
            Assert.Equal(2, deals.Count);
            Сделки first = deals[0];
            Assert.Equal("ООО Поставщик", first.Контрагент.Наименование);
            Assert.Equal(Supplier, first.Контрагент.Инн);
            Assert.Equal("1027700000001", first.Контрагент.ОГРН);
            Assert.Equal("Договор поставки", first.Договор.Название);
            Assert.Equal("15", first.Договор.Номер);
            Assert.Equal("01.02.2020", first.Договор.Дата);
            // 1234.567 is rounded to two places: 1234.57.
            Assert.Equal("1234.57", first.Договор.Сумма);
            Assert.Equal("Поставка товара", first.Договор.Предмет);
            Assert.Equal("цена ниже рыночной", first.КраткийКоммент);
            // "Да" makes the deal suspicious; "нет" in row 5 does not.
            Assert.True(first.Подозрительная);
            Assert.False(deals[1].Подозрительная);
            Assert.Equal("200", deals[1].Договор.Сумма);
            Assert.Equal("10.02.2020", deals[1].Договор.Дата);   // a date cell, stored as a number in a date format
            Assert.Equal(new[] { "ООО Поставщик", "ООО Покупатель" }, rows.Select(r => r.Name));
            // One row event per deal, numbered from 1 and named after column A.
            Assert.Equal(new[] { 1, 2 }, rows.Select(r => r.Index));
            Assert.Contains("\"Сумма\":\"1234.57\"", json);
            // The read runs on a worker thread, which has the machine's culture rather than the program's.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // The lists still hold the first read's entries, so only the amount is checked; under
            // the invariant culture it still comes out with a period.
            Assert.Equal("1234.57", Read(new ImportExcelModel(), path, out json, rows, errors)[0].Договор.Сумма);
        }
    }
}
