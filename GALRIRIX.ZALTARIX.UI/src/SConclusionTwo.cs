/*
 * Edits the second conclusion. The chosen recovery procedure generates the output 2 text, unless
 * YourVariant keeps manual text.
 */
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
	public class SConclusionTwo : SConclusionBase
	{
		public FRecoveryProcedure RecoveryProcedure
		{
			get
			{
				// A fresh document gets the default procedure stored and saved on first read.
				// FOutput2 then yields the external-control sentence.
				if (Outputs.RecoveryProcedure == null)
				{
					Outputs.RecoveryProcedure = DefaultRecoveryProcedure;
					SaveOutputs();
				}
				return Outputs.RecoveryProcedure.Value;
			}
			set
			{
				Outputs.RecoveryProcedure = value;
				OnPropertyChanged("RecoveryProcedure");
				OnPropertyChanged("FOutput2");
				SaveOutputs();
			}
		}
		public string FOutput2
		{
		    get
		    {
                if (Outputs.RecoveryProcedure != FRecoveryProcedure.YourVariant)
                {
                    Outputs.FinAnalysisOutput2 = GetConclusionForOutput2(RecoveryProcedure);
                }

                return Outputs.FinAnalysisOutput2;
		    }
		    set
		    {
                Outputs.FinAnalysisOutput2 = value;
                OnPropertyChanged("FOutput2");
                SaveOutputs();  
		    }
		}
	}
}
