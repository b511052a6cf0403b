/*
 * Collects the choices for a deals export and starts it. SendButton_Click checks three things in
 * order: the public offer is accepted, a manager is selected, and there are deals to send. At the
 * first failed check it shows a message box and stops. The deals are the list given to the
 * constructor when it has items. Otherwise they come from the service, either all deals or suspect
 * deals, according to the view model's ExportAllDeals flag. This window then closes, and
 * DealsExportProgressView opens modally with the selected manager's INN, owned by
 * PDealsMainFrame.Instance.
 */
using GALRIRIX.ZALTARIX.UI.Datamart.ViewModel;
using GALRIRIX.ZALTARIX.UI.SBankrupsy;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Export;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Interop.Services.Deals.Models;

namespace GALRIRIX.ZALTARIX.UI.Datamart.View
{
    /// <summary>
    /// Представление для выбора управляющего и типа экспорта (все\подозрительные сделки)
    /// </summary>
    public partial class DealsExportSelectingView
    {
        private readonly DealsExportSelectingViewModel _dealsExportSelectingViewModel = new DealsExportSelectingViewModel();
        private readonly DatamartExportDeals _exportDealsService = new DatamartController().ExportDealsService;
        private List<Сделки> _selectedDeals;

        public DealsExportSelectingView()
        {
            InitializeComponent();

            DataContext = _dealsExportSelectingViewModel;
        }

        /// <summary>
        /// An empty list turns on the view model's deals filter. A non-empty list is kept and later
        /// sent as it is, without the all-or-suspect choice.
        /// </summary>
        public DealsExportSelectingView(List<Сделки> selectedDeals)
            : this()
        {
            if (selectedDeals?.Count == 0)
            {
                _dealsExportSelectingViewModel.IsVisibleDealsFilter = true;
            }

            _selectedDeals = selectedDeals;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private bool PublicOfferIsAccespting()
        {
            if (!_dealsExportSelectingViewModel.PublicOfferIsAccespting)
            {
                MessageBox.Show(this, "Чтобы отправить данные на Витрину, вы должны принять условия соглашения о взаимодействии.", "Экспорт данных");
                return false;
            }

            return true;
        }

        private bool ManagerIsSelected()
        {
            if (_dealsExportSelectingViewModel.SelectedManager == null)
            {
                MessageBox.Show(this, "Чтобы отправить данные на Витрину, вы должны выбрать управляющего.", "Экспорт данных");
                return false;
            }

            return true;
        }

        private bool IsHasDealsForExport(List<Сделки> deals)
        {
            // An empty list shows the message, owned by this window, and returns false.
            if (deals?.Count == 0)
            {
                MessageBox.Show(this, "Нет сделок для экспорта", "Экспорт данных");
                return false;
            }

            return true;
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            if (!PublicOfferIsAccespting())
            {
                return;
            }

            if (!ManagerIsSelected())
            {
                return;
            }

            var deals = GetExportDeals();
            if (!IsHasDealsForExport(deals))
            {
                return;
            }

            // The deals are gathered before Close, and the manager is read from the view model
            // this field still holds. The progress window opens only after this one is closed.
            Close();

            new DealsExportProgressView(deals, _dealsExportSelectingViewModel.SelectedManager.INN)
            {
                Owner = PDealsMainFrame.Instance
            }.ShowDialog();
        }

        private List<Сделки> GetExportDeals()
        {
            // Example: two deals passed to the constructor are returned unchanged. With null or an
            // empty list, the service is asked instead.
            if(_selectedDeals?.Count > 0)
            {
                return _selectedDeals;
            }

            return _dealsExportSelectingViewModel.ExportAllDeals ? _exportDealsService.GetAllDeals() : _exportDealsService.GetSuspectDeals();
        }
    }
}
