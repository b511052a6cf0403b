/*
 * Prepares chart data and text for the solvency recovery-or-loss factor over the given periods.
 * The model is computed by RecoveryOrLossFactorSolvency.GetFactor the first time the chart, legend
 * or conclusion is read, then cached for the life of the object. The chart turns each model key
 * into a DateTime, and Minimum and Maximum widen the date range by one day on each side. The
 * legend and conclusion are derived from the same cached model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GALRIRIX.BLL;
using GALRIRIX.ReportGeneration.Domain;
using GALRIRIX.BLL.Main.RecoveryOrLossFactorSolvency;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SRecoveryOrLossFactorSolvency
    {
        public int Interval { get; private set; }
        public string IntervalType { get; private set; }

        private RecoveryOrLossFactorSolvencyModel _recoveryOrLossFactorSolvencyModel;

        private IEnumerable<CPeriod> _periods;
        private FinAnalysisSteps _step;

        #region Конструктор
        public SRecoveryOrLossFactorSolvency(IEnumerable<CPeriod> periods, FinAnalysisSteps step, int interval, string intervalType)
        {
            _periods = periods;
            _step = step;
            Interval = interval;
            IntervalType = intervalType;
        }
        #endregion

        #region Свойства

        /// <summary>
        /// Значения коэффициента на графиках
        /// </summary>
        public IEnumerable<KeyValuePair<DateTime, decimal>> RecoveryOrLossFactorSolvencyChart
        {
            get
            {
                // Each key must be convertible by Convert.ToDateTime. The projected sequence is
                // rebuilt on every read of this property.
                _recoveryOrLossFactorSolvencyModel = _recoveryOrLossFactorSolvencyModel ?? GetRecoveryOrLossFactorSolvencyModel();
                return _recoveryOrLossFactorSolvencyModel.Values.Select(d => new KeyValuePair<DateTime, decimal>(Convert.ToDateTime(d.Key), d.Value));
            }
        }

        /// <summary>
        /// DateTime самой ранней даты на графике минус один день
        /// </summary>
        public DateTime Minimum
        {
            get
            {
                // Enumerates the chart again, and Min throws if the model has no values. For
                // example, an earliest point on day 10 of a month gives day 9.
                return RecoveryOrLossFactorSolvencyChart.Min(d => d.Key).AddDays(-1);
            }
        }

        /// <summary>
        /// DateTime самой поздней даты на графике плюс один день
        /// </summary>
        public DateTime Maximum
        {
            get
            {
                // Same rules as Minimum, but one day is added to the latest date.
                return RecoveryOrLossFactorSolvencyChart.Max(d => d.Key).AddDays(1);
            }
        }

        public string ChartLegend
        {
            get
            {
                _recoveryOrLossFactorSolvencyModel = _recoveryOrLossFactorSolvencyModel ?? GetRecoveryOrLossFactorSolvencyModel();
                // IsFactorRecovery selects between the recovery legend and the loss legend.
                return GetCharLegend(_recoveryOrLossFactorSolvencyModel.IsFactorRecovery);
            }
        }

        public string Conclusion
        {
            get
            {
                _recoveryOrLossFactorSolvencyModel = _recoveryOrLossFactorSolvencyModel ?? GetRecoveryOrLossFactorSolvencyModel();
                return GetStringWithoutHtmlTags(_recoveryOrLossFactorSolvencyModel.Conclusion);
            }
        }
        #endregion

        #region Методы
        private string GetStringWithoutHtmlTags(string input)
        {
            // The lazy .*? removes each tag on its own, so "<b>low</b> level" becomes "low level";
            // a greedy pattern would cut from the first < to the last >. A null conclusion makes
            // Regex.Replace throw.
            return System.Text.RegularExpressions.Regex.Replace(input, @"<.*?>" , string.Empty);
        }

        private RecoveryOrLossFactorSolvencyModel GetRecoveryOrLossFactorSolvencyModel()
        {
            // Creates a new calculator on each call; the callers cache the result, so this runs
            // once per instance.
            var recoveryOrLossFactorSolvency = new RecoveryOrLossFactorSolvency();
            var recoveryOrLossFactorSolvencyModel = recoveryOrLossFactorSolvency.GetFactor(_periods);
            return recoveryOrLossFactorSolvencyModel;
        }

        private string GetCharLegend(bool isFactorRecovery)
        {
            if (isFactorRecovery)
                return "Коэффициент восстановления платежеспособности";
            return "Коэффициент утраты платежеспособности";
        }
        #endregion
    }
}
