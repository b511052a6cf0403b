/*
 * Fails when the trimmed, lower-cased input is already in List, so it can keep a new entry from
 * duplicating an existing one.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;

namespace GALRIRIX.UIBase
{
    public class ListRule : BaseValidationRule
    {
        /// <summary>
        /// Entries are compared exactly, so they must already be trimmed and lower-case to match,
        /// for example "abc" matches input " ABC ".
        /// </summary>
        public List<String> List { get; set; }

        public ListRule()
        {
            ErrorMessage = "Указанное значение уже существует!";
            List = new List<string>();
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strValue = ((value ?? string.Empty) as string).Trim().ToLower();

            Boolean isValied = !List.Contains(strValue);


            return new ValidationResult(isValied, isValied ? null : ErrorMessage);
        }
    }
}
