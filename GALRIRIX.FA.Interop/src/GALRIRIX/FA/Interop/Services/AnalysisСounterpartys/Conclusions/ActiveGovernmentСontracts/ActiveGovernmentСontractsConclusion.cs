/*
 * Decides whether the counterparty has state contracts under 44-FZ or 223-FZ. It sums the contract
 * counts from the last three calendar years and maps the result to a positive, negative or neutral
 * conclusion from the base class.
 */
using GALRIRIX.BLL.Domain.Structures;
using System;
using System.Linq;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.ActiveGovernmentСontracts
{
    public class ActiveGovernmentСontractsConclusion : AnalysisСounterpartysConlcusionBase
    {
        public override string PositiveConclusionText => "Обнаружены госконтракты по 44-ФЗ и/или 223-ФЗ, заключенные с контрагентом.";

        public override string NegativeConclusionText => "НЕ обнаружены госконтракты по 44-ФЗ и/или 223-ФЗ, заключенные с контрагентом.";

        protected override bool NegativeConclusionWithoutAttr => true;

        public override AnalysisСounterpartysConclusionResponse GetConclusion(IUsedForCounterpartyAnalysisResponse obj)
        {
            var response = obj as AnalysisCounterpartysModel;

            // Any input that is not an AnalysisCounterpartysModel, including null, gets the
            // neutral conclusion rather than a verdict.
            if (response == null)
            {
                return GetNeutralConclusion();
            }

            // For current year Y the keys are "Y", "Y-1" and "Y-2" as strings, matched against the
            // dictionary keys of each law's contract table.
            var lastThreeYears = new[] { DateTime.Now.Year.ToString(), DateTime.Now.AddYears(-1).Year.ToString(), DateTime.Now.AddYears(-2).Year.ToString() };
            var governmentСontracts44FZ = response.governmentСontracts.fz44.Where(d => lastThreeYears.Contains(d.Key)).Sum(d => d.Value);
            var governmentСontracts223FZ = response.governmentСontracts.fz223.Where(d => lastThreeYears.Contains(d.Key)).Sum(d => d.Value);
            // A single contract in either table within the window is enough for the positive
            // conclusion. All-zero or missing years give the negative one.
            return governmentСontracts44FZ + governmentСontracts223FZ > 0 ? GetPositiveConclusion() : GetNegativeConclusion();
        }

        public override string ToString()
        {
            return nameof(ActiveGovernmentСontractsConclusion);
        }
    }
}
