/*
 * Builds an instruction dialog around one boolean flag. The constructor reads the manager name and
 * the current e-mail from the ImportKM service and composes InstructionText from plain runs and
 * bold runs. The flag decides the window title and whether the continue button is shown, and XAML
 * reads both through DataContext = this. Continue_Click closes the dialog with a true result.
 * OpenInstruction_Click opens a help page in the default browser.
 */
using System.Diagnostics;
using System.Windows;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Import;

namespace GALRIRIX.ZALTARIX.UI.Datamart
{
    /// <summary>
    /// Окно с инструкцией, что делать, если пользователь не вошел в программу за управляющего
    /// </summary>
    public partial class MassObjectImportInstructionView
    {
        private readonly DatamartImportKM _datamartImportKM = (new DatamartController()).ImportKMService;
        private readonly bool _executedFromMenuItem;

        public MassObjectImportInstructionView(bool executedFromMenuItem)
        {
            InitializeComponent();

            var managerName = _datamartImportKM.ManagerNameForDebtor;
            var email = _datamartImportKM.CurrentEmail;

            _executedFromMenuItem = executedFromMenuItem;

            // The window is its own binding source. The flag is assigned just before this line, so
            // the two flag-based properties already have their final values when bindings read
            // them.
            DataContext = this;

            InstructionText.Inlines.Clear();
            InstructionText.Inlines.Add("Для этого арбитражный управляющий " + managerName + " должен предоставить вам доступ на витрину данных программы ");
            
            InstructionText.Inlines.Add(new System.Windows.Documents.Run("\"Помощник арбитражного управляющего\" ") {FontWeight = FontWeights.Bold});
            InstructionText.Inlines.Add("для вашего e-mail ");
            
            // A null e-mail becomes an empty bold run, so the sentence simply ends after its
            // label.
            InstructionText.Inlines.Add(new System.Windows.Documents.Run(email ?? "") { FontWeight = FontWeights.Bold });
        }

        public Visibility VisibilityForContinueButton
        {
            get
            {
                // Collapsed when opened from the menu item, visible otherwise.
                return _executedFromMenuItem ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string TitleWindow
        {
            get
            {
                if(_executedFromMenuItem)
                {
                    return "Импорт объектов КМ с Витрины данных";
                }

                return "Формирование анализа финансового состояния";
            }
        }

        /// <summary>
        /// On a window shown with ShowDialog, setting DialogResult closes it and makes ShowDialog
        /// return true.
        /// </summary>
        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OpenInstruction_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://support.example/hc/ru/articles/360016937740");
        }
    }
}
