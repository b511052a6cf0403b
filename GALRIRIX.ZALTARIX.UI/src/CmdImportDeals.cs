/*
 * WPF command that is always enabled and, when executed, opens the Excel deal import view as a
 * dialog.
 */
using System.Windows;
using System.Windows.Input;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Класс импорта сделок
    /// </summary>
    public class CmdImportDeals : BaseCommand
    {
        public CmdImportDeals() : base("Импортировать сделки из Excel", "CmdImportDeals", typeof(WMain)) { }


        #region event handlers

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // No condition is checked, so the command is available in every state.
            e.CanExecute = true;
        }
        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A fresh view is created on each execution, so nothing from a previous import window
            // is reused.
            ExcelImport.ExcellImportView vieww = new ExcelImport.ExcellImportView();
            vieww.ShowDialog();
        }
        #endregion
    }
}
