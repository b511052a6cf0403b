using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Base of the program's validation rules: the message shown when a value fails.
    /// </summary>
    public abstract class BaseValidationRule : ValidationRule
    {
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The value must be given: null fails, and so does blank text unless AllowStringEmpty.
    /// </summary>
    public class RequiredRule : BaseValidationRule
    {
        public bool AllowStringEmpty { get; set; }

        public RequiredRule()
        {
            ErrorMessage = "Поле не может быть пустым!";
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool isValid = value != null && (AllowStringEmpty || !(value is string) || ((string)value).Trim().Length > 0);
            return new ValidationResult(isValid, isValid ? null : ErrorMessage);
        }
    }

    /// <summary>
    /// The text must match Pattern.
    /// </summary>
    public class RegExRule : BaseValidationRule
    {
        public string Pattern { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            bool isValid = Regex.IsMatch((value ?? string.Empty).ToString(), Pattern ?? string.Empty);
            return new ValidationResult(isValid, isValid ? null : ErrorMessage);
        }
    }

    /// <summary>
    /// A given date must lie between MinValue and MaxValue; an empty value passes.
    /// </summary>
    public class DateRule : BaseValidationRule
    {
        public DateTime MinValue { get; set; }

        public DateTime MaxValue { get; set; }

        public DateRule()
        {
            MinValue = DateTime.MinValue;
            MaxValue = DateTime.MaxValue;
            ErrorMessage = "Дата вне допустимого диапазона";
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            DateTime date;
            if (value == null || (value is string && ((string)value).Trim().Length == 0))
            {
                return ValidationResult.ValidResult;
            }
            if (value is DateTime)
            {
                date = (DateTime)value;
            }
            else if (!DateTime.TryParse(value.ToString(), cultureInfo, DateTimeStyles.None, out date))
            {
                return new ValidationResult(false, ErrorMessage);
            }
            bool isValid = date >= MinValue && date <= MaxValue;
            return new ValidationResult(isValid, isValid ? null : ErrorMessage);
        }
    }
}
