/*
 * Holds the Datamart account's login and password for editing. The constructor takes the first
 * stored account of type "Datamart", or creates an unsaved one if there is none. It exposes the
 * login and the Base64-decoded password as properties that raise change notifications. Save writes
 * both values back, encoding the password again, and hands the account to the facade.
 */
using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI.Main
{
    public class SAccountData : SBaseState
    {
        private CAccountData _datamartAccount;
        private string _loginDatamart;
        private string _passwordDatamart;

        public SAccountData()
        {
            var accounts = Home.Instance.AccountDataFacade.GetAll();

            // If several accounts have this type, only the first is edited and saved.
            _datamartAccount = accounts.Where(d => d.AccountType == "Datamart").FirstOrDefault();
            if (_datamartAccount == null)
            {
                _datamartAccount = new CAccountData { AccountType = "Datamart" };
            }
             
            LoginDatamart = _datamartAccount.AccountLogin;
            // PasswordDecode returns an empty string for a null or empty value, so decoding is
            // skipped for a new account.
            PasswordDatamart = PasswordDecode(_datamartAccount.AccountPassword);
        }

        private string PasswordDecode(string encodedPassword)
        {
            if (!string.IsNullOrEmpty(encodedPassword))
            {
                return StringHelper.Base64Decode(encodedPassword);
            }

            return string.Empty;
        }

        public override string Title
        {
            get { return "Учетные данные"; }
        }
         
        public string LoginDatamart
        {
            get { return _loginDatamart;}
            set
            {
                _loginDatamart = value;
                OnPropertyChanged("LoginDatamart");
            }
        }
         
        public string PasswordDatamart
        {
            get { return _passwordDatamart;}
            set
            {
                _passwordDatamart = value;
                OnPropertyChanged("PasswordDatamart");
            }
        }

        public void Save()
        {
            // Save changes the same instance that was loaded in the constructor, so a newly
            // created account goes to the facade with its type already set.
            _datamartAccount.AccountLogin = LoginDatamart;
            _datamartAccount.AccountPassword = StringHelper.Base64Encode(PasswordDatamart);

            Home.Instance.AccountDataFacade.Save(_datamartAccount);
        }
    }
}
