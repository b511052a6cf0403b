using System.Windows.Controls;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// Логика взаимодействия для VRecoveryOrLossFactorSolvency.xaml
	/// </summary>
	public partial class VRecoveryOrLossFactorSolvency : UserControl
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
        public VRecoveryOrLossFactorSolvency()
		{
			// Only loads the XAML layout.
			this.InitializeComponent();
		}
	}
}
