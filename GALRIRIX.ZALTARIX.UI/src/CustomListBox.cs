/*
 * Extends ListBox with one extra string dependency property, Units, which defaults to an empty
 * string and can be read by bindings or templates; list behavior is otherwise unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALRIRIX.ZALTARIX.UI
{
    public class CustomListBox : ListBox
    {
        public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register(
    "Units", typeof(string), typeof(CustomListBox),
        new FrameworkPropertyMetadata(string.Empty));

        public string Units
        {
            get { return (string)GetValue(UnitsProperty); }
            set { SetValue(UnitsProperty, value); }
        }
    }
}
