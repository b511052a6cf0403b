using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A button shown as an underlined link; Click and Command work as on any button.
    /// </summary>
    public class LinkLabel : Button
    {
        public LinkLabel()
        {
            Cursor = Cursors.Hand;
            Foreground = Brushes.Blue;
            Margin = new Thickness(4, 2, 4, 2);
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Content") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            text.SetValue(TextBlock.TextDecorationsProperty, TextDecorations.Underline);
            Template = new ControlTemplate(typeof(LinkLabel)) { VisualTree = text };
        }
    }
}
