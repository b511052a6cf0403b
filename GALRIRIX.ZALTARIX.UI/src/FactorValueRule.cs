/*
 * Validates factor-value cells in an Xceed data grid. A value is accepted as a decimal or as a
 * currency-formatted string in the current culture. It must lie within a fixed symmetric range and
 * may have no more fractional digits than the precision given to the constructor.
 */
using System;
using System.Windows.Controls;
using System.Globalization;
using Xceed.Wpf.DataGrid.ValidationRules;
using Xceed.Wpf.DataGrid;
namespace GALRIRIX.ZALTARIX.UI
{
  public class FactorValueRule : CellValidationRule
  {
    /// <summary>
    /// Both bounds are inclusive. They keep every accepted value far inside the Int64 range, so the
    /// Int64 cast in Validate cannot overflow.
    /// </summary>
    private decimal MinValue = -922337203685477.58m;
    private decimal MaxValue = 922337203685477.58m;
    //Количество знаков после запятой.
    private Int32 _precision = 3;
    public FactorValueRule(Int32 precision)
      : base()
    {
      _precision = precision;
    }
    public override ValidationResult Validate(object value, CultureInfo culture, CellValidationContext context)
    {
      return Validate(value);
    }
    /// <summary>
    /// Also callable directly without a grid context.
    /// </summary>
    public ValidationResult Validate(Object value)
    {
      decimal numValue = 0;
      if (value is decimal)
      {
        numValue = (decimal)value;
      }
      else
      {
        //пытаемся привести с учетом формата ввода
        if (!TryConvert(value, out numValue))
          return new ValidationResult(false, string.Format("Неверный денежный формат"));
      }
      // CompareTo on the bounds means MinValue <= numValue <= MaxValue.
      if ((MinValue.CompareTo(numValue) <= 0) && (MaxValue.CompareTo(numValue) >= 0))
      {
        // Worked example with precision 2: 1.234 gives 0.234 × 100 = 23.4, which is not whole, so
        // it fails. 1.23 gives exactly 23 and passes. Abs makes negatives behave the same way.
        decimal fractionalPart = (decimal)Math.Abs(numValue - (Int64)numValue) * (decimal)Math.Pow(10, _precision);
        if (fractionalPart - (Int32)fractionalPart != 0)
          return new ValidationResult(false, string.Format("Количество знаков после запятой должно быть не больше {0}", _precision));
        return new ValidationResult(true, null);
      }
      else
        return new ValidationResult(false, string.Format("Значение должно быть в интервале от {0} до {1}", MinValue, MaxValue));
    }

    private bool TryConvert(Object value, out decimal result)
    {
      var format = CultureInfo.CurrentCulture.NumberFormat;
      var val = value as string;
      // Non-string input becomes an empty string, which fails to parse, so LastIndexOf is never
      // reached with null.
      bool isSuccess = decimal.TryParse(val ?? string.Empty, NumberStyles.Currency, format, out result);
      if (isSuccess)
      {
        // Digits after the last currency separator must not exceed the configured
        // _precision.
        var index = val.LastIndexOf(format.CurrencyDecimalSeparator);
        if (index != -1)
        {
          // Example with "," as separator and precision 3: "12,3456" leaves 7 − 2 − 1 = 4 digits,
          // so it is rejected even though it parses.
          isSuccess = val.Length - index - format.CurrencyDecimalSeparator.Length <= _precision;
        }
        isSuccess &= index < val.Length;
      }
      return isSuccess;
    }

  }
}
