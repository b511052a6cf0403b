/*
 * Converts a nullable DateTime to the Витрина's day.month.year text and parses such text back; a
 * missing date and an empty string stand for each other.
 */
using System;

namespace GALRIRIX.FA.Interop.Services.Datamart.Helper
{
    /// <summary>
    /// Осуществляет преобразование Nullable DateTime к формату Витрины и обратно
    /// </summary>
    public class XMLModelDateHelper
    {
        public static string GetDateString(DateTime? date)
        {
            if(!date.HasValue)
            {
                return string.Empty;
            }

            // For example, 5 March 2021 gives "05.03.2021"; day and month are padded to two
            // digits, the year is not.
            return string.Format("{0:00}.{1:00}.{2}", date.Value.Day, date.Value.Month, date.Value.Year);
        }

        public static DateTime? SetDate(string dateValue)
        {
            if (!string.IsNullOrEmpty(dateValue))
            {
                // Parses with the current culture and throws on text it cannot read.
                return DateTime.Parse(dateValue);
            }

            return null;
        }
    }
}
