/*
 * A main-window command that, while a financial-analysis state is current, asks the datamart
 * import service what it holds and picks a dialog from that. Called from the menu, it opens the
 * import window, shows the instruction, or tells the user there is no data. Called before
 * printing, it asks a question instead and stores in IsContinuePrint whether printing goes on.
 */
using System.Windows;
using System.Windows.Input;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.ZALTARIX.UI.Datamart;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Импорт объектов конкурсной массы с Витрины данных: из меню карточки финанализа и перед
    /// формированием документа (sender - ImportMassObjectFromDatamartSender.PrintReport).
    /// </summary>
    public class CmdImportMassObjectFromDatamart : MainCommand
    {
        public CmdImportMassObjectFromDatamart()
            : base("Импорт объектов КМ с Витрины данных", "CmdImportMassObjectFromDatamart", typeof(WMain))
        {
        }

        /// <summary>
        /// После вызова перед печатью: продолжать ли формирование документа.
        /// </summary>
        public bool IsContinuePrint { get; private set; }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only while MyState yields an SFinAnaliz for the sender.
            e.CanExecute = MyState<SFinAnaliz>(sender) != null;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Any other sender, including another ImportMassObjectFromDatamartSender value, counts
            // as a menu call.
            bool fromPrint = sender is DatamartController.ImportMassObjectFromDatamartSender
                && (DatamartController.ImportMassObjectFromDatamartSender)sender == DatamartController.ImportMassObjectFromDatamartSender.PrintReport;
#pragma warning disable 0618
            var importKM = new DatamartController().ImportKMService;
#pragma warning restore 0618
            var owner = Application.Current.MainWindow;

            if (importKM.IsHasMassObjectData)
            {
                // Перед печатью - вопрос (Да - импорт вместо печати, Нет - печать), из меню - импорт.
                if (fromPrint)
                    IsContinuePrint = new MassObjectImportQuestionView { Owner = owner }.ShowDialog() == true;
                else
                    new MassObjectImportView { Owner = owner }.ShowDialog();
            }
            else if (importKM.IsShowImportInstruction)
            {
                // The view is given true for a menu call; IsContinuePrint takes the dialog's
                // result in both cases.
                IsContinuePrint = new MassObjectImportInstructionView(!fromPrint) { Owner = owner }.ShowDialog() == true;
            }
            else
            {
                // With no data and no instruction to show, printing goes on without any dialog.
                IsContinuePrint = true;
                if (!fromPrint)
                    Alert.Info(owner, "На Витрине данных нет сведений о конкурсной массе предприятия.");
            }
        }
    }
}
