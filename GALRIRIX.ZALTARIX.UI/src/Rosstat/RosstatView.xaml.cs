/*
 * Window that looks up Rosstat balances for one INN and imports them into the analysis being
 * edited. The constructor binds a new RosstatViewModel as DataContext and runs its lookup at once,
 * so the status texts are ready before the window is shown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using GALRIRIX.ZALTARIX.UI.Rosstat.view_model;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI.Rosstat
{
    /// <summary>
    /// Interaction logic for RosstatView.xaml
    /// </summary>
    public partial class RosstatView : Window
    {
        private RosstatViewModel _viewModel;

        public RosstatView(SCreateFA sCreateFa, String inn)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            _viewModel = new RosstatViewModel(sCreateFa, inn);
            this.DataContext = _viewModel;
            _viewModel.GetRequest();
        }

        private void ButtonImport_OnClick(object sender, RoutedEventArgs e)
        {
            _viewModel.ImportFromRosstatToFinanalysys();

            // The owner is refreshed only once IsImporting is false, which the view model sets in
            // its BalancesHasImported handler.
            if (_viewModel.IsImporting == false)
            {
                System.Windows.Input.NavigationCommands.Refresh.Execute(null, Owner);
            }

        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
        }

    }
}
