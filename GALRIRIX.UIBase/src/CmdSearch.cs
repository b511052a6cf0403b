/*
 * Ctrl+S command that runs a grid's quick search while the wait cursor is shown.
 */
using System.Windows;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
	public class CmdSearch : BaseCommand
	{
		public CmdSearch()
			: base(
				"Search", "Искать", typeof(VGridBase), new InputGestureCollection(new KeyGesture[] { new KeyGesture(Key.S, ModifierKeys.Control) })
			)
		{
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Read before SetWait; the arrow is put back afterwards only when this captured cursor
			// was the arrow.
			Cursor cursor = Application.Current.MainWindow.Cursor;
			AppCursor.SetWait();
			if (sender is VGridBase)
			{
				(sender as VGridBase).ExecuteQuickSearch();
			}
			if (cursor == Cursors.Arrow)
			{
				AppCursor.SetArrow();
			}
		}
	}
}
