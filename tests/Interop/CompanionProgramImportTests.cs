/*
 * Tests the companion program's analysis and estate imports against an SQLite file built per test
 * from ama.sql plus the Rows script. Each test writes that file, opens a domain configured with
 * its path under AMA.DBPATH, and calls a Program created in that domain. Program derives from
 * MarshalByRefObject, so its methods run inside the domain and send back a serializable Imported.
 * There, Home is started over the copied database folder, the import's lists are read and items
 * checked, InitImport is called, Run waits for the worker, and the main session is reloaded before
 * results are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop;
using GALRIRIX.FA.Interop.Services.Master.Models;
using GALRIRIX.Tests.UIImport;
using GALRIRIX.ZALTARIX.UI;
using Microsoft.Data.Sqlite;
using Xunit;

namespace GALRIRIX.Tests.Interop
{
    // The imports from the companion program: the analysis list's import
    // (SFinAnalysisLoad and its FinAnalysisLoader, as CmdImportFinAnalysis and its wizard run them) and the card's estate
    // import (SProceduresLoad and its AmaLoader, as CmdImportAmaObjects2 runs them). That program's data layer is a
    // stand-in (stubs/GALRIRIX.AMA) over an SQLite file: each test builds one from its schema (ama.sql) with its own rows
    // and runs the import in a domain whose configuration names the file (AMA.DBPATH, as the exe's config would), over
    // a copy of the shipped database.
    public class CompanionProgramImportTests : ShippedDatabase
    {
        /// <summary>
        /// The first debtor's INN, used both in its Deptor row and for the party that Estate
        /// creates, so the two refer to the same company.
        /// </summary>
        const string Inn = "7707083893";
        /// <summary>
        /// Fixed ids let the SQL rows and the assertions name the same records. Debtor's procedure
        /// ManProc owns both analyses and all estate except one share row, which belongs to
        /// OtherManProc.
        /// </summary>
        static readonly Guid Debtor = Id("d1"), Other = Id("d2"), ManProc = Id("b1"), OtherManProc = Id("b2"), NewCodes = Id("f1"), OldCodes = Id("f2");

        /// <summary>
        /// The prefix fills ten of the twelve digits of the last group, so the tail must be exactly
        /// two hex characters: Id("d1") gives 00000000-0000-0000-0000-0000000000d1.
        /// </summary>
        static Guid Id(string tail)
        {
            return new Guid("00000000-0000-0000-0000-0000000000" + tail);
        }

        // Two debtors with a procedure each; the first one's analyses (by the current and by the old line codes) and estate.
        static readonly string Rows = $@"
INSERT INTO System VALUES ('VERSION', '3.9.0'), ('ISENTERPRISE', 'FALSE');
INSERT INTO Deptor VALUES ('{Debtor}', 'ООО «Ромашка»', '{Inn}'), ('{Other}', 'ООО «Лютик»', '7736050003');
INSERT INTO Procedure VALUES ('{Id("a1")}', 'КП');
INSERT INTO Manager VALUES ('{Id("c1")}');
INSERT INTO Contact VALUES ('{Id("c2")}');
INSERT INTO ManagerProcedure VALUES ('{ManProc}', '{Debtor}', '{Id("a1")}', '{Id("c1")}', '{Id("c2")}', 'ООО «Ромашка»', 0),
  ('{OtherManProc}', '{Other}', '{Id("a1")}', '{Id("c1")}', '{Id("c2")}', 'ООО «Лютик»', 0);
INSERT INTO Finanaliz VALUES ('{NewCodes}', '{ManProc}', 'Анализ 2019-2020', '2019-01-01', '2020-12-31', 12),
  ('{OldCodes}', '{ManProc}', 'Анализ 2020 по старым кодам', '2020-01-01', '2020-12-31', 12);
INSERT INTO FinanalizDataNb (finanaliz_id, date_pick, b1250, b2110) VALUES ('{NewCodes}', '2020-12-31', 300, 1000),
  ('{NewCodes}', '2018-12-31', 100, 0), ('{NewCodes}', '2019-12-31', 200, 900);
INSERT INTO FinanalizData (finanaliz_id, date_pick, b120, b130, b230, b231, b240, r010) VALUES
  ('{OldCodes}', '2019-12-31', 10, 5, 0, 0, 0, 600), ('{OldCodes}', '2020-12-31', 0, 0, 1, 2, 3, 700);
INSERT INTO DeptorsProperty VALUES ('{Id("e1")}', '{ManProc}', 'Здание склада', 1000, 900, 800);
INSERT INTO ItemList (manproc_id, is_debt, g_name, name, valuta, item_deposit, price_balance, quantity) VALUES
  ('{ManProc}', 1, 'Дебиторская задолженность', 'Долг ООО «Б»', 'руб.', 1, 50, 1);
INSERT INTO ItemList (manproc_id, is_debt, name, price_balance, item_sum) VALUES ('{ManProc}', 0, 'Акции ПАО «В»', 0, 500),
  ('{OtherManProc}', 0, 'Акции ООО «Лютик»', 10, 10);";

        /// <summary>
        /// Creates ama.db in the test folder and returns its path.
        /// </summary>
        string Database(string rows)
        {
            string path = Path.Combine(_dir, "ama.db");
            // Selects the native sqlite3 library as SQLitePCL's provider; it has to be set before
            // the connection opens.
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
            // With pooling off, disposing the connection closes the file, so nothing keeps it open
            // while the import reads it.
            using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString()))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // The schema and the rows run as one batch, so the tables exist before the
                // inserts.
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ama.sql")) + rows;
                command.ExecuteNonQuery();
            }
            return path;
        }

        /// <summary>
        /// Serializable because it is returned across the domain boundary from Program's methods.
        /// </summary>
        [Serializable]
        public class Imported
        {
            public string[] Analyses, Debtors, Procedures, Companies;
            /// <summary>
            /// A key looks like "Анализ 2019-2020 2020-12-31 b1250"; Add throws if a period and
            /// code repeat within one analysis.
            /// </summary>
            public Dictionary<string, decimal> Lines = new Dictionary<string, decimal>();   // "analysis date code"
            public string NewCodesJson, OldCodesJson, CardJson;
        }

        /// <summary>
        /// Created in the configured domain; the test holds only a proxy, so Home and the import
        /// run against that domain's configuration.
        /// </summary>
        public class Program : MarshalByRefObject
        {
            /// <summary>
            /// Returns the process-wide Home set up over the folder that holds the copied database.
            /// </summary>
            static Home Start(string dbFolder)
            {
                Home home = Home.Instance;
                home.Initialize(DatabaseTypes.MSAccess, dbFolder, string.Empty);
                home.Init();
                return home;
            }

            // As the wizard's process page starts it (VBackgroundWork.Start), to its end.
            static void Run(BackgroundWorker importer)
            {
                // The handler is attached before RunWorkerAsync, so the completion cannot be
                // missed; if the worker takes longer than a minute, the Assert fails.
                using (var done = new ManualResetEventSlim())
                {
                    importer.RunWorkerCompleted += (s, e) => done.Set();
                    importer.RunWorkerAsync();
                    Assert.True(done.Wait(TimeSpan.FromMinutes(1)));
                }
            }

            // CmdImportFinAnalysis: the lists are read before the wizard picks its pages; every analysis is checked.
            static void ImportAnalyses(Imported imported)
            {
                // Its lists are read from the companion database before any item is checked.
                using (var import = new SFinAnalysisLoad())
                {
                    imported.Analyses = import.FinAnalysis.Select(f => f.Name).ToArray();
                    imported.Debtors = import.Deptors.Select(d => d.Name).ToArray();
                    foreach (FinanalizSyncObject fin in import.FinAnalysis)
                    {
                        // Each analysis is marked for import and passed to CheckFinanaliz before
                        // InitImport, which prepares the worker from the checked items.
                        fin.IsImport = true;
                        import.CheckFinanaliz(fin, true);
                    }
                    import.InitImport();
                    Run(import.Importer);
                }
            }

            /// <summary>
            /// Runs the analysis import twice, then reads back the companies, the four balance and
            /// result lines of every period, and the estate JSON of both analyses.
            /// </summary>
            public Imported Analyses(string dbFolder)
            {
                Home home = Start(dbFolder);
                try
                {
                    var imported = new Imported();
                    ImportAnalyses(imported);
                    // The second run fills a throwaway Imported; the later assertions on Companies
                    // and Lines show whether it duplicated anything.
                    ImportAnalyses(new Imported());   // again: nothing is imported twice
                    // The import stored its data outside this session; reloading makes the facades
                    // below read what it saved.
                    home.ReloadMainSession();
                    imported.Companies = home.PartyFacade.GetAll().Select(p => p.Id + " " + p.Name + " " + p.INN).ToArray();
                    foreach (Guid id in new[] { NewCodes, OldCodes })
                    {
                        CFinAnalysis fa = home.FinAnalizFacade.GetById<CFinAnalysis>(id);
                        foreach (CPeriod period in home.PeriodFacade.GetByFinAnalysis(fa))
                            foreach (FCode code in new[] { FCode.b1150, FCode.b1230, FCode.b1250, FCode.r2110 })
                                imported.Lines.Add(fa.Name + " " + period.Date.ToString("yyyy-MM-dd") + " " + code, period[code]);
                    }
                    imported.NewCodesJson = home.FinAnalizFacade.GetById<CFinAnalysis>(NewCodes).MassObjectsJson;
                    imported.OldCodesJson = home.FinAnalizFacade.GetById<CFinAnalysis>(OldCodes).MassObjectsJson;
                    return imported;
                }
                finally
                {
                    // Runs even when an assertion fails, so the session is closed before the
                    // domain goes away.
                    home.CloseMainSession();
                }
            }

            // CmdImportAmaObjects2 on the card of an analysis of the debtor: the debtor's procedure is checked.
            public Imported Estate(string dbFolder)
            {
                // Builds the debtor and a yearly 2020 analysis here, as if the card of that
                // analysis were open, then imports estate into it.
                Home home = Start(dbFolder);
                try
                {
                    var party = new CParty("ООО «Ромашка»") { INN = Inn };
                    home.PartyFacade.Save(party);
                    var fa = new CFinAnalysis { Deptor = party, Name = "Анализ 2020", Step = FinAnalysisSteps.Year, StartDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2020, 12, 31) };
                    home.FinAnalizFacade.Save(fa);
                    var imported = new Imported();
                    // SFinAnaliz edits the new analysis, so the procedures' objects are imported
                    // into fa; the title callback ignores its argument.
                    using (var import = new SProceduresLoad(new SFinAnaliz(title => { }) { ObjectForEdit = fa }))
                    {
                        imported.Procedures = import.Procedures.Select(p => p.Name).ToArray();
                        import.Procedures.ForEach(p => p.IsImport = p.DeptorId == Debtor);
                        import.InitImport();
                        // Only Debtor's procedure is checked, so the share row under OtherManProc
                        // must not appear in the card.
                        Run(import.Importer);
                    }
                    home.ReloadMainSession();
                    // Read after the reload, so the JSON is what the import saved for fa.
                    imported.CardJson = home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id).MassObjectsJson;
                    return imported;
                }
                finally
                {
                    home.CloseMainSession();
                }
            }

            /// <summary>
            /// Without a usable database the analysis list comes back empty, and the connection's
            /// error text says why.
            /// </summary>
            public string ConnectionError()
            {
                Assert.Empty(FinAnalysisLoader.GetFinAnalysis());
                return Connection.Instance.ErrorDescription;
            }
        }

        /// <summary>
        /// Turns an analysis's MassObjectsJson into objects whose names and prices can be compared
        /// in order.
        /// </summary>
        static List<MassObjectModel> Objects(string json)
        {
            return new JavaScriptSerializer().Deserialize<List<MassObjectModel>>(json);
        }

        [Fact]
        public void AnalysesImportIntoTheirPeriodsAndLinesAndTheirDebtorOnceAsACompany()
        {
            Imported imported;
            // The domain is disposed after the call returns, so each test gets fresh
            // configuration.
            using (var domain = new ConfiguredDomain(_dir, "AMA.DBPATH", Database(Rows)))
                imported = domain.Create<Program>().Analyses(_dir);

            // Each analysis is listed by its name followed by its debtor's name in parentheses.
            Assert.Equal(new[] { "Анализ 2019-2020 (ООО «Ромашка»)", "Анализ 2020 по старым кодам (ООО «Ромашка»)" }, imported.Analyses);
            Assert.Equal(new[] { "ООО «Лютик»", "ООО «Ромашка»" }, imported.Debtors);
            // the debtor of the analyses, once, under its id; the other debtor was not checked
            Assert.Equal(new[] { Debtor + " ООО «Ромашка» " + Inn }, imported.Companies);
            // current codes, line for line, the balances in date order into the periods of the analysis's years
            Assert.Equal(100m, imported.Lines["Анализ 2019-2020 2018-12-31 b1250"]);
            // The 200 comes from the 2019-12-31 FinanalizDataNb row's b1250.
            Assert.Equal(200m, imported.Lines["Анализ 2019-2020 2019-12-31 b1250"]);
            Assert.Equal(300m, imported.Lines["Анализ 2019-2020 2020-12-31 b1250"]);
            Assert.Equal(900m, imported.Lines["Анализ 2019-2020 2019-12-31 r2110"]);
            Assert.Equal(1000m, imported.Lines["Анализ 2019-2020 2020-12-31 r2110"]);
            // old codes: 1150 = 120 + 130, 1230 = 230 + 231 + 240, 2110 = 010
            Assert.Equal(15m, imported.Lines["Анализ 2020 по старым кодам 2019-12-31 b1150"]);
            // 6 is 1 + 2 + 3 from the 2020-12-31 FinanalizData row's b230, b231 and b240.
            Assert.Equal(6m, imported.Lines["Анализ 2020 по старым кодам 2020-12-31 b1230"]);
            Assert.Equal(600m, imported.Lines["Анализ 2020 по старым кодам 2019-12-31 r2110"]);
            Assert.Equal(700m, imported.Lines["Анализ 2020 по старым кодам 2020-12-31 r2110"]);
            // the estate of the debtor's one open procedure (found by INN) goes with the analysis by the current codes only
            Assert.Equal(new[] { "Здание склада", "Долг ООО «Б»", "Акции ПАО «В»" }, Objects(imported.NewCodesJson).Select(o => o.Name));
            // Null, so it is not passed to Objects.
            Assert.Null(imported.OldCodesJson);
        }

        [Fact]
        public void EstateObjectsOfTheCheckedProcedureReachTheAnalysisJson()
        {
            Imported imported;
            using (var domain = new ConfiguredDomain(_dir, "AMA.DBPATH", Database(Rows)))
                imported = domain.Create<Program>().Estate(_dir);

            // Both procedures are offered, though only Debtor's is checked.
            Assert.Equal(new[] { "КП (ООО «Ромашка»)", "КП (ООО «Лютик»)" }, imported.Procedures);
            List<MassObjectModel> objects = Objects(imported.CardJson);
            // property (counted as pledged), receivables, financial assets; of that procedure only
            Assert.Equal(new[] { "Здание склада", "Долг ООО «Б»", "Акции ПАО «В»" }, objects.Select(o => o.Name));
            // The receivable row was inserted with item_deposit 1; the share row sets no deposit.
            Assert.Equal(new[] { true, true, false }, objects.Select(o => o.Mortagee));
            // a financial asset without a balance price takes its sum
            Assert.Equal(new[] { 800d, 50d, 500d }, objects.Select(o => o.PriceBalance));
            Assert.Equal(new[] { "Здание склада", "Дебиторская задолженность", "" }, objects.Select(o => o.Gname));
            // The property has no unit, the receivable takes its valuta, and the share, inserted
            // without one, gets an empty string.
            Assert.Equal(new[] { null, "руб.", "" }, objects.Select(o => o.Unit));
        }

        [Fact]
        public void WithoutTheSettingTheProgramIsNotInstalledAndAFileThatIsNotADatabaseGivesTheConnectionError()
        {
            // The same path that Database would write to, but filled with plain text instead of
            // the ama.sql schema.
            string notADatabase = Path.Combine(_dir, "ama.db");
            File.WriteAllText(notADatabase, "not a database");

            // Each pair is the AMA.DBPATH value and the error text expected for it; each gets its
            // own domain, so the second case does not reuse the first one's connection.
            foreach (var setting in new[]
            {
                new[] { "", "Программа «Помощник арбитражного управляющего» не установлена на данном компьютере." },
                new[] { notADatabase, "Произошла ошибка подключения к базе данных программы «Помощник арбитражного управляющего».\r\n\r\nИмпорт объектов произведен не будет." }
            })
                using (var domain = new ConfiguredDomain(_dir, "AMA.DBPATH", setting[0]))
                    Assert.Equal(setting[1], domain.Create<Program>().ConnectionError());
        }
    }
}
