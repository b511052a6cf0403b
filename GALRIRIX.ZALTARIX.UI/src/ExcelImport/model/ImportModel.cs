/*
 * Turns the first worksheet of an xlsx file into a list of Сделки and serialises it with
 * JavaScriptSerializer, driving Excel through COM interop. GetDealsJsonGetDealsFromExcelFile opens
 * Excel and the workbook into fields, reads rows, serialises, and always calls the release step.
 * During the read, DealHasReaded fires once per row, DealHasError fires for each cell whose
 * conversion throws, and DealsHasReadedSuccuefull fires once with the full list. Columns 1 to 12
 * map to fixed fields of the deal, with date, amount and suspicion flag converted by helper
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using log4net;
using Excel = Microsoft.Office.Interop.Excel;
using Interop.Services.Deals.Models;
using System.IO;
using System.Globalization;

namespace GALRIRIX.ZALTARIX.UI.ExcelImport.model
{
    /// <summary>
    /// One instance per read row, sent to listeners as a display item. Index is the 1-based
    /// position among data rows, not the sheet row number.
    /// </summary>
    public class DealReadedEventsArgs
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Inn { get; set; }
        public string Amount { get; set; }
        public string Subject { get; set; }
        public bool IsForImport { get; set; }
        public Сделки Сделка { get; set; }

        public DealReadedEventsArgs(int index, string name, string inn, string amount, string subject, bool isForImport)
        {
            Index = index;
            Name = name;
            Inn = inn;
            Amount = amount;
            Subject = subject;
            IsForImport = isForImport;
        }
    }

    public class DealsReadingErrorEventsArgs
    {
        public string ErrorMsg { get; set; }

        public DealsReadingErrorEventsArgs(string errorMsg)
        {
            ErrorMsg = errorMsg;
        }
    }

    public class DealsReadingHasCompleteEventsArgs
    {
        public List<Сделки> Сделки { get; set; }
        public DealsReadingHasCompleteEventsArgs(List<Сделки> сделки)
        {
            Сделки = сделки;
        }
    }

    /// <summary>
    /// The Excel fields are shared by PrepareExcelFile, ReadExcelFile and ReleaseExcelObjects and
    /// are valid only between the open and release steps of one call.
    /// </summary>
    public class ImportModel
    {
        private string _pathToFile;
        private Excel.Worksheet _worksheet;
        private Excel.Application _excel;
        private Excel.Workbook _xlWorkBook;
        private string _jsonContent;
        private ILog _log = LogManager.GetLogger(typeof (ImportModel));

        public delegate void DealHasReadedEventHandler(object sender, DealReadedEventsArgs e);

        public event DealHasReadedEventHandler DealHasReaded;

        public delegate void DealsReadingHasCompleteEventHandler(object sender, DealsReadingHasCompleteEventsArgs e);

        public event DealsReadingHasCompleteEventHandler DealsHasReadedSuccuefull;

        public delegate void DealsReadingHasErrorEventHandler(object sender, DealsReadingErrorEventsArgs e);

        public event DealsReadingHasErrorEventHandler DealHasError;  


        /// <summary>
        /// Steps run in a fixed order: open, read, serialise, release. The release step runs even
        /// if reading throws.
        /// </summary>
        public string GetDealsJsonGetDealsFromExcelFile(string pathToExcelFile)
        {
            _pathToFile = pathToExcelFile;

            try
            {
                PrepareExcelFile();
                ParseDealsObjectsToJson(ReadExcelFile());
            }
            finally
            {
                // Releases the COM references so the Excel process can exit even when reading or
                // serialising fails.
                ReleaseExcelObjects();
            }

            // Only reached when nothing threw; an exception propagates to the caller after
            // release.
            return _jsonContent;
        }

        /// <summary>
        /// Инициализация excel объекта
        /// </summary>
        private void PrepareExcelFile()
        {
            // Path.Combine returns an absolute path unchanged, so a dialog-chosen path is used as
            // is and a relative path resolves against the current directory.
            var path = System.IO.Path.Combine(Directory.GetCurrentDirectory(), _pathToFile);                       
            _excel = new Excel.ApplicationClass();
            _xlWorkBook = _excel.Workbooks.Open(path, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            // Excel collections are 1-based, so index 1 is the first worksheet.
            _worksheet = (Excel.Worksheet)_xlWorkBook.Worksheets[1];
        }

        private void ReleaseExcelObjects()
        {
            // The workbook is closed with true for the save-changes argument before Excel quits.
            _xlWorkBook.Close(true, null, null);
            _excel.Quit();

            Marshal.ReleaseComObject(_worksheet);
            Marshal.ReleaseComObject(_xlWorkBook);
            Marshal.ReleaseComObject(_excel);
        }

        private void ParseDealsObjectsToJson(List<Сделки> сделки)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            _jsonContent = js.Serialize(сделки);
        }

        private List<Сделки> ReadExcelFile()
        {
            // Row and column counts come from UsedRange, so trailing empty rows and columns
            // outside it are not read.
            var range = _worksheet.UsedRange;
            int rows = range.Rows.Count;
            int cols = range.Columns.Count;
            // Rows 1 to 3 are skipped as header rows. Example: a used range of 10 rows reads rows
            // 4 to 10, giving 7 deals numbered 1 to 7.
            int rowStart = 4;
            int string_number = 1;
            List<Сделки> listSdelki = new List<Сделки>();
            _log.Info("Начинаю процесс чтения xlsx");

            for (int i = rowStart; i <= rows; i++)
            {
                // Defaults ensure a row with missing cells still yields a deal with non-null
                // nested objects and empty strings.
                Сделки сделка = new Сделки()
                                {
                                    Контрагент = new Контрагент(),
                                    Договор = new Договор(),
                                    Подозрительная = false,
                                    ПодробныйАнализ = string.Empty,
                                    ПрилагаемыеДокументы = new List<ПрилагаемыеДокументы>(),
                                    КраткийКоммент = string.Empty,
                                };

                for (int j = 1; j <= cols; j++)
                {
                    // Empty cells give an empty string, so the converters never receive null.
                    object tempVal = ((Excel.Range)range.Cells[i, j]).Value;
                    var val = tempVal != null ? tempVal.ToString() : string.Empty;

                    // The catch is per cell, so one bad value raises DealHasError and the rest of
                    // the row is still read; the deal keeps its default for that field.
                    try
                    {
                        // Columns past 12 match no case and are ignored.
                        switch (j)
                        {
                            case 1:
                                сделка.Контрагент.Наименование = val;
                                break;
                            case 2:
                                сделка.Контрагент.Инн = val;
                                break;
                            case 3:
                                сделка.Контрагент.ОГРН = val;
                                break;
                            case 4:
                                сделка.Контрагент.Адрес = val;
                                break;
                            case 5:
                                сделка.Договор.Название = val;
                                break;
                            case 6:
                                сделка.Договор.Номер = val;
                                break;
                            case 7:
                                сделка.Договор.Дата = FormatDate(val);
                                break;
                            case 8:
                                сделка.Договор.Сумма = FormatAmount(val);
                                break;
                            case 9:
                                сделка.Договор.Предмет = val;
                                break;
                            case 10:
                                сделка.КраткийКоммент = val;
                                break;
                            case 11:
                                сделка.ПодробныйАнализ = val;
                                break;
                            case 12:
                                сделка.Подозрительная = FormatSuspect(val);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        DealHasError(this, new DealsReadingErrorEventsArgs(ex.Message));
                    }
                }

                // Fires after the whole row is filled, with IsForImport always true.
                if (DealHasReaded != null)
                    DealHasReaded(this, new DealReadedEventsArgs(string_number, сделка.Контрагент.Наименование, сделка.Контрагент.Инн, сделка.Договор.Сумма, сделка.Договор.Предмет, true));
                
                // Every row in range is added, including fully blank ones.
                listSdelki.Add(сделка);
                string_number++;
            }

            // Fires before serialisation, on the reading thread, with the same list that is
            // returned.
            if (DealsHasReadedSuccuefull != null)
                DealsHasReadedSuccuefull(this, new DealsReadingHasCompleteEventsArgs(listSdelki));

            _log.Info("Процесс чтения xlsx завершен");
            return listSdelki;
        }

        private bool FormatSuspect(string state)
        {
            // Uses the current culture to lower-case, so "Да" and "ДА" both give true and an empty
            // cell gives false.
            return state.ToLower() == @"да";
        }

        private string FormatDate(string strdate)
        {
            DateTime result;
            // The TryParse result is ignored. On failure result stays DateTime.MinValue, which is
            // formatted like any other date instead of being rejected. Parsing uses the current
            // culture, which matches how Excel date cells are turned to text above.
            DateTime.TryParse(strdate, out result);
            return result.ToString(@"dd.MM.yyyy");
        }

        /// <summary>
        /// A comma is swapped for a point before parsing, and the value is parsed with the
        /// invariant culture; output uses a point. Example: "1500,5" gives
        /// 1500.5 and then "1500.5". A value that cannot be parsed gives "0".
        /// </summary>
        private string FormatAmount(string stramount)
        {
            string result;

            try
            {
                double amountD;
                // A numeric cell arrives as text from ToString in the current culture, which may
                // use a comma separator, hence the replace. NumberStyles.Float allows no group
                // separators, so a value such as "1 500" fails and gives "0".
                double.TryParse(stramount.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out amountD);
                result = amountD.ToString("G", CultureInfo.InvariantCulture);
            }
            catch (Exception err)
            {
                _log.ErrorFormat("Ошибка чтения значения суммы cделки {0}", err.Message);
                result = @"0";
            }

            return result;
        }
    }
}
