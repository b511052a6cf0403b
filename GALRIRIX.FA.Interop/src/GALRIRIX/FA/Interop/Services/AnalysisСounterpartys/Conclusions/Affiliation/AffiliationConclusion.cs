/*
 * Reports the counterparty as free of affiliation unless the affiliation model lists at least one
 * entry.
 */
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.BLL.Domain.Structures.AffiliationModel;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.Affiliation
{
    public class AffiliationConclusion : AnalysisСounterpartysConlcusionBase
    {
        public override string PositiveConclusionText => "Признаков аффилированности контрагента и анализируемого предприятия НЕ обнаружено.";

        public override string NegativeConclusionText => "Между контрагентом и предприятием выявлены признаки аффилированности.";

        public override AnalysisСounterpartysConclusionResponse GetConclusion(IUsedForCounterpartyAnalysisResponse obj)
        {
            var affiliationModel = obj as AffiliationModel;
            // The positive text here means that no affiliation was found. So a missing model, null
            // data or an empty list all yield the positive conclusion, and any entry yields the
            // negative one.
            return affiliationModel?.data?.Count > 0 ? GetNegativeConclusion() : GetPositiveConclusion();
        }

        public override string ToString()
        {
            return nameof(AffiliationConclusion);
        }
    }
}
