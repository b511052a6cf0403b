/*
 * Asks the user whether to import mass objects before going on. The question text depends on the
 * service's IsAlreadyImported flag, which the constructor reads once. Yes closes this dialog with
 * a false result and then opens MassObjectImportView modally, owned by the main window. No closes
 * this dialog with a true result.
 */
using System;
using System.Windows;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Import;

namespace GALRIRIX.ZALTARIX.UI.Datamart
{
    /// <summary>
    /// Окно с вопросом использования импорта конкурсной массы с витрины данных
    /// </summary>
    public partial class MassObjectImportQuestionView 
    {
        private readonly DatamartImportKM _datamartImportKM = (new DatamartController()).ImportKMService;
        private readonly bool _isAlreadyImported;

        public MassObjectImportQuestionView()
        {
            InitializeComponent();

            // Read once here. QuestionImportContent does not change if the service flag changes
            // later.
            _isAlreadyImported = _datamartImportKM.IsAlreadyImported;

            DataContext = this;
        }

        public string QuestionImportContent
        {
            get
            {
                if(_isAlreadyImported)
                {
                    return "Ранее была импортирована конкурсная масса, обновить данные?";
                }

                return "Для более полного анализа финансового состояния предприятия рекомендуется заполнить данные о конкурсной массе." + Environment.NewLine +
                       Environment.NewLine +
                       "Для того, чтобы импортировать Конкурсную массу с Витрины данных ПАУ нажмите \"Да\". " + Environment.NewLine +
                       Environment.NewLine + 
                       "Для формирования документа без конкурсной массы нажмите \"Нет\" ";
            }
        }

        private void ImportKM_Click(object sender, RoutedEventArgs e)
        {
            // The import window is opened from inside this click handler, so the caller's
            // ShowDialog on this dialog returns false only after the import window has been
            // closed.
            DialogResult = false;
            Close();

            new MassObjectImportView
            {
                Owner = Application.Current.MainWindow
            }.ShowDialog();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            // No returns true, the opposite of the Yes path, so the caller can tell the two
            // answers apart.
            DialogResult = true;
        }
    }
}
