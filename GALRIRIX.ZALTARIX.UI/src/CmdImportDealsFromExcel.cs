/*
 * Always-enabled command that opens the deals import dialog modally with an Excel-based import
 * source; ShowDialog blocks until the user closes the dialog, and its result is not used.
 */
using System.Windows.Input;
using GALRIRIX.ZALTARIX.UI.DealsImport;
using GALRIRIX.ZALTARIX.UI.DealsImport.Excel;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Команда импорта операций из Excel
    /// </summary>
    public class CmdImportDealsFromExcel : BaseCommand
    {
        public CmdImportDealsFromExcel() : base("Импортировать сделки из Excel", "CmdImportDealsFromExcel", typeof (WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DealsImportView importView = new DealsImportView(new ExcelDealsImport());
            importView.ShowDialog();
        }
    }
}
