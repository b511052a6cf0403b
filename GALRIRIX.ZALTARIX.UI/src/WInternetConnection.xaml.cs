/*
 * Window that collects an address and port for connecting to the database over the internet.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Окно для соединения с базой данных через интернет.
    /// </summary>
    public partial class WInternetConnection : Window
    {
        public WInternetConnection()
        {
            InitializeComponent();
        }
        private void OKClick(object sender, RoutedEventArgs e)
        {
            // DialogResult is set to true, which closes the window, only when neither box has a
            // validation error. Otherwise the click leaves the window open.
            if(
                !Validation.GetHasError(TextBoxAddress) &&
            !Validation.GetHasError(TextBoxPort)
            )
            this.DialogResult = true;
        }
    }
}
