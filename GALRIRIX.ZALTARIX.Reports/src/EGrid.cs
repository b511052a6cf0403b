using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using GALRIRIX.ReportLib;
using Xceed.Wpf.DataGrid;

namespace GALRIRIX.UIKernel
{
    /// <summary>
    /// Контекст печати списка: видимые колонки грида (поле, заголовок) и его строки в том порядке,
    /// в каком их показывает грид. Lives in GALRIRIX.ZALTARIX.Reports (namespace of the grid kernel): GALRIRIX.UIKernel can't
    /// reference the template library without a cycle.
    /// </summary>
    public class CGridContext
    {
        public CGridContext(DataGridControl grid)
        {
            Columns = grid.Columns.Where(c => c.Visible).Select(c => new KeyValuePair<string, string>(c.FieldName, Convert.ToString(c.Title))).ToList();
            Rows = grid.Items.Cast<object>().ToList();
        }

        /// <summary>Field (property path of a row) and title of each column.</summary>
        public IList<KeyValuePair<string, string>> Columns { get; private set; }
        public IList<object> Rows { get; private set; }
    }

    /// <summary>
    /// Элемент "grid": список из грида в виде таблицы (реквизит table).
    /// </summary>
    [GALRIRIX.ReportLib.OfficeAddin.Action("Список", "grid")]
    public class EGrid : Element
    {
        [ElementAttribute("table", "")]
        public GALRIRIX.ReportLib.Attribute _table;

        public EGrid() : base("grid", ElementKind.Standard, "Таблица списка")
        {
        }

        protected override void _Eval(object context)
        {
            var ctx = context as CGridContext;
            if (ctx == null)
                return;

            var html = new StringBuilder("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">\n<tr>");
            foreach (var column in ctx.Columns)
                html.AppendFormat("<th>{0}</th>", Escape(column.Value));
            html.Append("</tr>\n");
            foreach (var row in ctx.Rows)
            {
                html.Append("<tr>");
                foreach (var column in ctx.Columns)
                    html.AppendFormat("<td>{0}</td>", Escape(Format(GetValue(row, column.Key))));
                html.Append("</tr>\n");
            }
            html.Append("</table>");
            _table.Eval(html.ToString());
        }

        /// <summary>Value of a dotted property path ("Deptor.Name"); null when a step is null or missing.</summary>
        private static object GetValue(object row, string path)
        {
            if (string.IsNullOrEmpty(path))
                return row;
            object value = row;
            foreach (var name in path.Split('.'))
            {
                if (value == null)
                    return null;
                // The most derived one when a class hides a property of its base with "new".
                PropertyInfo property = value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property == null)
                    return null;
                value = property.GetValue(value, null);
            }
            return value;
        }

        /// <summary>Text as HTML: only the markup characters are replaced, the rest stays as is (UTF-8).</summary>
        private static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        private static string Format(object value)
        {
            if (value is DateTime)
            {
                var date = (DateTime)value;
                return date == date.Date ? date.ToShortDateString() : date.ToString();
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }
}
