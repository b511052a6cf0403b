using System;
using System.IO;
using GALRIRIX.BLL;

namespace GALRIRIX.Tests
{
    // A test's own copy of the shipped database (fa.data) in a temporary folder, behind the licence checks as they
    // are: no key, no support (the licence key folder %CommonProgramFiles% points at the empty temporary folder).
    // Home is process-wide: the tests that start it share a class and run one at a time.
    public abstract class ShippedDatabase : IDisposable
    {
        protected readonly string _dir;
        private readonly string _savedKeyFolder;

        protected ShippedDatabase()
        {
            _dir = Path.Combine(Path.GetTempPath(), GetType().Name.ToLowerInvariant() + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fa.data"), Path.Combine(_dir, "fa.data"));
            _savedKeyFolder = Environment.GetEnvironmentVariable("CommonProgramFiles");
            Environment.SetEnvironmentVariable("CommonProgramFiles", _dir);
        }

        public virtual void Dispose()
        {
            Home.Instance.CloseMainSession();
            Environment.SetEnvironmentVariable("CommonProgramFiles", _savedKeyFolder);
            Directory.Delete(_dir, true);
        }

        // As the program's start: Home on the copy, then its Init.
        protected virtual Home Start()
        {
            Home home = Home.Instance;
            home.Initialize(DatabaseTypes.MSAccess, _dir, string.Empty);
            home.Init();
            return home;
        }
    }
}
