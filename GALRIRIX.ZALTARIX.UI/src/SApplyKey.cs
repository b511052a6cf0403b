/*
 * Dialog state for the key-application wizard, editing Home.Instance. It holds the key text in a
 * notifying property and supplies a fixed introductory message.
 */
using GALRIRIX.BLL;
using GALRIRIX.UIKernel;
using log4net;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SApplyKey : SDialog<Home>
    {
        public string KeyText
        {
            get { return _keytext; }
            // Raising the change lets bound text boxes refresh when code-behind fills the key from
            // the clipboard or a file.
            set { _keytext = value; OnPropertyChanged("KeyText"); }
        }

        public string WelcomeText
        {
            get
            {
                return 
                 "Сейчас будет произведено обновление регистрационного ключа программы.\n\n\n" +
                 "По всем вопросам защиты и авторизации обращайтесь в Сервисный Центр компании Альфасофт.";
            }
        }

        private string _keytext;

        public SApplyKey()
        {
            ObjectForEdit = Home.Instance;
        }
    }
}
