/*
 * Chooses between a solvency recovery trend and a solvency loss trend for a series of financial
 * periods, then builds the model for the chosen one. GetFactor decides from the last period's КТЛ
 * and КОСОС, and one of two private builders collects the non-null factor values keyed by short
 * date strings. The builder takes the last collected value and asks the matching conclusions class
 * for a conclusion. A separate property decides from settings and the active analysis whether this
 * model is used at all.
 */
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.ReportGeneration.Domain;

namespace GALRIRIX.BLL.Main.RecoveryOrLossFactorSolvency
{
    /// <summary>
    ///     Класс расчета коэффициента восстановления платежеспособности и коэффициента утраты платежспособности
    /// </summary>
    public class RecoveryOrLossFactorSolvency
    {
        /// <summary>
        ///     Класс реализует получения тренда коэффициентов восстановления и утраты платежеспособности
        /// </summary>
        /// <param name="periods">Финансовые периоды</param>
        public RecoveryOrLossFactorSolvencyModel GetFactor(IEnumerable<CPeriod> periods) {
            // Last throws InvalidOperationException on an empty sequence, so at least one period
            // is required.
            var ktl = periods.Last().КТЛ;
            var kosoc = periods.Last().КОСОС;
            // For example, КТЛ 1.5 with КОСОС 0.3 gives recovery because 1.5 < 2, and КТЛ 2.4 with
            // КОСОС 0.05 also gives recovery. КТЛ 2.4 with КОСОС 0.2 gives loss.
            return ktl < 2m || kosoc < 0.1m
                ? GetFactorRecoveryOfSolvency(periods)
                : GetFactorLossOfSolvency(periods);
        }

        /// <summary>
        ///     Истина, если используется модель RecoveryOrLossFactorSolvencyModel в расчете
        /// </summary>
        public bool UseRecoveryOrLossFactorSolvencyModel
        {
            get {
                var settings = Home.Instance.SettingsFacade.GetSettings();
                // A global setting overrides the per-analysis variable. Without it, having no
                // active analysis or leaving the variable unset both yield true.
                if (settings.IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency) {
                    return settings.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency;
                }

                if (Home.Instance.ActiveFinAnalysisId == null)
                {
                    return true;
                }

                var finAnalysis = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(Home.Instance.ActiveFinAnalysisId.Value);
                var variables = Home.Instance.FinAnalizFacade.GetVariables(finAnalysis);
                return variables.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency ?? true;
            }
        }

        private RecoveryOrLossFactorSolvencyModel GetFactorRecoveryOfSolvency(IEnumerable<CPeriod> periods)
        {
            var result = new RecoveryOrLossFactorSolvencyModel {
                IsFactorRecovery = true,
                Values = periods.Where(d => d.КВП != null).Select(d => new KeyValuePair<string, decimal>(d.Date.ToShortDateString(), d.КВП.Value)),
            };

            // This comes from the last period with a non-null КВП, which can be earlier than the
            // period whose ratios chose this branch. If no period has a value, Last throws.
            result.ValueForLastPeriod = result.Values.Last().Value;
            result.Conclusion = RecoveryFactorConclusions.GetConclusion(result.ValueForLastPeriod);
            return result;
        }

        private RecoveryOrLossFactorSolvencyModel GetFactorLossOfSolvency(IEnumerable<CPeriod> periods)
        {
            var result = new RecoveryOrLossFactorSolvencyModel {
                IsFactorRecovery = false,
                Values = periods.Where(d => d.КУП != null).Select(d => new KeyValuePair<string, decimal>(d.Date.ToShortDateString(), d.КУП.Value)),
            };

            result.ValueForLastPeriod = result.Values.Last().Value;
            result.Conclusion = LossFactorConclusions.GetConclusion(result.ValueForLastPeriod);
            return result;
        }
    }
}
