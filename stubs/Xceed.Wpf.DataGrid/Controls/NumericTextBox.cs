// Stand-in for the Xceed DataGrid for WPF: the numeric editor type of Xceed.Wpf.Controls.
using System.Windows.Controls;

namespace Xceed.Wpf.Controls
{
    /// <summary>A text box for editing a number.</summary>
    public class NumericTextBox : TextBox
    {
    }
}
