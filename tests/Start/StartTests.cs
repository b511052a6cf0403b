using System;
using System.Configuration;
using System.IO;
using GALRIRIX.BLL;
using SettingsProvider = GALRIRIX.UIBase.SettingsProvider;
using Xunit;
using UserSettings = GALRIRIX.ZALTARIX.UI.Properties.Settings;

namespace GALRIRIX.Tests.Start
{
    // The database part of the program's start (GALRIRIX.FA.App App.InitDB) under the exe's own configuration: each start runs
    // in an application domain whose configuration file is the built GALRIRIX.FA.App.exe.config, as the exe's domain
    // has it, so ConfigurationManager.AppSettings, the user settings and Home are those of a fresh process. App itself
    // is a WPF Application and does not load under Mono: the domain runs InitDB's steps in InitDB's order (less the
    // hand-over to UIKernel.Settings and the warnings, which are WPF-typed). The first page (PConfig while Home is not
    // initialised) is chosen in WMain_Loaded and SMainBase.IsConfigView, WPF-typed code with nothing below it to test.
    public class StartTests : IDisposable
    {
        private readonly string _dir;
        private readonly string _savedAppData, _savedKeyFolder, _savedCurrent;

        public StartTests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_dir, "exe"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fa.data"), Path.Combine(_dir, "exe", "fa.data"));
            _savedAppData = Environment.GetEnvironmentVariable("APPDATA");
            _savedKeyFolder = Environment.GetEnvironmentVariable("CommonProgramFiles");
            _savedCurrent = Environment.CurrentDirectory;
            // The user settings under %APPDATA%, no licence key (an empty %CommonProgramFiles%), and the exe started
            // from its own folder, where DB.PATH "." names the database the build puts beside it.
            Environment.SetEnvironmentVariable("APPDATA", Path.Combine(_dir, "appdata"));
            Environment.SetEnvironmentVariable("CommonProgramFiles", _dir);
            Environment.CurrentDirectory = Path.Combine(_dir, "exe");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _savedCurrent;
            Environment.SetEnvironmentVariable("APPDATA", _savedAppData);
            Environment.SetEnvironmentVariable("CommonProgramFiles", _savedKeyFolder);
            Directory.Delete(_dir, true);
        }

        [Serializable]
        public class Started
        {
            public string DbType, DbPath, DbName, DoCache, ConfigFileName;
            public bool IsConnected, IsInit;
        }

        public class ExeDomain : MarshalByRefObject
        {
            public Started InitDB(string chooseDbPath)
            {
                Home.PROGRAM_TYPE = PRODUCT_TYPES.TRIAL;   // OnStartup
                SettingsProvider.Initialize("Northsoft\\FA");
                UserSettings settings = UserSettings.Default;
                settings.Properties["DBTYPE"].DefaultValue = ConfigurationManager.AppSettings["DB.TYPE"];
                settings.Properties["DBPATH"].DefaultValue = ConfigurationManager.AppSettings["DB.PATH"];
                settings.Properties["DOCACHE"].DefaultValue = "no";
                settings.Properties["CACHETYPE"].DefaultValue = ConfigurationManager.AppSettings["CACHETYPE"];
                settings.Properties["INITLISTENERS"].DefaultValue = ConfigurationManager.AppSettings["INITLISTENERS"];
                if (settings.DBTYPE.Length == 0 && settings.DBPATH.Length == 0)
                    settings.DBReset();
                GALRIRIX.BLL.Settings.Instance.ConfigFileName = SettingsProvider.SettingsFileName;
                Home.Instance.Initialize();
                Home.DBTYPE = settings.DBTYPE;
                Home.DBPATH = settings.DBPATH;
                Home.DOCACHE = settings.DOCACHE;
                Home.CACHETYPE = settings.CACHETYPE;
                Home.INITLISTENERS = settings.INITLISTENERS;
                Home.Instance.Init();
                var started = new Started
                {
                    DbType = Home.DBTYPE, DbPath = Home.DBPATH, DbName = Home.DBNAME, DoCache = Home.DOCACHE,
                    ConfigFileName = GALRIRIX.BLL.Settings.Instance.ConfigFileName,
                    IsConnected = Home.Instance.IsConnected, IsInit = Home.Instance.IsInit
                };
                Home.Instance.CloseMainSession();
                // What the settings page's "change the database path" keeps (CmdChangeDBPath: the setting, then Save).
                if (chooseDbPath != null)
                {
                    settings.DBPATH = chooseDbPath;
                    settings.Save();
                }
                return started;
            }
        }

        private static Started StartExe(string chooseDbPath = null)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            var setup = new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "GALRIRIX.FA.App.exe.config") };
            AppDomain domain = AppDomain.CreateDomain("GALRIRIX.FA.App", null, setup);
            try
            {
                var exe = (ExeDomain)domain.CreateInstanceAndUnwrap(typeof(ExeDomain).Assembly.FullName, typeof(ExeDomain).FullName);
                return exe.InitDB(chooseDbPath);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void ExeConfigurationConnectsTheStartToTheDatabaseBesideTheExe()
        {
            Started started = StartExe();

            Assert.Equal("access", started.DbType);
            Assert.Equal(".", started.DbPath);
            Assert.Equal(Path.Combine(".", "fa.data"), started.DbName);
            Assert.Equal("no", started.DoCache);
            Assert.Equal(Path.Combine(Path.Combine(_dir, "appdata", "Northsoft\\FA"), "user.config"), started.ConfigFileName);
            Assert.True(started.IsConnected);
            Assert.True(started.IsInit);
        }

        [Fact]
        public void DatabasePathChosenInTheSettingsIsKeptForTheNextStartWithTheTypeFromTheExeConfiguration()
        {
            string chosen = Path.Combine(_dir, "chosen");
            Directory.CreateDirectory(chosen);
            File.Copy(Path.Combine(_dir, "exe", "fa.data"), Path.Combine(chosen, "fa.data"));
            File.Delete(Path.Combine(_dir, "exe", "fa.data"));

            // No database beside the exe: Home is not initialised, the settings page opens and the user picks another.
            Started first = StartExe(chooseDbPath: chosen);
            Started next = StartExe();

            Assert.False(first.IsConnected);
            Assert.Equal(chosen, next.DbPath);
            Assert.Equal(Path.Combine(chosen, "fa.data"), next.DbName);
            Assert.Equal("access", next.DbType);
            Assert.True(next.IsConnected);
            Assert.True(next.IsInit);
        }
    }
}
