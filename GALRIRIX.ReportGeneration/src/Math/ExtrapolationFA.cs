using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRIRIX.ReportGeneration.Math
{
    /// <summary>
    /// Extrapolation для коэффициентов ФА.
    /// </summary>
    public static class ExtrapolationFA
    {
        /// <summary>
        /// Получить прогноз.
        /// </summary>
        /// <param name="source">Исходные данные.</param>
        /// <param name="stepIsYear">Шаг (по годам - true, по кварталу - false).</param>
        /// <returns>Расчётные данные.</returns>
        public static IEnumerable<KeyValuePair<System.DateTime, decimal>> GetGraph(IEnumerable<KeyValuePair<System.DateTime, decimal>> source, bool stepIsYear)
        {
            // The last actual point is returned first, so the forecast line joins the measured
            // graph.
            var lastDate = source.Last();
            yield return lastDate;

            // Yearly graphs get one forecast point and quarterly graphs get two.
            int secondStep = stepIsYear ? 1 : 2;
            var cnt = 1;
            // The source must have at least two points, or Extrapolation throws when enumerated.
            foreach (var res in Extrapolation.Calculate(source.Select(s => s.Value), secondStep))
            {
                yield return new KeyValuePair<DateTime, decimal>(GetDateByPrediction(lastDate.Key, cnt++, stepIsYear), res);
            }
        }

        /// <summary>
        /// Получить текущую дату.
        /// </summary>
        /// <param name="lastDate">Последняя дата.</param>
        /// <param name="predictionIndex">Шаг предсказания.</param>
        /// <param name="stepIsYear">Тип шага.</param>
        /// <returns>Дата.</returns>
        private static DateTime GetDateByPrediction(DateTime lastDate, int predictionIndex, bool stepIsYear)
        {
            // A quarterly step is three months; for example, forecast 2 after 31 March falls on 30
            // September.
            return stepIsYear ? lastDate.AddYears(predictionIndex) : lastDate.AddMonths(3 * predictionIndex);
        }
    }
}
