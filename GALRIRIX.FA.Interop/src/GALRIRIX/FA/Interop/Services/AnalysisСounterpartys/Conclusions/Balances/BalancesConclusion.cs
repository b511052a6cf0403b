/*
 * Checks whether the counterparty's accounting statements exist for the most recent year that
 * should already be published. It picks that year from the current date and fills it into both
 * conclusion texts. It then scans the balance dates and returns positive on the first match,
 * negative otherwise, or neutral when no balances model is given.
 */
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.FA.Interop.Services.Rosstat;
using System;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.Balances
{
    public class BalancesConclusion : AnalysisСounterpartysConlcusionBase
    {
        private string _positiveConclusionText = "ИМЕЮТСЯ сведения о бухгалтерской отчетности контрагента за {0} год.";

        private string _negativeConclusionText = "Данные о бухгалтерской отчетности контрагента за {0} год НЕ обнаружены.";

        private int _searchingYear;

        public override string PositiveConclusionText
        {
            get { return _positiveConclusionText; }
        }

        public override string NegativeConclusionText
        {
            get { return _negativeConclusionText; }
        }

        public override AnalysisСounterpartysConclusionResponse GetConclusion(IUsedForCounterpartyAnalysisResponse obj)
        {
            var listBalancesByDateModel = obj as ListBalancesByDateModel;

            if (listBalancesByDateModel == null)
            {
                return GetNeutralConclusion();
            }

            // Statements for a year are looked for only from July of the next year on. In month 5
            // of year Y the target is Y-2, and in month 9 it is Y-1.
            var offset = DateTime.Now.Month < 7 ? -2 : -1;
            _searchingYear = DateTime.Now.AddYears(offset).Year;
            // The year has to be placed into the {0} templates before any conclusion object is
            // built, because the conclusions read these texts.
            PrepareConclusionText();

            foreach (var balancesByDateModel in listBalancesByDateModel.balancesByDateModels)
            {
                // Each date string is parsed with DateTime.Parse, so a date it cannot parse throws
                // here.
                var date = DateTime.Parse(balancesByDateModel.date);

                // Only the year is compared; any single statement dated in the target year is
                // enough. An empty list falls through to the negative conclusion.
                if (date.Year == _searchingYear)
                {
                    return GetPositiveConclusion();
                }
            }

            return GetNegativeConclusion();
        }

        private void PrepareConclusionText()
        {
            _positiveConclusionText = string.Format(_positiveConclusionText, _searchingYear);
            _negativeConclusionText = string.Format(_negativeConclusionText, _searchingYear);
        }

        public override string ToString()
        {
            return nameof(BalancesConclusion);
        }
    }
}
