using System.Diagnostics;
using System.Windows.Navigation;

namespace GALRIRIX.ZALTARIX.UI.Datamart.View
{
    /// <summary>
    /// Окно, которое открывается, если управляющий не имеет доступа к экспорту сделок
    /// </summary>
    public partial class DealsExportSupportExpired
    {
        public DealsExportSupportExpired()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the support link in the system's default handler and marks the navigation handled,
        /// so the window itself does not navigate.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
            e.Handled = true;
        }
    }
}
