// Стенд-ин: настоящая форма показывает страницу регистрации сервера лицензий (сервис входа),
// который здесь не воссоздан. Эта форма только сообщает, что регистрация недоступна.
using System.Drawing;
using System.Windows.Forms;

namespace GALRIRIX.FA.License.LicenseOnline.UI.Registration
{
    internal class RegistrationForm : Form
    {
        public enum RegistrationFormView
        {
            Full, BlockingWorkplace
        }

        public RegistrationForm(RegistrationFormView view)
        {
            Text = view == RegistrationFormView.Full ? "Регистрация программы" : "Блокировка рабочего места";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 110);

            var label = new Label
            {
                Text = "Сервер лицензий недоступен: онлайн-регистрация и блокировка рабочего места не выполняются.",
                Location = new Point(12, 12),
                Size = new Size(336, 48)
            };
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(273, 72) };
            Controls.Add(label);
            Controls.Add(buttonOk);
            AcceptButton = buttonOk;
        }

        /// <summary> Регистрация через эту форму не проходит никогда </summary>
        public bool IsSuccessRegistration()
        {
            return false;
        }
    }
}
