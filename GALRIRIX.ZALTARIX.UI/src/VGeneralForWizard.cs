/*
 * Wizard variant of ExtGeneral that only sets its title.
 */
using System.Windows.Controls;
using GALRIRIX.ZALTARIX.UI.Reports;


namespace GALRIRIX.ZALTARIX.UI
{
	public class VGeneralForWizard : ExtGeneral
	{
		public VGeneralForWizard()
		{
			this.Title = "Информация о предприятии";
		}
	}
}
