/*
 * Checks a list of OKVED codes. Each code is two digits followed by up to two ".d" or ".dd" parts,
 * and codes are separated by commas. The space check only picks the message. The pass or fail
 * result always comes from the regex.
 */
using System; 
using System.Linq; 
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;
using System.Text.RegularExpressions;

namespace GALRIRIX.UIBase
{
    public class OKVEDRule : RegExRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strValue = (value ?? string.Empty) as string;
            // The regex accepts "01.11,02.2" and rejects "011", and an empty string fails because
            // at least one code is required.
            Regex patternRegex = new Regex(@"^(((\d{2})(\.(\d{1,2})){0,2})(?!\d+)((\,|\s*\,)(\r\n|\ )*)?)+$");
            Boolean isValied = patternRegex.IsMatch(strValue);
            // Input with spaces can still pass, since the pattern allows spaces after a comma, and
            // in that case the message is dropped.
            if (strValue.Contains(" ") && strValue != string.Empty)
            {
                ErrorMessage = @"Запрещен ввод пробелов. Для ввода нескольких ОКВЭД используйте запятую.";
                return new ValidationResult(isValied, isValied ? null : ErrorMessage);
            }
            ErrorMessage = "Некорректный формат ОКВЭД. \nФормат ОКВЭД : xx.x(x).x(x)";
            return new ValidationResult(isValied, isValied ? null : ErrorMessage);
        }
    }
}
