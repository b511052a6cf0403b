/*
 * Opens the factor card when an item is clicked. The item's DataContext supplies the factor, and
 * its Tag supplies the state that holds the financial analysis id. The main window is looked up on
 * first use and cached for later clicks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI {
    public partial class UCComboBoxItem : UserControl {

        public UCComboBoxItem() {
            InitializeComponent();
        }

        private void Me_MouseUp(object sender, MouseButtonEventArgs e) {
            var elem = sender as UCComboBoxItem; 
            if (elem != null) {
                var state = elem.Tag as SFactorState;
                var factor = elem.DataContext as FactorValueOutput;
                // Both values must be present; otherwise the click does nothing.
                if (state != null && factor != null)
                    LoadPage(Navigation.FactorCard, new FactorArgs(factor.Factor, state.FinAnalysis.Id));
            }
        }

        private WMain _MainWindow;
        private WMain MainWindow {
            // Only a non-null result is cached. If the application's MainWindow is not a WMain,
            // the lookup runs again on every access.
            get { return _MainWindow ?? (_MainWindow = GetMainWindow()); }
        }

        private WMain GetMainWindow() {
            var window = Application.Current.MainWindow as WMain;
            return window;
        }

        private void LoadPage(Node node, Arguments args) {
            MainWindow.LoadPage(node, args);
        }
    }
}
