/*
 * Opens a VDialog of the given type in a modal WDialog owned by the application's main window and
 * returns ShowDialog's result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
	public sealed class DialogStarter
	{
		private DialogStarter() { }

		/// <summary>
		/// When size is given, the window is fixed to exactly that size through WDialog's second
		/// constructor; a true result means the user saved valid input.
		/// </summary>
		public static bool? Start<TView>(object context
			, Nullable<Size> size = default(Nullable<Size>))
			where TView : VDialog, new()
		{
			// создать диалог
			TView dialog = new TView();
			dialog.DataContext = context;
			WDialog w = size == null ? new WDialog(dialog) : new WDialog(dialog, (Size)size);

			//системные свойства оставляем DialogStarter-у,
			//весь правный заголовок предоставляется из VDialog
			w.Owner = Application.Current.MainWindow;
			w.Title = (dialog == null) || (dialog.Title == null) ? string.Empty : dialog.Title;
			w.Icon = Application.Current.MainWindow.Icon;

			return w.ShowDialog();
		}
	}
}
