using System;
using System.IO;
using System.Text;
using GALRIRIX.FA.License;
using GALRIRIX.FA.License.LicenseOnline;
using Xunit;

namespace GALRIRIX.Tests.License
{
    // The key file lives under %CommonProgramFiles%\Galririx, which Linux leaves unset: each test points
    // it at its own temporary folder. One class, so the tests never share the variable at the same time.
    public class LicenseTests : IDisposable
    {
        private readonly string _root;
        private readonly string _keyDir;
        private readonly string _saved;

        public LicenseTests()
        {
            _saved = Environment.GetEnvironmentVariable("CommonProgramFiles");
            _root = Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"));
            _keyDir = Path.Combine(_root, "Galririx");
            Directory.CreateDirectory(_keyDir);
            Environment.SetEnvironmentVariable("CommonProgramFiles", _root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CommonProgramFiles", _saved);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void StartLicenceSourceWithoutKeyFileHasNoLicenceAndNoSupport()
        {
            // The source the program's start takes (GALRIRIX.BLL Home's static field).
            LicenseContextBase source = LicenseSource.GetLicenseSource();

            Assert.False(source.HasValidLicence());
            Assert.False(source.HasValidSupport());
            Assert.Equal("Продукт не зарегистрирован!", source.GetStatus());
            Assert.Empty(source.GetLicenceList());
            Assert.Equal(DateTime.MinValue, source.GetSupportDate());
        }

        [Fact]
        public void DeveloperPackageThatIsNotGenuineIsRefusedAndStoresNothing()
        {
            LicenseContextBase source = LicenseSource.GetLicenseSource();
            // A package in the right shape but not encrypted with the developer's key.
            string package = Convert.ToBase64String(Encoding.UTF8.GetBytes(
                "<DeveloperPackage><RequestVersion>8</RequestVersion><ContractNumber>1</ContractNumber></DeveloperPackage>"));

            Assert.ThrowsAny<Exception>(() => source.ApplyDeveloperPackage(package));
            Assert.Empty(Directory.GetFileSystemEntries(_keyDir));
            Assert.False(source.HasValidLicence());
        }

        [Fact]
        public void WrongSupportKeyIsRefused()
        {
            LicenseContextBase source = LicenseSource.GetLicenseSource();

            Assert.False(source.ApplySupportKey("1234567890"));
            Assert.False(source.HasValidSupport());
            Assert.Equal(DateTime.MinValue, source.GetSupportDate());
            Assert.Empty(Directory.GetFileSystemEntries(_keyDir));
        }
    }
}
