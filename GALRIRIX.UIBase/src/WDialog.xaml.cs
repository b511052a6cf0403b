/*
 * Modal window that hosts a VDialog as its DataContext and closes with DialogResult true only when
 * the dialog validates. Its layout entry is fetched from the application's ConfigHost under the
 * dialog's type name and receives the window bounds when the window closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
	/// <summary>
	/// Universal hosting window for IDialog controls
	/// </summary>
	public partial class WDialog : Window
	{
		private VDialog _editor;
		protected ConfigLayoutDialog _cfg;

		public bool IsValid
		{
			get
			{
				return _editor.IsValid;
			}
		}

		public WDialog(VDialog dialog, Size size) : this(dialog)
		{
			// Minimum, maximum and actual size are all set to the given size, so the window cannot
			// be resized.
			this.MinWidth = this.MaxWidth = this.Width = size.Width;
			this.MinHeight = this.MaxHeight = this.Height = size.Height;
		}

		public WDialog(VDialog dialog) : base()
		{
			InitializeComponent();
			this.Loaded += WDialog_Loaded;
			// The entry is keyed by type name, so every dialog of one class shares a layout;
			// PopLayoutCfg creates the entry on first use.
			_cfg = AppConfig.Instance.HostConfig.PopLayoutCfg(dialog.GetType().Name);
			_editor = dialog;
			DataContext = _editor;
		}

		void WDialog_Loaded(object sender, RoutedEventArgs e)
		{
			Scroller.VerticalScrollBarVisibility = _editor.IsScrollable ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled;
			Validator.UpdateBindingSources(this);
		}

		private void Save_Click(object sender, RoutedEventArgs e)
		{
			if (IsValid)
			{
				// Setting DialogResult closes the modal window and makes ShowDialog return true.
				DialogResult = true;
			}
			else
			{
				Alert.Warning(this, "Некоторые поля заполнены неверно!\r\nИсправьте некорректные значения или отмените результаты редактирования.");
			}
		}

		private void Help_Click(object sender, RoutedEventArgs e)
		{
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Stores the bounds only in the in-memory layout; they reach disk when the ConfigHost
			// is saved through AppDataConfigStorage.
			_cfg.Save(this);
		}
	}
}
