/*
 * Holds static text helpers used by the validation rules.
 */
using System; 
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;

namespace GALRIRIX.UIBase
{
    public sealed class StringUtils
    {
        /// <summary>
        /// Null or empty text counts as valid so that optional fields pass. Otherwise the text must
        /// be at most 4 characters once trimmed and must parse as an int, so "-1" and " 12 " also
        /// pass.
        /// </summary>
        public static Boolean IsYear(String s)
        {
            int val;
            String str = s ?? string.Empty;
            if (string.IsNullOrEmpty(str)) { return true; }
            return (str.Trim().Length > 0 && str.Trim().Length <= 4 && int.TryParse(str, out val));
        }

        /// <summary>
        /// As with IsYear, empty counts as valid, and whitespace-only text fails because its
        /// trimmed length is 0.
        /// </summary>
        public static Boolean IsInt(String s)
        {
            int val;
            String str = s ?? string.Empty;
            if (string.IsNullOrEmpty(str)) { return true; }
            return (str.Trim().Length > 0 && int.TryParse(str, out val));
        }

        /// <summary>
        /// Returns 0 for null or empty text, and otherwise int.Parse throws on text that is not a
        /// number or is out of range.
        /// </summary>
        public static Int32 ParseInt(String s)
        {
            if (s == null || s == string.Empty)
            {
                return 0;
            }
            return int.Parse(s, NumberStyles.Integer);
        }

        public static Boolean IsShort(String s)
        {
            short val;
            String str = s ?? string.Empty;
            if (string.IsNullOrEmpty(str)) { return true; }
            return (str.Trim().Length > 0 && short.TryParse(str, out val));
        }

        public static Int16 ParseShort(String s)
        {
            if (s == null || s == string.Empty)
            {
                return 0;
            }
            return short.Parse(s, NumberStyles.Integer);
        }

        public static Boolean IsHour(String s)
        {
            return (IsInt(s, 0, 23));
        }

        public static Boolean IsMinute(String s)
        {
            return (IsInt(s, 0, 59));
        }

        /// <summary>
        /// Both bounds are inclusive, and empty text passes without any range check, so IsHour("")
        /// is true and IsHour("24") is false.
        /// </summary>
        public static Boolean IsInt(String s, int minvalue, int maxvalue)
        {
            int val;
            String str = s ?? string.Empty;
            if (string.IsNullOrEmpty(str)) { return true; }
            return (int.TryParse(str, out val)) && val >= minvalue && val <= maxvalue;
        }

        public static Boolean IsShort(String s, short minvalue, short maxvalue)
        {
            short val;
            String str = s ?? string.Empty;
            if (string.IsNullOrEmpty(str)) { return true; }
            return (short.TryParse(str, out val)) && val >= minvalue && val <= maxvalue;
        }

        /// <summary>
        /// The length is clamped: Right("abc", 5) returns "abc", and a length of 0 or less returns
        /// an empty string.
        /// </summary>
        public static String Right(String s, Int32 length)
        {
            if (s == null || length <= 0) { return string.Empty; }
            if (s.Length <= length) { return s; }
            return s.Substring(s.Length - length);
        }

        /// <summary>
        /// start is 1-based: Mid("abcdef", 3) returns "cdef".
        /// </summary>
        public static String Mid(String s, Int32 start)
        {
            if (s == null) { return string.Empty; }
            if (start > s.Length) { return string.Empty; }
            return s.Substring(start - 1);
        }

        /// <summary>
        /// This is also 1-based and clamps at the end: Mid("abcdef", 2, 3) returns "bcd" because 5
        /// &lt;= 6, while Mid("abcdef", 5, 3) falls through to Substring(4) and returns "ef".
        /// </summary>
        public static String Mid(String s, Int32 start, Int32 length)
        {
            if (s == null || length <= 0) { return string.Empty; }
            if (start > s.Length) { return string.Empty; }
            if (start + length <= s.Length) { return s.Substring(start - 1, length); }
            return s.Substring(start - 1);
        }

        /// <summary>
        /// Returns the whole string when it is shorter than length, so Left("ab", 5) returns "ab".
        /// </summary>
        public static String Left(String s, Int32 length)
        {
            if (s == null || length <= 0) { return string.Empty; }
            if (s.Length >= length) { return s.Substring(0, length); }
            return s;
        }

        /// <summary>
        /// Like IsInt with bounds, empty passes and both limits are inclusive, and parsing uses the
        /// current culture's number format.
        /// </summary>
        public static Boolean IsDouble(String s, double minvalue, double maxvalue)
        {
            double val;
            String str = s ?? string.Empty;
            if (string.IsNullOrEmpty(str)) { return true; }
            return (double.TryParse(str, out val)) && val >= minvalue && val <= maxvalue;
        }
    }
}
