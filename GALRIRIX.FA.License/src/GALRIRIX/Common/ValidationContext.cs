using System.Windows.Forms;

namespace GALRIRIX.Common
{
    /// <summary> Проверка полей формы: ошибка показывается подсказкой у поля </summary>
    internal class ValidationContext
    {
        private readonly ToolTip _toolTip;

        public ValidationContext(ToolTip toolTip)
        {
            _toolTip = toolTip;
            Validated = true;
        }

        public bool Validated { get; private set; }

        /// <summary> Пустое поле допустимо, иначе - целое число </summary>
        public void ValidateInteger(TextBox textBox)
        {
            int value;
            string text = textBox.Text.Trim();
            bool valid = text.Length == 0 || int.TryParse(text, out value);
            _toolTip.SetToolTip(textBox, valid ? string.Empty : "Введите целое число");
            Validated &= valid;
        }
    }
}
