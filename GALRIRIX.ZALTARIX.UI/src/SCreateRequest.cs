/*
 * Dialog state for creating a registration request. The constructor fetches the request text from
 * Home.Instance once and stores it in a notifying property, which the save page later writes to a
 * file.
 */
using GALRIRIX.BLL;
using GALRIRIX.UIKernel;
using log4net;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SCreateRequest : SDialog<Home>
    {
        public string RequestText
        {
            get { return _request; }
            set { _request = value; OnPropertyChanged("RequestText"); }
        }

        public string WelcomeText
        {
            get
            {
                return 
                 "Сейчас будет создан запрос на регистрацию.\n\n\n" +
                 "По всем вопросам обращайтесь в Сервисный Центр компании Альфасофт.";
            }
        }

        private string _request;

        public SCreateRequest()
        {
            RequestText = Home.Instance.RequestText();
        }
    }
}
