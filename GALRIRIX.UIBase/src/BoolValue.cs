/*
 * Wraps one Boolean in a dependency property, defaulting to false, so it can be a binding target
 * and be read by the required rules through Value when they validate.
 */
using System;
using System.Windows;

namespace GALRIRIX.UIBase
{
    public class BoolValue : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register("Value", typeof(Boolean), typeof(BoolValue), new UIPropertyMetadata(false));

        public Boolean Value
        {
            get
            {
                return (Boolean)GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }
    }
}
