/*
 * Binds Ctrl+S on the factor values page to that page's quick search and shows a wait cursor
 * meanwhile.
 */
using System.Windows.Input;
using System.Collections.Generic;
using GALRIRIX.UIBase;
using GALRIRIX.BLL;
using System.Windows;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Быстрый поиск на странице значений факторов
    /// </summary>
    public class CmdFactorsSearch : BaseCommand
    {
        public CmdFactorsSearch()
            : base(
                "Search",
                "Искать",
                typeof(PFactorValues),
                new InputGestureCollection(new List<KeyGesture>() { new KeyGesture(Key.S, ModifierKeys.Control) }))
        {
        }


        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The main window's cursor is captured first. The arrow is restored only when that
            // captured cursor was the arrow. Otherwise the wait cursor stays, for example when a
            // wait cursor was already showing.
            var saveCursor = System.Windows.Application.Current.MainWindow.Cursor;
            AppCursor.SetWait();
            // Any sender other than PFactorValues runs no search.
            if (sender is PFactorValues) (sender as PFactorValues).ExecuteQuickSearch();
            if (saveCursor == Cursors.Arrow) AppCursor.SetArrow();
        }
    }
}
