/*
 * Checks an INN string for a WPF binding by running it through one shared ValidationContext and
 * one shared WinForms TextBox. Both are created on first use and reused by every later call.
 * Validate wraps the boolean from ValidateINN in a ValidationResult with a fixed error message.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using GALRIRIX.Common;
using GALRIRIX.UIBase;
using log4net;

namespace GALRIRIX.ZALTARIX.UI
{
    public class INNRule : BaseValidationRule
    {
        /// <summary>
        /// Created and initialized once, on first access through ValidationContextInstance, and
        /// shared by all checks.
        /// </summary>
        private static ValidationContext _validationContext;
        private static TextBox _textBoxControl;

        public static ValidationContext ValidationContextInstance
        {
            get
            {
                if (_validationContext == null)
                {
                    _validationContext = new ValidationContext();              
                    _validationContext.Initialize();
                }
                return _validationContext;
            }
        }

        public static TextBox TextBoxControlInstance
        {
            get { return _textBoxControl ?? (_textBoxControl = new TextBox()); }
        }

        public static bool ValidateINN(string inn)
        {
            // Null or empty input is rejected at once, without touching the shared context or text
            // box.
            if( String.IsNullOrEmpty(inn) )
                return false;
            // Every check first calls StartValidation, then puts the text into the shared box and
            // validates it. The result is read back from Validated.
            ValidationContextInstance.StartValidation();
            TextBoxControlInstance.Text = inn;
            ValidationContextInstance.ValidateINN(TextBoxControlInstance);
            return ValidationContextInstance.Validated;
        }

        public override System.Windows.Controls.ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null value is invalid. Any other value is checked through its ToString text.
            return new System.Windows.Controls.ValidationResult(value != null && ValidateINN(value.ToString()),
                                                                 "Неправильный формат ИНН");
        }
    }
}
