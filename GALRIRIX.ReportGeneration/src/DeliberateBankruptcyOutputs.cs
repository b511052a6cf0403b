/*
 * Builds Russian-language conclusions about a debtor's financial indicators, each from a series of
 * date/value pairs in time order. Each public indicator method takes the first and last pairs of
 * the series and writes a conclusion sentence from their dates and values. It then adds an
 * average-rate sentence worked out by GetMeanChangeRate and worded by PrintMeanChangeRateDesc.
 * GetOutputByFactorName picks the indicator method at run time by its exact name, so the method
 * names act as the factor keys callers pass in. The helpers keep no state between calls.
 */
namespace GALRIRIX.ReportGeneration
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Методы выводов по анализам умышленного банкротства.
    /// </summary>
    public class DeliberateBankruptcyOutputs
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public DeliberateBankruptcyOutputs()
        {
            // пустой конструктор
        }

        /// <summary>
        /// Получить средний коэффициент отношения последних показателей.
        /// </summary>
        /// <param name="first">Первый, в порядке времени.</param>
        /// <param name="last">Последний, в порядке времени.</param>
        /// <param name="count"> Кол-во показателей.</param>
        /// <returns>Средний коэффициент.</returns>
        private static double GetMeanChangeRate(double first, double last, int count)
        {
            // Stays 0 when count is not positive or the first value is zero, so the method then
            // returns 0 and the text describes a decrease.
            var rate = 0.0;
            if (count > 0 && (double)first != 0)
            {
                // This is the geometric mean of the per-step ratio over count-1 intervals: first
                // 2, last 2.42 and count 3 give 1.21^(1/2) = 1.1.
                rate = System.Math.Pow(last / first, 1.0 / (count - 1.0));
            }
            // The rate is given as a percentage of the previous value, rounded to two decimals, so
            // 1.1 becomes 110.00. A result of 100 means no change, above 100 growth and below 100
            // decline.
            return System.Math.Round(100 * rate, 2);
        }

        /// <summary>
        /// Вывести описание для изменения (роста, снижения).
        /// </summary>
        /// <param name="val">Значение.</param>
        /// <returns>Описание роста или снижения.</returns>
        private static string PrintMeanChangeRateDesc(double val)
        {
          // Takes the percentage from GetMeanChangeRate, so exactly 100, meaning no change, is
          // still worded as growth.
          return val >= 100 ? "роста" : "снижения";
        }

        /// <summary>
        /// Вывести описание для изменения (возросло,упало).
        /// </summary>
        /// <param name="val">Значение.</param> 
        /// <returns>Описание роста или снижения.</returns>
        private static string PrintChangeDesc(double val)
        {
          // Takes a difference rather than a percentage, so the threshold here is zero, and a zero
          // difference is worded as an increase.
          return val >= 0 ? "возрос" : "снизился";
        }

        /// Показатели способности должника в полной мере рассчитаться по краткосрочным обязательствами за счет денежных средств
        public static DBComplexFactorOutput КАбЛ(IEnumerable<KeyValuePair<System.DateTime, decimal>> parameterData)
        {
            // The series is enumerated three times (First, Last, Count), so it must be
            // re-enumerable and already sorted by date. An empty series makes First throw
            // InvalidOperationException.
            var first = parameterData.First();
            var last = parameterData.Last();
            var meanChangeRate = GetMeanChangeRate((double)first.Value, (double)last.Value, parameterData.Count());
            // The last value is multiplied by 100 to give the share of short-term liabilities that
            // could be paid at once, so 0.35 prints as 35.00%. Values print with two decimals, and
            // dates use the current culture's short date format.
            return new DBComplexFactorOutput
            {
                Conclusion = string.Format(
                    "По состоянию на {0} этот показатель был равен {1}, на {2} его значение было равно {3}. Таким образом, по состоянию на {4} немедленно могли быть погашены не более {5}% краткосрочных обязательств.",
                    first.Key.ToShortDateString(),
                    first.Value.ToString("F2"),
                    last.Key.ToShortDateString(),
                    last.Value.ToString("F2"),
                    last.Key.ToShortDateString(),
                    (last.Value*100).ToString("F2")),
                AverageRate = string.Format("Средний темп {0} значений данного показателя за исследуемый период составил {1}% за квартал.", PrintMeanChangeRateDesc(meanChangeRate), meanChangeRate)
            };
        }

        /// <summary>
        ///  Коэффициент текущей ликвидности (достаточность оборотных средств)
        /// </summary>
        /// <param name="parameterData">Входные данные.</param>
        /// <returns>Выводы.</returns>
        public static DBComplexFactorOutput КТЛ(IEnumerable<KeyValuePair<System.DateTime, decimal>> parameterData)
        {
            // Follows the same first/last/count steps as КАбЛ. The text leaves out dates and
            // judges whether current assets are enough only by whether the last value is at least
            // 1.
            var first = parameterData.First();
            var last = parameterData.Last();
            var meanChangeRate = GetMeanChangeRate((double)first.Value, (double)last.Value, parameterData.Count());
            return new DBComplexFactorOutput
            {
                Conclusion = string.Format(
                    "За исследуемый период изменялся следующим образом: с {0} до {1}. Таким образом, можно сделать вывод о {2} у Должника оборотных активов для осуществления хозяйственной деятельности.",
                    first.Value.ToString("F2"),
                    last.Value.ToString("F2"),
                    last.Value >= 1 ? "достаточности" : "нехватке"),
                AverageRate = string.Format("Средний темп {0} значений данного показателя за исследуемый период составил {1}% за квартал.", PrintMeanChangeRateDesc(meanChangeRate), meanChangeRate)
            };
        }

        /// <summary>
        /// Показатели обеспеченности обязательств должника его активами
        /// </summary>
        /// <param name="parameterData">Входные данные.</param>
        /// <returns>Выводы.</returns>
        public static DBComplexFactorOutput ПООДеА(IEnumerable<KeyValuePair<System.DateTime, decimal>> parameterData)
        {
            // Follows the same steps as КТЛ but shows both dates. A last value of 1 or more is
            // worded as sufficient coverage, while 0.8 is worded as insufficient.
            var first = parameterData.First();
            var last = parameterData.Last();
            var meanChangeRate = GetMeanChangeRate((double)first.Value, (double)last.Value, parameterData.Count());
            return new DBComplexFactorOutput
            {
                Conclusion = string.Format("По состоянию на {0} принимал значение, равное {1}, по состоянию на {2} - {3}. Таким образом, можно сделать вывод о {4} степени обеспеченности обязательств Должника",
                    first.Key.ToShortDateString(),
                    first.Value.ToString("F2"),
                    last.Key.ToShortDateString(),
                    last.Value.ToString("F2"),
                    last.Value >= 1 ? "достаточной" : "недостаточной"),
                AverageRate = string.Format("Средний темп {0} значений данного показателя за исследуемый период составил {1}% за квартал.", PrintMeanChangeRateDesc(meanChangeRate), meanChangeRate)
            };
        }

        /// <summary>
        /// Степень платёжеспособности должника по текущим обязательствам (коэффициент ликвидности)
        /// </summary>
        /// <param name="parameterData">Входные данные.</param>
        /// <returns>Выводы.</returns>
        public static DBComplexFactorOutput СПпТО(IEnumerable<KeyValuePair<System.DateTime, decimal>> parameterData)
        {
            var first = parameterData.First();
            var last = parameterData.Last();
            var meanChangeRate = GetMeanChangeRate((double)first.Value, (double)last.Value, parameterData.Count());
            // The template uses {4} before {3}, so the change word from PrintChangeDesc comes
            // before the last value. With first 6 and last 4 the difference is -2, so the text
            // says the need fell to 4.00 months of revenue.
            return new DBComplexFactorOutput
            {
                Conclusion = string.Format(
                    "Если для погашения текущих обязательств по состоянию на {0} должнику требовались денежные средства в размере {1}-тимесячной выручки, то по состоянию на {2} этот показатель {4} до величины выручки за {3} месяца.",
                    first.Key.ToShortDateString(),
                    first.Value.ToString("F2"),
                    last.Key.ToShortDateString(),
                    last.Value.ToString("F2"),
                    PrintChangeDesc((double)(last.Value - first.Value))),
                AverageRate = string.Format("Средний темп {0} значений данного показателя за исследуемый период составил {1}% за квартал.", PrintMeanChangeRateDesc(meanChangeRate), meanChangeRate)
            };
        }

        /// <summary>
        /// Метод выбирающий метод для визуализации.
        /// </summary>
        /// <param name="factorName">Имя фактора.</param>
        /// <param name="parameterData">Входные данные.</param>
        /// <returns>Выходные данные выводов.</returns>
        public static DBComplexFactorOutput GetOutputByFactorName(string factorName, IEnumerable<KeyValuePair<System.DateTime, decimal>> parameterData)
        {
            // GetMethod(string) finds only public methods, so the private helpers can never be
            // chosen, and factorName must match a method name exactly. An unknown name makes
            // GetMethod return null, so the call throws. The static method is invoked with a null
            // target and the series as its only argument, and its result is cast back with as.
            return typeof(DeliberateBankruptcyOutputs).GetMethod(factorName).Invoke(null, new object[] { parameterData }) as DBComplexFactorOutput;
        }

    }
}
