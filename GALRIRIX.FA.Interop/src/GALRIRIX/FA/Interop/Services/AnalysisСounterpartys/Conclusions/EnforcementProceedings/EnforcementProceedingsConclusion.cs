/*
 * Turns the enforcement proceedings data of a counterparty into a verdict: negative when any
 * listed proceeding is active, positive otherwise, and neutral when there is no data.
 */
using System.Linq;
using GALRIRIX.BLL.Domain.Structures;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.EnforcementProceedings
{
    public class EnforcementProceedingsConclusion : AnalysisСounterpartysConlcusionBase
    {
        public override string PositiveConclusionText => "Действующих исполнительных производств в отношении контрагента НЕ обнаружено.";

        public override string NegativeConclusionText => "В отношении контрагента имеются действующие исполнительные производства.";

        public override AnalysisСounterpartysConclusionResponse GetConclusion(IUsedForCounterpartyAnalysisResponse obj)
        {
            var response = obj as AnalysisCounterpartysModel;

            // Null input or a response of another type gives a neutral, empty verdict.
            if (response == null)
            {
                return GetNeutralConclusion();
            }

            // active приходит текстом: "1" или "true" - производство не окончено
            var hasActive = response.legalList != null && response.legalList.Any(l => l.active == "1" || string.Equals(l.active, "true", System.StringComparison.OrdinalIgnoreCase));
            // A null or empty legalList counts as positive; e.g. active values "0" and "TRUE" give
            // negative because of the second one.
            return hasActive ? GetNegativeConclusion() : GetPositiveConclusion();
        }

        public override string ToString()
        {
            return nameof(EnforcementProceedingsConclusion);
        }
    }
}
