/*
 * Lets XAML bind a string to a WebBrowser through the attached Html property. Whenever the value
 * changes, OnHtmlChanged passes the new string to the browser's NavigateToString, so the control
 * shows that markup instead of loading an address.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Присоединённое свойство для вывода HTML-строки в WebBrowser
    /// </summary>
    public class BrowserBehavior
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached(
            "Html", typeof(string), typeof(BrowserBehavior),
            new FrameworkPropertyMetadata(OnHtmlChanged));

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static string GetHtml(WebBrowser d)
        {
            return (string)d.GetValue(HtmlProperty);
        }

        public static void SetHtml(WebBrowser d, string value)
        {
            d.SetValue(HtmlProperty, value);
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element that is not a WebBrowser the cast gives null, and the change is
            // ignored.
            WebBrowser browser = d as WebBrowser;
            if (browser != null)
                browser.NavigateToString(e.NewValue as string);
        }
    }
}
