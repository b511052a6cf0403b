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

        // A yearly analysis 2019-2021 of a new company with that balance form ("Полный", "Упрощенный").
        protected static CFinAnalysis CreateAnalysis(Home home, string balance, string company = "ООО «Ромашка»", string inn = "7707083893")
        {
            var party = new CParty(company) { INN = inn, BalanceOption = home.BalanceOptionsFacade.GetByName(balance) };
            home.PartyFacade.Save(party);
            var fa = new CFinAnalysis
            {
                Deptor = party, Name = "Анализ 2019-2021", FactorUnit = FactorUnits.RUR_1K, Step = FinAnalysisSteps.Year,
                StartDate = new DateTime(2019, 1, 1), EndDate = new DateTime(2021, 12, 31)
            };
            home.FinAnalizFacade.Save(fa);
            return fa;
        }
    }
}
