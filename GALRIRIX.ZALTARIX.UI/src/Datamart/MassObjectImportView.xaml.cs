/*
 * Hosts MassObjectImportViewModel. The constructor creates the view model with the window returned
 * by GetWindow(this) and binds to it. Window_Loaded asks it to fill its data, and the import
 * button asks it to save.
 */
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.ZALTARIX.UI.Datamart.ViewModel;
using GALRIRIX.ZALTARIX.UI.SBankrupsy;

namespace GALRIRIX.ZALTARIX.UI.Datamart
{
    /// <summary>
    /// Окно для просмотра импортированных объектов КМ с витрины данных
    /// </summary>
    public partial class MassObjectImportView
    {
        private readonly MassObjectImportViewModel _viewModel;
        
        public MassObjectImportView()
        {
            InitializeComponent();

            _viewModel = new MassObjectImportViewModel(GetWindow(this));
            DataContext = _viewModel;   
        }

        private void ImportToDbButton_OnClick(object sender, RoutedEventArgs e)
        {
            _viewModel.SaveData();
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Data is filled on Loaded, once the window and its bindings exist, not in the
            // constructor.
            _viewModel.FillData();
        }
    }
}
