/*
 * Dialog state for the wizard that adds a new manager to a registration request. It edits
 * Home.Instance and holds the entered first, middle and last names as auto-properties that raise
 * no change notification, along with fixed introductory text.
 */
using GALRIRIX.BLL;
using GALRIRIX.UIKernel;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SRequestKey : SDialog<Home>
    {
        public string FirstName
        {
          get;
          set;
        }

        public string MiddleName
        {
            get;
            set;
        }

        public string LastName
        {
          get;
          set;
        }

        public SRequestKey()
        {
            ObjectForEdit = Home.Instance;
        }

        public string RegText
        {
            get
            {
                return @"Мастер создания управляющего позволяет добавить нового управляющего в программу." + "\r\n\r\n" +
                        "Информация по новому управляющему будет добавлена в запрос на регистрацию.";
            }
        }
    }
}
