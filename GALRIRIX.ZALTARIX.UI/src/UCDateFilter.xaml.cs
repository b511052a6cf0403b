/*
 * Refreshes the page when the date period changes, but only after the user has pressed the mouse
 * inside the control. Value changes set while the control loads or binds therefore trigger no
 * refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI {
    public partial class UCDateFilter : UserControl {
        private bool isActive;

        /// <summary>
        /// Null when the DataContext is not a DateFilter, and the refresh is then skipped.
        /// </summary>
        private DateFilter DateFilter => this.DataContext as DateFilter;

        public UCDateFilter() {
            InitializeComponent();
            PreviewMouseDown += UCDateFilter_PreviewMouseDown;
        }

        private void UCDateFilter_PreviewMouseDown( object sender, System.Windows.Input.MouseButtonEventArgs e ) {
            isActive = true;
            // The handler removes itself after the first press, since the flag only needs to be
            // set once and never resets.
            PreviewMouseDown -= UCDateFilter_PreviewMouseDown;
        }

        private void _DatePeriod_ValueChanged( object sender, RoutedEventArgs e ) {
            if (isActive && DateFilter != null && _startDate.IsValid && _endDate.IsValid) {
                // Runs only when both dates are valid. The Refresh command is executed with no
                // parameter and no target.
                NavigationCommands.Refresh.Execute( null, null );
            }
        }
    }
}
