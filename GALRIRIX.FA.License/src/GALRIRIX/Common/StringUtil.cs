/*
 * Formats and parses license dates in fixed day.month.year forms with the invariant culture, so
 * the text does not depend on regional settings.
 */
using System;
using System.Globalization;

namespace GALRIRIX.Common
{
    /// <summary> Даты в файле лицензии </summary>
    internal static class StringUtil
    {
        private const string DATE_FORMAT = "dd.MM.yyyy";
        private const string DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm:ss";

        public static string FormatDate(DateTime date)
        {
            // Always includes the time of day, so only ParseDate with withTime true reads this
            // output back.
            return date.ToString(DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary> DateTime.MinValue, если строка не дата </summary>
        public static DateTime ParseDate(string s, bool withTime)
        {
            DateTime date;
            // The match must be exact, including two-digit day and month and, with time, seconds.
            // Any other text, null included, gives MinValue.
            return DateTime.TryParseExact(s, withTime ? DATE_TIME_FORMAT : DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                ? date : DateTime.MinValue;
        }
    }
}
