/*
 * A text box that tracks, through IsMouseFocused, whether it was last activated by a mouse click.
 * It can also suppress normal focus-loss handling. While IsLostFocus is false, both lost-focus
 * overrides mark the event handled without calling the base TextBox logic. In every case, losing
 * focus resets IsMouseFocused to false, and a mouse-up sets it to true.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Provider;
using System.Windows.Automation;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Упрощенный контрол для ввода строки поиска. Используется, как элемент внутри SearchControl.
    /// </summary>
    public class TextBoxSearch : TextBox
    {
        /// <summary>
        /// Two-way by default, so a parent or template binding can both observe and reset the flag.
        /// </summary>
        public static readonly DependencyProperty IsMouseFocusedProperty =
            DependencyProperty.Register("IsMouseFocused", typeof(bool), typeof(TextBoxSearch), 
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Фокусировка на TextBoxSearch персиходит посредством перехода по кнопке Tab.
        /// </summary>
        public bool IsLostFocus
        {
            get;
            set;
        }

        /// <summary>
        /// Фокусировка на TextBoxSearch проивошла не при помощи кнопки Tab.
        /// </summary>
        public bool IsMouseFocused
        {
            get { return (bool)GetValue(IsMouseFocusedProperty); }
            set { SetValue(IsMouseFocusedProperty, value); }
        }

        /// <summary>
        /// Создается новый контрол.
        /// </summary>
        public TextBoxSearch()
        {
            // Starts true, so focus loss is handled normally until someone turns it off.
            IsLostFocus = true;
            MouseUp += new MouseButtonEventHandler(TextBoxSearch_MouseUp);
            LostFocus += new RoutedEventHandler(TextBoxSearch_LostFocus);
        }

        // Контрол потерял фокус.
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            if (IsLostFocus)
            {
                base.OnLostFocus(e);
            }
            else
            {
                // Marking the event handled without calling the base keeps the TextBox's own
                // lost-focus processing from running.
                e.Handled = true;
            }
            SetValue(IsMouseFocusedProperty, false);
        }

        // Контрол потерял фокус.
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Same rule as OnLostFocus, applied to the keyboard-focus event.
            if (IsLostFocus)
            {
                base.OnLostKeyboardFocus(e);
            }
            else
            {
                e.Handled = true;
            }
            SetValue(IsMouseFocusedProperty, false);
        }

        private void TextBoxSearch_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any later focus loss, handled or not, sets this flag back to false.
            SetValue(IsMouseFocusedProperty, true);
        }

        private void TextBoxSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            SetValue(IsMouseFocusedProperty, false);
        }
    }
}
