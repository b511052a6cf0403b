// Stand-in for the Xceed DataGrid for WPF (cell validation rules); see DataGridControl.cs.
using System.Globalization;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.ValidationRules
{
    /// <summary>A rule checked on a cell's edited value.</summary>
    public abstract class CellValidationRule
    {
        public abstract ValidationResult Validate(object value, CultureInfo culture, CellValidationContext context);
    }

    public class CellValidationContext
    {
    }
}
