/*
 * Page function that runs a wizard. On Start it stays alive, listens for the start page's Return
 * and navigates there with the data given at construction. When that page returns, WizardReturn is
 * raised with its result and the same data.
 */
using System.Windows.Navigation;

namespace GALRIRIX.UIBase
{
	public class WizardStart : PageFunction<WizardResult>
  {
    public event WizardReturnEventHandler WizardReturn;
    private PWizard StartPage { get; set; }
    private object WizardData { get; set; }

		public WizardStart(PWizard startpage, object data) 
    {
      StartPage = startpage;
      WizardData = data;
	  }

		protected override void Start()
		{
			base.Start();
      this.KeepAlive = true;
      StartPage.Return += new ReturnEventHandler<WizardResult>(wizardPage_Return);
      NavigationService.Navigate(StartPage, WizardData);
		}

    public void wizardPage_Return(object sender, ReturnEventArgs<WizardResult> e)
    {
      if (WizardReturn != null)
        WizardReturn(this, new WizardReturnEventArgs(e.Result, WizardData));
    }
  }
}
