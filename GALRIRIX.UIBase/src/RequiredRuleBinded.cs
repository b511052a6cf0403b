/*
 * Runs the inherited required check only while IsRequired.Value is true, and otherwise always
 * passes. IsRequired must be assigned before validation runs, because it is dereferenced without a
 * null check.
 */
using System.Windows; 
using System.Windows.Controls; 
using System.Globalization;

namespace GALRIRIX.UIBase
{
    public class RequiredRuleBinded : RequiredRule
    {
        public BoolValue IsRequired { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (this.IsRequired.Value)
            {
                return base.Validate(value, cultureInfo);
            }
            else
            {
                return new ValidationResult(true, "");
            }
        }
    }
}
