/*
 * Opens files with the program the shell associates with them and shows help files, turning Win32
 * failures into a warning box.
 */
using System.Windows;
using System.ComponentModel;
using System.Diagnostics;
using Xceed.Wpf.DataGrid;

namespace GALRIRIX.UIBase
{
	public sealed class StdFileFunctions
	{
		public static void OpenCustomFile(Window form, string fname, string arguments)
		{
			try
			{
				// Process.Start with a document path uses the file's registered association; a
				// file with no associated program raises Win32Exception.
				Process.Start(fname, arguments);
			}
			catch (Win32Exception exp)
			{
				Alert.Warning(form, "Не удалось открыть файл " + @" """ + fname + @""""
					+ "\n" + exp.Message + "."
					+ "\nПопробуйте изменить расширение этого файла"
					+ " или открыть его средствами операционной системы.");
			}
		}


		/// <summary>
		/// Same as above with no command-line arguments.
		/// </summary>
		public static void OpenCustomFile(Window form, string fname)
		{
			OpenCustomFile(form, fname, string.Empty);
		}

		public static void ShowHelp(System.Windows.Forms.Control ctrl, string fname)
		{
			try
			{
				// Only Win32Exception is caught and reported; other exceptions reach the caller.
				System.Windows.Forms.Help.ShowHelp(ctrl, fname);
			}
			catch (Win32Exception exp)
			{
				Alert.Warning(Application.Current.MainWindow, "Не удалось открыть файл " + @" """ + fname + @""""
					+ "\n" + exp.Message + "."
					+ "\nПопробуйте изменить расширение этого файла"
					+ " или открыть его средствами операционной системы.");
			}
		}
	}
}
