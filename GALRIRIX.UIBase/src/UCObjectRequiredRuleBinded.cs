/*
 * While IsRequired.Value is true, rejects a null value and, unless AllowStringEmpty is set, a
 * value whose text is the literal "Не указан". Otherwise it always passes. IsRequired must be
 * assigned before validation runs.
 */
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;

namespace GALRIRIX.UIBase
{
    public class UCObjectRequiredRuleBinded : RequiredRule
    {
        public BoolValue IsRequired { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (this.IsRequired.Value)
            {
                bool validationResult = value != null && (value.ToString() != "Не указан" || AllowStringEmpty);
                return new ValidationResult(validationResult, validationResult ? null : ErrorMessage);
            }
            else
            {
                return new ValidationResult(true, "");
            }
        }
    }
}
