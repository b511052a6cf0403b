/*
 * Runs the deals export and shows its progress and result. The constructor builds the success
 * text, binds to DealsExportProgressViewModel and then calls ExportDeals. ExportDeals calls the
 * service's ExportDeals on a BackgroundWorker thread and writes the returned value to the view
 * model's OperationSuccess. The success text names the current debtor and links to the data mart
 * through a hyperlink that this class handles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Interop.Services.Deals.Models;
using GALRIRIX.ZALTARIX.UI.Datamart.ViewModel;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Export;

namespace GALRIRIX.ZALTARIX.UI.Datamart.View
{
    /// <summary>
    /// Представление, отображающее прогресс экпорта и сообщение о том, что все прошло успешно
    /// </summary>
    public partial class DealsExportProgressView
    {
        private readonly DealsExportProgressViewModel _dealsExportProgressViewModel = new DealsExportProgressViewModel();
        private readonly DatamartExportDeals _datamartExportDealsService = new DatamartController().ExportDealsService;

        public DealsExportProgressView(List<Сделки> deals, string managerInn)
        {
            InitializeComponent();

            // The success text is built up front from the current debtor's short name. The export
            // result reaches only the view model.
            SetSuccessDescriptionText();

            DataContext = _dealsExportProgressViewModel;

            ExportDeals(deals, managerInn);
        }

        private void ExportDeals(List<Сделки> deals, string managerInn)
        {
            // The export runs off the UI thread so the window stays responsive while it works.
            // OperationSuccess receives the value the service returns.
            var backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += (sender, e) =>
            {
                _dealsExportProgressViewModel.OperationSuccess = _datamartExportDealsService.ExportDeals(deals, managerInn);
            };

            backgroundWorker.RunWorkerAsync();
        }

        private void SetSuccessDescriptionText()
        {
            var hyperLink = new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run("Витрине данных"))
            {
                NavigateUri = new Uri("https://datamart.example/")
            };

            // A Hyperlink inside a TextBlock has no navigation host, so this handler is what opens
            // the link.
            hyperLink.RequestNavigate += Hyperlink_RequestNavigate;

            DescriptionText.Inlines.Clear();
            DescriptionText.Inlines.Add(new System.Windows.Documents.Run("Теперь вы можете просматривать информацию по сделкам " + _datamartExportDealsService.GetCurrentDebtorShortName() + " на "));
            DescriptionText.Inlines.Add(hyperLink);
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
