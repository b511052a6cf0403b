// Stand-in for the Xceed DataGrid for WPF: a column width in pixels.
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
    public struct ColumnWidth
    {
        /// <summary>
        /// Pixels only; Xceed's ColumnWidth can also hold star widths.
        /// </summary>
        private readonly double _value;

        public ColumnWidth(double value)
        {
            _value = value;
        }

        public double Value
        {
            get { return _value; }
        }

        public static explicit operator ColumnWidth(double value)
        {
            return new ColumnWidth(value);
        }

        public static implicit operator DataGridLength(ColumnWidth width)
        {
            return new DataGridLength(width.Value);
        }
    }
}
