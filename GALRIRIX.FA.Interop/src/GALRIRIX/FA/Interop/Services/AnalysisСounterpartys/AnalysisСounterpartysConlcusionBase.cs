/*
 * Gives each counterparty check a positive and a negative text and turns its verdict into a
 * response. The negative response is flagged unless a subclass turns the flag off. Subclasses
 * implement GetConclusion and return one of the three helpers.
 */
using GALRIRIX.BLL.Domain.Structures;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys
{
    /// <summary>
    /// Вывод по одной проверке контрагента: положительный, отрицательный или нейтральный (нет данных).
    /// </summary>
    public abstract class AnalysisСounterpartysConlcusionBase
    {
        public abstract string PositiveConclusionText { get; }

        public abstract string NegativeConclusionText { get; }

        /// <summary>
        /// Отрицательный вывод только сообщается и не даёт контрагенту признака
        /// </summary>
        protected virtual bool NegativeConclusionWithoutAttr
        {
            get { return false; }
        }

        public abstract AnalysisСounterpartysConclusionResponse GetConclusion(IUsedForCounterpartyAnalysisResponse obj);

        protected AnalysisСounterpartysConclusionResponse GetPositiveConclusion()
        {
            return new AnalysisСounterpartysConclusionResponse { Text = PositiveConclusionText };
        }

        protected AnalysisСounterpartysConclusionResponse GetNegativeConclusion()
        {
            // IsNegative stays false when a subclass overrides NegativeConclusionWithoutAttr to
            // true, so the text appears without counting as a sign.
            return new AnalysisСounterpartysConclusionResponse { Text = NegativeConclusionText, IsNegative = !NegativeConclusionWithoutAttr };
        }

        protected AnalysisСounterpartysConclusionResponse GetNeutralConclusion()
        {
            // Empty text makes the facade leave this check out of the summary; IsNegative keeps
            // its default false.
            return new AnalysisСounterpartysConclusionResponse { Text = string.Empty };
        }
    }
}
