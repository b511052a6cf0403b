using System.Windows;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
	/// <summary>
	/// A simple error dialog
	/// </summary>
	public partial class VError : VBase
	{
		/// <summary>
		/// Only builds the XAML; the dialog has no logic of its own.
		/// </summary>
		public VError()
		{
			InitializeComponent();
		}
	}
}
