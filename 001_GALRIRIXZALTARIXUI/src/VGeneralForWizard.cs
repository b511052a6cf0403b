using System.Windows.Controls;


namespace GALRIRIX.ZALTARIX.UI
{
	public class VGeneralForWizard : ExtGeneral
	{
		public VGeneralForWizard()
		{
			// Reuses the company form in the wizard, only retitling it.
			this.Title = "Информация о предприятии";
		}
	}
}
