using System.Collections.Generic;
using System.Linq;

namespace GALRIRIX.ReportGeneration.Math
{
  /// <summary>
  /// Класс получения экстраюляции.
  /// </summary>
  public static class Extrapolation
  {
  /// <summary>
  /// Посчитать экстрополяцию.
  /// </summary>
  /// <param name="numbers">Массив входных чисел.</param>
  /// <param name="countToCalculate">Колличество выходных чисел.</param>
  /// <returns>Массив чисел.</returns>
      public static IEnumerable<decimal> Calculate(IEnumerable<decimal> numbers, int countToCalculate)
        {
            var temp = new List<decimal>();
            // Builds the first differences; at least two numbers are needed, or Average() throws
            // on the empty list.
            for (int i = 1; i <= numbers.Count() - 1; i++)
            {
                temp.Add(numbers.ElementAt(i) - numbers.ElementAt(i - 1));
            }

            // Mean step per period: for 2, 4, 9 the differences are 2 and 5, so the mean is 3.5.
            var topAverage = temp.Average();
            // The projection starts from the mean of the series, not from its last value: for 2,
            // 4, 9 this is 5, so the outputs are 8.5, 12, ...
            var lastAverage = numbers.Average();
            for (int i = 0; i < countToCalculate; i++)
            {
                // The i-th output adds (i+1) mean steps to the series mean.
                yield return lastAverage + topAverage * (i + 1);
            }
        }
    }
}
