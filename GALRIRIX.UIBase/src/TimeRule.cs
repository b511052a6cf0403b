/*
 * Two rules check hour and minute fields through StringUtils.IsHour and IsMinute, using the
 * inclusive ranges 0–23 and 0–59. Empty or null input passes, so an unfilled field is not flagged.
 * Failures return the fixed message set in each constructor.
 */
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;

namespace GALRIRIX.UIBase
{
    public class HourRule : BaseValidationRule
    {
        public HourRule()
        {
            ErrorMessage = "Значение часа должно быть целым числом в интервале от 0 до 23";
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Surrounding spaces are accepted because the value is parsed without trimming, so " 7
            // " is a valid hour.
            if (StringUtils.IsHour((value ?? string.Empty) as string)) { return new ValidationResult(true, null); }
            else { return new ValidationResult(false, ErrorMessage); }
        }
    }

    public class MinuteRule : BaseValidationRule
    {
        public MinuteRule()
        {
            ErrorMessage = "Значение минуты должно быть целым числом в интервале от 0 до 59";
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (StringUtils.IsMinute((value ?? string.Empty) as string)) { return new ValidationResult(true, null); }
            else { return new ValidationResult(false, ErrorMessage); }
        }
    }
}
