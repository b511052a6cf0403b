/*
 * A one-way binding converter that cuts a string to a start index and optional length read from a
 * comma-separated parameter and appends "..."; converting back yields null.
 */
using System;
using System.Windows.Data;

namespace GALRIRIX.UIBase.Core
{
    public class StringSubstringConverter : IValueConverter
    {
        private const string end = "...";

        #region BR
        private string SafeSubstring(string str, int startIndex, int? length)
        {
            string retVal;
            if (length != null)
            {
                // Strings that would gain little from cutting come back whole, ignoring the start
                // index: with length 8, any string of up to 11 characters is returned unchanged.
                if (length + end.Length > str.Length - 1)
                {
                    return str;
                }
            }

            retVal = string.Empty;
            // Past the check above, a non-null length is at most the string length minus four, so
            // the else branch runs only when no length was given; "Hello" with start 2 gives
            // "llo...".
            if (length != null && length <= str.Length)
            {
                retVal = str.Substring(startIndex, (int)length);
            }
            else
            {
                retVal = str.Substring(startIndex);
            }

            return String.Format("{0}{1}", retVal, end);
        }
        #endregion

        #region Events...
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                int startIndex = 0;
                int? length = null;
                // A null parameter, a non-numeric part or a range past the string end throws and
                // falls to the catch, giving an empty string; more than two parts return the value
                // as it is.
                string[] parameters = parameter.ToString().Split(',');
                if (parameters.Length == 1)
                {
                    startIndex = System.Convert.ToInt32(parameters[0]);
                }
                else if (parameters.Length == 2)
                {
                    startIndex = System.Convert.ToInt32(parameters[0]);
                    length = System.Convert.ToInt32(parameters[1]);
                }
                else
                {
                    return value;
                }

                return SafeSubstring(value.ToString(), startIndex, length);
            }
            catch
            {
                return string.Empty;
            }
        }

        public object ConvertBack(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
