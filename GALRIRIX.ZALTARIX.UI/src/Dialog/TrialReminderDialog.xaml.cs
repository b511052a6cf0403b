/*
 * Shows a topmost trial reminder window with two ways out. The buy button opens a fixed purchase
 * page through the shell and then closes the window. The close button, and the mouse handler, just
 * close it. The Activated handler does nothing.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace GALRIRIX.ZALTARIX.UI.Dialog
{   
    public partial class TrialReminder : Window
    {
        public TrialReminder()
        {
            InitializeComponent();
            ButtonBuy.Click += ButtonBuyOnClick;
            ButtonClose.Click += ButtonCloseOnClick;
            Activated += OnActivated;
            // Keeps the reminder above other windows, including ones that are not part of this
            // application.
            Topmost = true;
        }

        private void OnActivated(object sender, EventArgs eventArgs)
        {
        }

        private void ButtonCloseOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            this.Close();
        }

        private void ButtonBuyOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var url = "https://vendor.example/buy/product/fa/";
            // UseShellExecute lets the shell open the URL in the default browser; without it
            // Process.Start would try to run the URL as an executable file.
            var proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = url
                }
            };
            proc.Start();

            this.Close();
        }

        /// <summary>
        /// This handler is not subscribed in the constructor; a left mouse press closes the window.
        /// </summary>
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
