using Xceed.Wpf.DataGrid;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Сетка значений показателей периода (PFactorValues).
    /// </summary>
    public class CustomDataGridControl : DataGridControl
    {
    }
}
