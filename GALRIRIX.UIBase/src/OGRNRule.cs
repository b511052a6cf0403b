/*
 * Validates an optional OGRN field in two stages. An empty value passes. Otherwise the format must
 * be exactly 13 or 15 digits, and then the control digit is checked. ErrorMessage is overwritten
 * on the instance to describe whichever stage failed.
 */
using System; 
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;
using System.Text.RegularExpressions;

namespace GALRIRIX.UIBase
{
    public class OGRNRule : BaseValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strValue = (value ?? string.Empty) as string;
            // Null is turned into an empty string, so it also passes.
            Boolean isValied = strValue == string.Empty;
            if (!isValied)
            {
                Regex patternRegex = new Regex(@"(^\d{13}|^\d{15})$");
                isValied = patternRegex.IsMatch(strValue);
                if (!isValied)
                {
                    ErrorMessage = "Неправильный формат ОГРН - введите 13 или 15 цифр";
                }
                else
                {
                    isValied = IsValid(strValue);
                    if (!isValied)
                    {
                        ErrorMessage = "Неправильный ОГРН - контрольное число неверно";
                    }
                }
            }


            return new ValidationResult(isValied, isValied ? null : ErrorMessage);
        }

        /// <summary>
        /// Takes the number without its last digit modulo len - 2 (11 for 13 digits, 13 for 15),
        /// reduces that modulo 10, and compares it with the last digit. For example,
        /// "1000000000000" has the prefix 10^11, which leaves 10 modulo 11, so c is 0, which
        /// matches the final 0.
        /// </summary>
        private bool IsValid(string strValue)
        {
            int len = strValue.Length;
            var c = Convert.ToInt32(Convert.ToInt64(StringUtils.Left(strValue, len - 1)) % (len - 2));
            c = c % 10;
            return Int32.Parse(StringUtils.Right(strValue, 1)) == c;
        }
    }
}
