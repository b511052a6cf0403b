/*
 * Rejects a template name that is blank after trimming, contains any of the characters in
 * INV_CHARS, or ends with a dot, and returns one fixed message for every failure.
 */
using System; 
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;

namespace GALRIRIX.UIBase
{
    public class DocTplRule : BaseValidationRule
    {
        private static char[] INV_LAST_CHARS = { '.' };
        private static char[] INV_CHARS = { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' };

        public DocTplRule()
        {
            ErrorMessage = "Название шаблона не должно быть пустым, содержать недопустимые символы или заканчиваться точкой.";
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strValue = ((value ?? string.Empty) as string).Trim();

            // For an empty string, LastIndexOfAny returns -1, which equals Length - 1, so the dot
            // test also fails it.
            Boolean isValied = strValue != string.Empty;

            if (strValue.IndexOfAny(INV_CHARS) >= 0 || strValue.LastIndexOfAny(INV_LAST_CHARS) == strValue.Length - 1)
            {
                isValied = false;
            }

            return new ValidationResult(isValied, isValied ? null : ErrorMessage);
        }
    }

   
}
