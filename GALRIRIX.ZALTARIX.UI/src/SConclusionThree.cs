using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
	public class SConclusionThree : SConclusionBase
	{
		public FYesNo PayExpenses
		{
			get
			{
				// Reads as no answer if PayExpenses was never stored.
				return Outputs.PayExpenses.GetValueOrDefault();
			}
			set
			{
				Outputs.PayExpenses = value;
				OnPropertyChanged("PayExpenses");
				OnPropertyChanged("FOutput3");
				SaveOutputs();
			}
		}
		public string FOutput3
		{
		    get
		    {
                // Choosing Yes or No replaces manual text on each read; YourVariant keeps what was typed.
                if (PayExpenses != FYesNo.YourVariant)
                {
                    Outputs.FinAnalysisOutput3 = GetConclusionForOutput3(PayExpenses);
                }

                return Outputs.FinAnalysisOutput3;
		    }
		    set
		    {
                Outputs.FinAnalysisOutput3 = value;
                OnPropertyChanged("FOutput3");
                SaveOutputs();  
		    }
		}
	}
}
