/*
 * Turns the mass-registration data of a counterparty into a verdict: negative if either the
 * address flag or the leader flag is set, and positive if neither is.
 */
using GALRIRIX.BLL.Domain.Structures;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.MassAddress
{
    public class MassAddressConclusion : AnalysisСounterpartysConlcusionBase
    {
        public override string PositiveConclusionText => "Признаков массового адреса регистрации и массового руководителя у контрагента НЕ обнаружено.";

        public override string NegativeConclusionText => "У контрагента выявлены признаки массового адреса регистрации и/или массового руководителя.";

        public override AnalysisСounterpartysConclusionResponse GetConclusion(IUsedForCounterpartyAnalysisResponse obj)
        {
            // Null input, another response type or a missing mass block all lead to a neutral
            // verdict.
            var mass = (obj as AnalysisCounterpartysModel)?.mass;

            if (mass == null)
            {
                return GetNeutralConclusion();
            }

            return mass.isMassAddress || mass.isMassLeader ? GetNegativeConclusion() : GetPositiveConclusion();
        }

        public override string ToString()
        {
            // This name is the key of this conclusion in the facade's GetNegativeConclusions.
            return nameof(MassAddressConclusion);
        }
    }
}
