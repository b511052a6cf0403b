// Stand-in for Excel's COM automation (Excel is a host program and can't run here): the members the
// deals import calls, reading the first rows of a workbook's sheets from the .xlsx file itself
// through DocumentFormat.OpenXml instead of a running Excel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Tuple = System.Tuple;

namespace Excel
{
    public interface Application
    {
        Workbooks Workbooks { get; }

        /// <summary>
        /// Quit does nothing in this stub, whereas Excel's Quit closes the running Excel
        /// application.
        /// </summary>
        void Quit();
    }

    public class ApplicationClass : Application
    {
        private readonly Workbooks _workbooks = new Workbooks();

        public Workbooks Workbooks
        {
            get { return _workbooks; }
        }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        /// <summary>
        /// Opens a workbook for reading; the optional arguments of Excel's Open are accepted and unused.
        /// </summary>
        public Workbook Open(string filename, params object[] options)
        {
            return new WorkbookFile(filename);
        }
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }

        void Close(object saveChanges, object filename, object routeWorkbook);
    }

    public class Sheets
    {
        private readonly IList<Worksheet> _sheets;

        internal Sheets(IList<Worksheet> sheets)
        {
            _sheets = sheets;
        }

        /// <summary>
        /// Sheets are numbered from 1, as in Excel.
        /// </summary>
        public object this[object index]
        {
            // Only a sheet number works in this stub, since Convert.ToInt32 rejects text; Excel's
            // Worksheets indexer also takes a sheet name.
            get { return _sheets[Convert.ToInt32(index, CultureInfo.InvariantCulture) - 1]; }
        }
    }

    public interface Worksheet
    {
        Range UsedRange { get; }
    }

    public interface Range
    {
        Range Rows { get; }

        Range Columns { get; }

        Range Cells { get; }

        int Count { get; }

        object Value { get; }

        /// <summary>
        /// The cell at a row and column of this range, both counted from 1.
        /// </summary>
        object this[object row, object column] { get; }
    }

    internal class WorkbookFile : Workbook
    {
        private readonly Sheets _sheets;

        public WorkbookFile(string path)
        {
            var sheets = new List<Worksheet>();
            using (var document = SpreadsheetDocument.Open(path, false))
            {
                WorkbookPart workbook = document.WorkbookPart;
                SharedStringTable strings = workbook.SharedStringTablePart == null ? null : workbook.SharedStringTablePart.SharedStringTable;
                Stylesheet styles = workbook.WorkbookStylesPart == null ? null : workbook.WorkbookStylesPart.Stylesheet;
                foreach (Sheet sheet in workbook.Workbook.Sheets.Elements<Sheet>())
                {
                    var part = (WorksheetPart)workbook.GetPartById(sheet.Id);
                    var cells = new Dictionary<Tuple<int, int>, object>();
                    foreach (Cell cell in part.Worksheet.Descendants<Cell>())
                    {
                        object value = CellValue(cell, strings, styles);
                        if (value != null)
                            cells[Position(cell.CellReference.Value)] = value;
                    }
                    sheets.Add(new SheetData(cells));
                }
            }
            _sheets = new Sheets(sheets);
        }

        public Sheets Worksheets
        {
            get { return _sheets; }
        }

        /// <summary>
        /// The workbook is only read, so there is nothing to save.
        /// </summary>
        public void Close(object saveChanges, object filename, object routeWorkbook)
        {
        }

        private static object CellValue(Cell cell, SharedStringTable strings, Stylesheet styles)
        {
            if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
                return cell.InlineString == null ? null : cell.InlineString.InnerText;
            if (cell.CellValue == null)
                return null;
            string text = cell.CellValue.Text;
            if (cell.DataType == null || cell.DataType.Value == CellValues.Number)
            {
                double number;
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return text;
                // A number shown in a date format is a date, as Excel hands it over.
                return IsDateFormat(cell, styles) ? (object)DateTime.FromOADate(number) : number;
            }
            if (cell.DataType.Value == CellValues.SharedString && strings != null)
                return strings.ElementAt(int.Parse(text, CultureInfo.InvariantCulture)).InnerText;
            if (cell.DataType.Value == CellValues.Boolean)
                return text == "1";
            return text;
        }

        /// <summary>
        /// Built-in date formats are 14-22; a custom one is a date when it shows days, months or years.
        /// </summary>
        private static bool IsDateFormat(Cell cell, Stylesheet styles)
        {
            if (cell.StyleIndex == null || styles == null || styles.CellFormats == null)
                return false;
            var format = styles.CellFormats.Elements<CellFormat>().ElementAtOrDefault((int)cell.StyleIndex.Value);
            if (format == null || format.NumberFormatId == null)
                return false;
            uint id = format.NumberFormatId.Value;
            if (id >= 14 && id <= 22)
                return true;
            var custom = styles.NumberingFormats == null ? null : styles.NumberingFormats.Elements<NumberingFormat>()
                .FirstOrDefault(f => f.NumberFormatId != null && f.NumberFormatId.Value == id);
            return custom != null && custom.FormatCode != null
                && System.Text.RegularExpressions.Regex.IsMatch(System.Text.RegularExpressions.Regex.Replace(custom.FormatCode.Value, "\\[[^\\]]*\\]|\"[^\"]*\"", ""), "[dmyDMY]");
        }

        /// <summary>
        /// "C12" gives row 12, column 3.
        /// </summary>
        private static Tuple<int, int> Position(string reference)
        {
            int column = 0, i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++)
                column = column * 26 + (char.ToUpperInvariant(reference[i]) - 'A' + 1);
            return Tuple.Create(int.Parse(reference.Substring(i), CultureInfo.InvariantCulture), column);
        }
    }

    internal class SheetData : Worksheet
    {
        private readonly Dictionary<Tuple<int, int>, object> _cells;

        public SheetData(Dictionary<Tuple<int, int>, object> cells)
        {
            _cells = cells;
        }

        /// <summary>
        /// From the first to the last used row and column.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                // An empty sheet gives a range of zero rows and columns here, while Excel's
                // UsedRange of an empty sheet is the single cell A1. Only cells that hold a value
                // count here, where Excel also counts formatted empty cells.
                if (_cells.Count == 0)
                    return new CellRange(_cells, 1, 1, 0, 0);
                return new CellRange(_cells, _cells.Keys.Min(k => k.Item1), _cells.Keys.Min(k => k.Item2),
                    _cells.Keys.Max(k => k.Item1), _cells.Keys.Max(k => k.Item2));
            }
        }
    }

    internal class CellRange : Range
    {
        private readonly Dictionary<Tuple<int, int>, object> _cells;
        private readonly int _top, _left, _bottom, _right;

        public CellRange(Dictionary<Tuple<int, int>, object> cells, int top, int left, int bottom, int right)
        {
            _cells = cells;
            _top = top;
            _left = left;
            _bottom = bottom;
            _right = right;
        }

        public Range Rows
        {
            get { return new Counted(_bottom - _top + 1); }
        }

        public Range Columns
        {
            get { return new Counted(_right - _left + 1); }
        }

        public Range Cells
        {
            get { return this; }
        }

        public int Count
        {
            get { return (_bottom - _top + 1) * (_right - _left + 1); }
        }

        public object Value
        {
            // In this stub, Value gives only the top-left cell's value, where Excel's Value of a
            // range of several cells is a two-dimensional array.
            get { return ((Range)this[1, 1]).Value; }
        }

        public object this[object row, object column]
        {
            get
            {
                int r = _top + Convert.ToInt32(row, CultureInfo.InvariantCulture) - 1;
                int c = _left + Convert.ToInt32(column, CultureInfo.InvariantCulture) - 1;
                object value;
                _cells.TryGetValue(Tuple.Create(r, c), out value);
                return new SingleCell(value);
            }
        }

        /// <summary>
        /// Rows or Columns of a range: only their count is read.
        /// </summary>
        private class Counted : Range
        {
            private readonly int _count;

            public Counted(int count)
            {
                _count = count;
            }

            public Range Rows { get { return this; } }
            public Range Columns { get { return this; } }
            public Range Cells { get { return this; } }
            public int Count { get { return _count; } }
            public object Value { get { return null; } }
            public object this[object row, object column] { get { return null; } }
        }

        private class SingleCell : Range
        {
            private readonly object _value;

            public SingleCell(object value)
            {
                _value = value;
            }

            public Range Rows { get { return this; } }
            public Range Columns { get { return this; } }
            public Range Cells { get { return this; } }
            public int Count { get { return 1; } }
            public object Value { get { return _value; } }
            /// <summary>
            /// In this stub the indexer returns this same cell for any row and column, whereas
            /// Excel counts them as offsets from the cell and so can reach other cells.
            /// </summary>
            public object this[object row, object column] { get { return this; } }
        }
    }
}
