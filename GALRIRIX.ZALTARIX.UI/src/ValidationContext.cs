using System.Windows.Forms;
using GALRIRIX.BLL;

namespace GALRIRIX.Common
{
    /// <summary>
    /// Проверка полей ввода (ИНН) для INNRule: Validated ложно, если хотя бы одно поле с начала
    /// проверки неверно.
    /// </summary>
    public class ValidationContext
    {
        public bool Validated { get; private set; }

        public void Initialize()
        {
            Validated = true;
        }

        public void StartValidation()
        {
            Validated = true;
        }

        public void ValidateINN(TextBox textBox)
        {
            Validated &= CustomValidation.IsValidINN(textBox.Text.Trim());
        }
    }
}
