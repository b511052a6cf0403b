/*
 * Helpers for showing periods by quarter: QuarterUtils maps the month of a date to quarter 1 to 4,
 * and three one-way WPF converters use it to give a quarter label, a margin for each quarter, and
 * a visibility that hides periods with the minimum date. ConvertBack returns null in each
 * converter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Утилиты по рассчету квартала.
    /// </summary>
    internal static class QuarterUtils
    {
        /// <summary>
        /// Возвращает номер квартала по указанной дате.
        /// </summary>
        /// <param name="date">Дата.</param>
        /// <returns>Номер квартала.</returns>
        public static int GetQuarter(DateTime date)
        {
            // Adding 2 before dividing by 3 rounds the month up to its quarter: January (3/3)
            // gives 1, March (5/3) gives 1, April (6/3) gives 2, December (14/3) gives 4.
            return (int)Math.Floor((decimal)(date.Month + 2) / 3);
        }
    }

    /// <summary>
    /// Конвертор DateTime -> Номер квартала.
    /// </summary>
    public class DateToQuarterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // System.Convert.ToDateTime turns null into DateTime.MinValue, which gives quarter 1.
            DateTime dt = System.Convert.ToDateTime(value);
            return string.Format("Квартал {0}", QuarterUtils.GetQuarter(dt));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Конвертер пустого периода.
    /// </summary>
    public class CrutchDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime dt = System.Convert.ToDateTime(value);
            // Items dated DateTime.MinValue are hidden but keep their layout space, because
            // Hidden, unlike Collapsed, still reserves room.
            return dt == DateTime.MinValue ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }


    /// <summary>
    /// Конвентер для определения отступа.
    /// </summary>
    public class MarginQuarterConverter : IValueConverter
    {
        /// <summary>
        /// Quarters 1 and 3 get a left margin and quarters 2 and 4 a right one; quarters 1 and 2
        /// get a top margin and quarters 3 and 4 a bottom one.
        /// </summary>
        private readonly Thickness Quarter_1 = new Thickness(10, 5, 0, 0);
        private readonly Thickness Quarter_2 = new Thickness(0, 5, 10, 0);
        private readonly Thickness Quarter_3 = new Thickness(10, 0, 0, 5);
        private readonly Thickness Quarter_4 = new Thickness(0, 0, 10, 5);

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.DateTime dt = System.Convert.ToDateTime(value);

            switch (QuarterUtils.GetQuarter(dt))
            {
                case (1): return Quarter_1;
                case (2): return Quarter_2;
                case (3): return Quarter_3;
                case (4): return Quarter_4;
                // GetQuarter yields 1 to 4 for any valid month; DoNothing would leave the target
                // value unchanged.
                default: return System.Windows.Data.Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
