using GALRIRIX.BLL;
using GALRIRIX.ZALTARIX.UI.Main;
using Xunit;

namespace GALRIRIX.Tests.UI
{
    // The datamart credentials of the "Учетные данные" dialog (VAccountData through SAccountData), kept in a copy of
    // the shipped database (Home is process-wide: one test at a time).
    public class AccountDataTests : ShippedDatabase
    {
        [Fact]
        public void DatamartCredentialsSavedByTheDialogAreReadBackByTheNextOne()
        {
            Start();
            var state = new SAccountData();
            Assert.Equal(string.Empty, state.PasswordDatamart);

            state.LoginDatamart = "manager@example.org";
            state.PasswordDatamart = "пароль 1";
            state.Save();
            Home.Instance.ReloadMainSession();

            var reread = new SAccountData();
            Assert.Equal("manager@example.org", reread.LoginDatamart);
            Assert.Equal("пароль 1", reread.PasswordDatamart);
        }
    }
}
