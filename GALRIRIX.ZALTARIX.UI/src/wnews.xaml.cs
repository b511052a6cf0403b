/*
 * A news window whose State property creates an SNews DataContext on first read if none is set.
 * Its browser never leaves the loaded content: every navigation with a URI is cancelled, and only
 * absolute http, https or mailto links are opened externally.
 */
using GALRIRIX.BLL;
using System.Windows;
using System.Windows.Navigation;
using System;
using System.Diagnostics;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика окна новости
    /// </summary>
    public partial class WNews : Window
    {
        public WNews()
        {
            InitializeComponent();
        }

        public SNews State
        {
            get { return (DataContext ?? (DataContext = new SNews())) as SNews; }
        }

        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // A null Uri, as when content is loaded from a string, is let through so the initial
            // news markup can render.
            if (e.Uri != null)
            {
                e.Cancel = true;
                if (e.Uri.IsAbsoluteUri && (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps || e.Uri.Scheme == Uri.UriSchemeMailto))
                    Process.Start(e.Uri.ToString());
            }
        }
    }
}
