/*
 * Reads deals from the first worksheet of an Excel workbook through COM automation and returns
 * them as JSON. GetJsonDealsFromFile opens the workbook, reads rows from the fourth onward into
 * Сделки objects, serializes them, and releases the COM objects even if reading throws. While
 * reading it raises DealHasReaded for each row, DealHasError for each value that fails to convert,
 * and DealsHasReadedSuccuefull with the whole list at the end. The Excel fields carry state from
 * opening through reading to release, so these steps must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using log4net;
using Interop.Services.Deals.Models;
using GALRIRIX.ZALTARIX.UI.DealsImport.DealEventArgs;
using GALRIRIX.ZALTARIX.UI.DealsImport.Interfaces;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.Excel.model
{
    using Excel = global::Excel;

    public class ImportExcelModel : IImportModel
    {
        #region Events

        public event DealHasReadedEventHandler DealHasReaded;
        public event DealsReadingHasCompleteEventHandler DealsHasReadedSuccuefull;
        public event DealsReadingHasErrorEventHandler DealHasError;

        #endregion

        #region Fields

        private string _pathToFile;
        private Excel.Worksheet _worksheet;
        private Excel.Application _excel;
        private Excel.Workbook _xlWorkBook;
        /// <summary>
        /// Set only by ParseDealsObjectsToJson and returned by GetJsonDealsFromFile after the
        /// release step.
        /// </summary>
        private string _jsonContent;
        private ILog _log = LogManager.GetLogger(typeof(ImportExcelModel));

        #endregion
        /// <summary>
        /// Open excel file and read data to json
        /// </summary>
        /// <returns>Json</returns>
        public string GetJsonDealsFromFile(string pathToExcelFile)
        {
            // The order matters: the workbook is opened, then read and serialized, then the COM
            // objects are released. The release step runs even if reading throws.
            _pathToFile = pathToExcelFile;
            try
            {
                PrepareExcelFile();
                ParseDealsObjectsToJson(ReadExcelFile());
            }
            finally
            {
                ReleaseExcelObjects();
            }
            return _jsonContent;
        }
        private void PrepareExcelFile()
        {
            // Path.Combine returns the second path when it is rooted, so an absolute path from the
            // file dialog is used as is, and a relative one is taken from the current directory.
            var pathToFile = Path.Combine(Directory.GetCurrentDirectory(), _pathToFile);
            _excel = new Excel.ApplicationClass();
            // Type.Missing leaves each optional COM argument at its default, so only the file name
            // is really passed.
            _xlWorkBook = _excel.Workbooks.Open(pathToFile, System.Type.Missing,
                System.Type.Missing, System.Type.Missing, System.Type.Missing,
                System.Type.Missing, System.Type.Missing, System.Type.Missing,
                System.Type.Missing, System.Type.Missing, System.Type.Missing,
                System.Type.Missing, System.Type.Missing);

            // COM collections are indexed from 1, so this is the first sheet of the workbook.
            _worksheet = (Excel.Worksheet)_xlWorkBook.Worksheets[1];
        }

        private void ReleaseExcelObjects()
        {
            try
            {
                // The first argument true asks Excel to save changes while closing. Failures here,
                // including fields still null because opening failed, are only logged, so they do
                // not replace an exception thrown while reading.
                _xlWorkBook.Close(true, null, null);
                _excel.Quit();

                Marshal.ReleaseComObject(_worksheet);
                Marshal.ReleaseComObject(_xlWorkBook);
                Marshal.ReleaseComObject(_excel);
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка при завершении работы xlsx:{0}", ex.Message);
            }
        }
        private void ParseDealsObjectsToJson(List<Сделки> сделки)
        {
            // MaxJsonLength is raised to int.MaxValue so a large sheet does not exceed the
            // serializer's default length limit.
            var serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            _jsonContent = serializer.Serialize(сделки);
        }

        private List<Сделки> ReadExcelFile()
        {
            // Cell indexes are relative to the used range, so the first three rows of that range
            // are skipped; e.g. a used range of 10 rows gives 7 deals.
            const int firstStringamount = 4;
            // Counts reported rows from 1, apart from the sheet row, e.g. the first data row is
            // reported with index 1.
            var firstColumnCursor = 1;

            var xlRange = _worksheet.UsedRange;
            int rowCount = xlRange.Rows.Count;
            int colCount = xlRange.Columns.Count;

            var result = new List<Сделки>();
            _log.Info("Начинаю процесс чтения xlsx");
            for (int i = firstStringamount; i <= rowCount; i++)
            {
                var deal = new Сделки
                {
                    Контрагент = new Контрагент(),
                    Договор = new Договор(),
                    Подозрительная = false,
                    ПодробныйАнализ = string.Empty,
                    ПрилагаемыеДокументы = new List<ПрилагаемыеДокументы>(),
                    КраткийКоммент = string.Empty
                };
                // Columns map by position: 1 to 4 fill the counterparty, 5 to 9 the contract, 10
                // and 11 the comments, 12 the suspicious flag; later columns are read but have no
                // case.
                for (int j = 1; j <= colCount; j++)
                {
                    // An empty cell gives null, which becomes an empty string, so every converter
                    // receives a non-null string.
                    object column = (xlRange.Cells[i, j] as Excel.Range).Value;
                    var value = column != null ? column.ToString() : "";
                    try
                    {
                        switch (j)
                        {
                            case 1:
                                deal.Контрагент.Наименование = value;
                                break;
                            case 2:
                                deal.Контрагент.Инн = value;
                                break;
                            case 3:
                                deal.Контрагент.ОГРН = value;
                                break;
                            case 4:
                                deal.Контрагент.Адрес = value;
                                break;
                            case 5:
                                deal.Договор.Название = value;
                                break;
                            case 6:
                                deal.Договор.Номер = value;
                                break;
                            case 7:
                                deal.Договор.Дата = FormatDate(value);
                                break;
                            case 8:
                                deal.Договор.Сумма = FormatAmount(value);
                                break;
                            case 9:
                                deal.Договор.Предмет = value;
                                break;
                            case 10:
                                deal.КраткийКоммент = value;
                                break;
                            case 11:
                                deal.ПодробныйАнализ = value;
                                break;
                            case 12:
                                deal.Подозрительная = FormatSuspect(value);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed conversion is reported for that cell only; the loop goes on and
                        // the deal is still added with that field unchanged.
                        DealHasError(this, new DealsReadingErrorEventsArgs(ex.Message));
                    }
                }
                if (DealHasReaded != null)
                {
                    // The view receives the row index, name, INN, amount text and subject, with
                    // IsForImport set to true.
                    DealHasReaded(this, new DealReadedEventsArgs(firstColumnCursor, deal.Контрагент.Наименование,
                                                                    deal.Контрагент.Инн, deal.Договор.Сумма,
                                                                    deal.Договор.Предмет, true));
                }
                result.Add(deal);
                firstColumnCursor++;
            }
            if (DealsHasReadedSuccuefull != null)
            {
                // Raised once, with the same list instance that is returned.
                DealsHasReadedSuccuefull(this, new DealsReadingHasCompleteEventsArgs(result));
            }
            _log.Info("Процесс чтения xlsx завершен");
            return result;
        }

        private bool FormatSuspect(string state)
        {
            // Only 'да' in any letter case counts as suspicious; any other text, including empty,
            // gives false.
            return state.ToLower() == "да";
        }
        private string FormatDate(string strdate)
        {
            // Parsing uses the current culture; on failure date stays at DateTime's minimum value,
            // which is then formatted instead of an error.
            DateTime date;
            DateTime.TryParse(strdate, out date);
            return date.ToString("dd.MM.yyyy");
        }
        private string FormatAmount(string stramount)
        {
            string value;
            try
            {
                // ToString uses the current culture, which may write a comma as decimal separator,
                // so the final Replace turns it back into a dot.
                double amount;
                // Commas are turned into dots before parsing, so the parse uses the invariant
                // number format; text that cannot be parsed becomes 0.
                double.TryParse(stramount.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out amount);
                // Example: "1234,567" becomes 1234.567, is rounded to 1234.57 and is returned as
                // "1234.57".
                value = Math.Round(amount, 2).ToString("G").Replace(',', '.');
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка чтения значения суммы cделки {0}", ex.Message);
                // Used only when an exception occurs, so callers always get a number string.
                value = "0";
            }
            return value;
        }
    }
}
