using System;
using System.IO;
using GALRIRIX.BLL;
using GALRIRIX.ZALTARIX.UI.Main;
using Xunit;

namespace GALRIRIX.Tests.UI
{
    // The datamart credentials of the "Учетные данные" dialog (VAccountData through SAccountData), kept in a copy of
    // the shipped database (Home is process-wide: one test at a time).
    public class AccountDataTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ui-account-" + Guid.NewGuid().ToString("N"));

        public AccountDataTests()
        {
            Directory.CreateDirectory(_dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fa.data"), Path.Combine(_dir, "fa.data"));
        }

        public void Dispose()
        {
            Home.Instance.CloseMainSession();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void DatamartCredentialsSavedByTheDialogAreReadBackByTheNextOne()
        {
            Home.Instance.Initialize(DatabaseTypes.MSAccess, _dir, string.Empty);
            Home.Instance.Init();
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
