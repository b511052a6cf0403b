/*
 * Wizard variant of VCreateFA that only sets its title.
 */
namespace GALRIRIX.ZALTARIX.UI
{
	public class VCreateFAForWizard : VCreateFA
	{
		public VCreateFAForWizard()
		{
			this.Title = "Свойства финанализа";
		}
	}
}
