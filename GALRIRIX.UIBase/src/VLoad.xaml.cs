/*
 * Waiting indicator that shows its Message text by making it the DataContext on Loaded, so Message
 * must be set before the control loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
	/// <summary>
	/// Индикатор ожидания загрузки
	/// </summary>
	public partial class VLoad : VBase
	{
		private string _message = "Подождите, идет загрузка…";

		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}

		public VLoad()
		{
			InitializeComponent();
		}

		private void VLoad_Loaded(object sender, RoutedEventArgs e)
		{
			DataContext = Message;
		}
	}
}
