/*
 * Turns decimals into display text for WPF bindings and parses such text back. CurrencyConverter
 * does the work, and its settable properties control the number format, an appended currency
 * symbol and showing negative numbers in parentheses. NullableCurrencyConverter and
 * CurrencyOrStringConverter create a new CurrencyConverter on each call with its default settings
 * and hand it the values it can handle. CurrencyColorConverter picks a brush from a value's sign.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using System.Text.RegularExpressions;
using Xceed.Wpf.DataGrid;

namespace GALRIRIX.UIKernel
{
   [ValueConversion(typeof(decimal), typeof(string))]
   public class CurrencyConverter : IValueConverter
   {
     #region IValueConverter implementations

     /// <summary>
     /// When false, ConvertBack returns null.
     /// </summary>
     public bool CanConvertBack { get; set; }
     public bool AddCurrencySymbol { get; set; }
     /// <summary>
     /// Chooses the thousands symbol over the plain one, but only when no symbol has been set on
     /// CurrencySymbol.
     /// </summary>
     public bool IsThousand { get; set; }
     /// <summary>
     /// When true, a negative value is shown as its absolute value in parentheses.
     /// </summary>
     public bool IsFormatingNegative { get; set; }
     public string Format { get; set; }
     
     private string _currencySymbolUser;
     
     public string CurrencySymbol 
     { 
       // A symbol set on the property is used unless it is null or empty. Otherwise the result is
       // one of the two static symbols below.
       get
       {
         if (string.IsNullOrEmpty(_currencySymbolUser))
           return (IsThousand ?  AppThousandCurrencySymbol : AppCurrencySymbol);

         return _currencySymbolUser;
       }
       set
       {
         _currencySymbolUser = value;
       }
     }

     /// <summary>
     /// These are read from the Locale once, when the type is initialised, so later locale changes
     /// are not picked up. The leading space separates the symbol from the number.
     /// </summary>
     private static string AppCurrencySymbol = " " + GALRIRIX.BLL.Locale.Instance.SymCurrency;
     private static string AppThousandCurrencySymbol = " " + GALRIRIX.BLL.Locale.Instance.SymCurrencyThousands;
      
     //--------------------------------------------------------------------------
       public CurrencyConverter()
       {
           AddCurrencySymbol = false;
           CanConvertBack = true;
           Format = "C";
       }
     //--------------------------------------------------------------------------
       public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
       {
         // For both null and the empty string this returns an empty string.
         if (value == null || object.Equals(string.Empty, value))
           return String.Format(CultureInfo.CurrentCulture, "{0}", value);

         // The value is read with the binding's culture, but the text below is built with
         // CurrentCulture.
         decimal d = System.Convert.ToDecimal(value, culture);
         bool formatNegative = (d < 0 && IsFormatingNegative);
         decimal newD = (formatNegative) ? Math.Abs(d) : d;
         string modifiedValue = (AddCurrencySymbol) ? newD.ToString(Format, CultureInfo.CurrentCulture.NumberFormat) + CurrencySymbol : newD.ToString(Format, CultureInfo.CurrentCulture.NumberFormat);
         // With IsFormatingNegative set, -5 becomes 5 and is formatted with Format, with
         // CurrencySymbol appended if AddCurrencySymbol is set, and then wrapped as "(…)".
         return (formatNegative) ? string.Format("({0})", modifiedValue) : modifiedValue;
       }
     //--------------------------------------------------------------------------
       public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
       {
         if (!CanConvertBack)
             return null;

         // Only spaces, including non-breaking ones, are removed as grouping, and a comma or dot is
         // then taken as the decimal separator.
         var strValue = (value as string ?? string.Empty).Replace(" ", "").Replace("\u00A0", "").Replace("\u202F", "").Trim();

         // The leading parenthesis is removed so the minus, digits and separator can match. At
         // most two decimals are kept, so "12.345" gives "12.34". The pattern can match nothing at
         // position 0, so text that starts with some other character gives an empty match and
         // returns 0.
         string valStr = Regex.Match(strValue.TrimStart('('), @"-?\d*[\,\.]?\d{0,2}").Value;
         if (string.IsNullOrEmpty(valStr))
             return 0;

         decimal dec;

         // Dots become commas and the text is parsed with the current culture. If parsing fails,
         // the result is null.
         if (!decimal.TryParse(valStr.Replace('.', ','), NumberStyles.Number, null, out dec))
           return null;

         // Text of the form "(12.50)" yields 12.50, which is then negated to -12.50.
         return (strValue.StartsWith("(") && strValue.EndsWith(")") ? dec *= -1 : dec);
       }

     #endregion
   }

   [ValueConversion(typeof(decimal?), typeof(string))]
   public class NullableCurrencyConverter : IValueConverter
   {
     #region IValueConverter implementations
     //--------------------------------------------------------------------------
       public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
       {   
         // A null value becomes an empty string. A value that is not a decimal makes this cast
         // throw.
         decimal? val = (decimal?) value;
         if (val.HasValue)
         {
             return new CurrencyConverter().Convert(val.Value, targetType, parameter, culture);
         }
         return string.Empty;
       }
     //--------------------------------------------------------------------------
       public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
       {
         // Null, empty or non-string input returns null, so clearing the box clears the nullable
         // value instead of storing 0.
         if (string.IsNullOrEmpty(value as string))
           return null;

         return new CurrencyConverter().ConvertBack(value, targetType, parameter, culture);
       }

     #endregion
   }

   [ValueConversion(typeof(object), typeof(Brush))]
   public class CurrencyColorConverter : IValueConverter
   {
     public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
     {
         // The brush is looked up on every call, even when it will not be used. If the main window
         // has no such resource, plain green is used.
         var brushGreen = System.Windows.Application.Current.MainWindow.TryFindResource("StatusGreenBrush") as SolidColorBrush;
         if (value is decimal)
         {
             decimal d = (decimal) value;
             if (d < 0)
                 return Brushes.Red;
             if (d > 0)
                 return brushGreen ?? Brushes.Green;

         }
         
       // Zero and values that are not decimals are drawn in black.
       return Brushes.Black;      
     }

     public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
     {
       return null;
     }
   }

    [ValueConversion(typeof(object), typeof(string))]
    public class CurrencyOrStringConverter : IValueConverter
    { 
         public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is neither a decimal nor a string gives null.
            if (value is decimal)
                return new CurrencyConverter().Convert(value, targetType, parameter, culture);
            else
                return value as string;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
