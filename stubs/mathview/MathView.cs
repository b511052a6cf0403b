// Stand-in for mathview (not served): a WPF control that lays out a parsed formula, fractions
// as numerator over a rule over denominator.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using mathview.Expressions;

namespace mathview.View
{
    public class MathView : ContentControl
    {
        public static readonly DependencyProperty ExpressionProperty = DependencyProperty.Register(
            "Expression", typeof(ExpressionBase), typeof(MathView),
            new PropertyMetadata(null, (d, e) => ((MathView)d).Content = Layout((ExpressionBase)e.NewValue)));

        public ExpressionBase Expression
        {
            get { return (ExpressionBase)GetValue(ExpressionProperty); }
            set { SetValue(ExpressionProperty, value); }
        }

        private static UIElement Layout(ExpressionBase expression)
        {
            var text = expression as TextExpression;
            if (text != null)
            {
                return new TextBlock { Text = text.Text, VerticalAlignment = VerticalAlignment.Center };
            }
            var fraction = expression as FractionExpression;
            if (fraction != null)
            {
                var panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 2, 0) };
                panel.Children.Add(Centered(Layout(fraction.Numerator)));
                panel.Children.Add(new Rectangle { Height = 1, Fill = Brushes.Black, Margin = new Thickness(0, 1, 0, 1) });
                panel.Children.Add(Centered(Layout(fraction.Denominator)));
                return panel;
            }
            var row = expression as RowExpression;
            if (row != null)
            {
                var panel = new StackPanel { Orientation = Orientation.Horizontal };
                foreach (ExpressionBase item in row.Items)
                {
                    panel.Children.Add(Layout(item));
                }
                return panel;
            }
            return null;
        }

        private static UIElement Centered(UIElement element)
        {
            var frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
            {
                frameworkElement.HorizontalAlignment = HorizontalAlignment.Center;
            }
            return element;
        }
    }
}
