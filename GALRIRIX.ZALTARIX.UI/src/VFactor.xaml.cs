/*
 * Code-behind for a user control that only loads its XAML layout.
 */
namespace GALRIRIX.ZALTARIX.UI
{
	using System.Windows.Controls;

	public partial class VFactor : UserControl
	{
		#region Constructor

		public VFactor()
		{
			InitializeComponent();
		}


		#endregion Constructor
	}
}
