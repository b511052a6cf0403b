/*
 * Window hosting the web page for the deals analysis, with a BankrupsyWebFormController as the
 * object its script can call. The latest instance is kept in a static field so the controller's
 * dialogs can use it as owner. On closing, it asks the page to save its data.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;
using Deals = Interop.Services.Deals;

namespace GALRIRIX.ZALTARIX.UI.SBankrupsy
{
    /// <summary>
    /// Interaction logic for PDealsMainFrame.xaml
    /// </summary>
    [ComVisible(true)]
    public partial class PDealsMainFrame : System.Windows.Window
    {
        public static PDealsMainFrame Instance;

        public ILog log = LogManager.GetLogger(typeof(PDealsMainFrame));

        public PDealsMainFrame(string bankrupsyJson, Deals.Models.BankrupsyReportArgs bankrupsyReportArgs)
        {
            // Set before anything else so code run from the page finds this window as Instance.
            Instance = this;
            InitializeComponent();
            var url = global::Interop.Services.InteropPathHelper.GetFaIndexPath();
            Uri uri = new Uri( url, UriKind.Absolute);
            WebBrowser.Navigate(uri);
            WebBrowser.ObjectForScripting = new BankrupsyWebFormController(bankrupsyJson, bankrupsyReportArgs, this);

            var margin = DockPanel.Margin;
            margin.Left = 5;
            margin.Top = 5;
            DockPanel.Margin = margin;

            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            Owner = System.Windows.Application.Current.MainWindow;
        }


        void Window_Closing(object sender, CancelEventArgs e)
        {
            var document = WebBrowser.Document;
            // Skipped when no document has loaded. Otherwise the page's SaveJsonToDataBase
            // function runs before the window closes.
            if (document != null) document.InvokeScript("SaveJsonToDataBase");
        }
    }
}
