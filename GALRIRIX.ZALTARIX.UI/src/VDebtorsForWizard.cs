/*
 * Wizard variant of VDeptors that only sets its title.
 */
namespace GALRIRIX.ZALTARIX.UI
{
	public class VDebtorsForWizard : VDeptors
	{
		public VDebtorsForWizard()
		{
			this.Title = "Выбор предприятия";
		}
	}
}
