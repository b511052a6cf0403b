/*
 * An informational window about a service that is not available in trial mode. The button closes
 * it, and a hyperlink opens the link's target.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace GALRIRIX.ZALTARIX.UI.Main
{
    /// <summary>
    /// Логика взаимодействия для WServiceIsNotAvailableInTrial.xaml
    /// </summary>
    public partial class WServiceIsNotAvailableInTrial : Window
    {
        public WServiceIsNotAvailableInTrial()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            // Marks the request as handled so that no other handler along the route acts on it.
            e.Handled = true;
        }
    }
}
