/*
 * Edits the first conclusion. The AvailablePayment answer picks the generated text for output 1
 * and also the procedure text for output 2.
 */
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
	public class SConclusionOne : SConclusionBase
	{
		public FYesNo AvailablePayment
		{
			get
			{
				// Reads as no answer if AvailablePayment was never stored.
				return Outputs.AvailablePayment.GetValueOrDefault();
			}
			// FOutput1 is raised so the view re-reads it, and its text is regenerated for the new
			// answer.
			set
			{
				Outputs.AvailablePayment = value;
				OnPropertyChanged("AvailablePayment");
				OnPropertyChanged("FOutput1");
				SaveOutputs();
			}
		}
        public string FOutput1
        {
            get
            {
                // Any answer but YourVariant overwrites both output texts on each read. Yes sets
                // the external-control procedure and No sets the fixed sentence. The getter itself
                // does not save them.
                if (AvailablePayment != FYesNo.YourVariant)
                {
                    if (AvailablePayment == FYesNo.Yes)
                    {
                        Outputs.FinAnalysisOutput2 = GetConclusionForOutput2(FRecoveryProcedure.ExternalControl);
                    }
                    else if (AvailablePayment == FYesNo.No)
                    {
                        Outputs.FinAnalysisOutput2 = "Ввести в отношении Должника процедуру конкурсного производства на основании данного документа";
                    }
                    Outputs.FinAnalysisOutput1 = GetConclusionForOutput1(AvailablePayment);
                }

                return Outputs.FinAnalysisOutput1;
            }
            set
            {
                Outputs.FinAnalysisOutput1 = value;
                OnPropertyChanged("FOutput1");
                SaveOutputs();
            }
        }
	}
}
