/*
 * Tests the business layer end to end, each test on its own copy of the shipped database. Each
 * test starts Home through the inherited Start, builds an analysis with CreateAnalysis, changes
 * data through the facades, then reloads the main session before asserting, so the checks read
 * what was saved and not entities held in memory. Enter and Reload are the two shared steps. Enter
 * edits one line of a period as the balance grid does. Reload throws the session away and fetches
 * the analysis' periods again. The tests cover database status and versions, period chains and
 * their lines, totals and ratios, conclusions, deletion with its guards, and settings.
 */
using System;
using System.IO;
using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Main.RecoveryOrLossFactorSolvency;
using Xunit;

namespace GALRIRIX.Tests.BLL
{
    // Home, its NHibernate configuration and sessions are process-wide, so the business layer's tests share
    // one class and run one at a time, each on its own copy of the shipped database (fa.data) in a temporary
    // folder. They go through Home.Initialize/Init as the program's start does, behind the licence checks as
    // they are (no key, no support: the licence key folder %CommonProgramFiles% points at the empty temporary folder).
    public class BllTests : ShippedDatabase
    {
        // As the balance grid edits a cell: the value comes from the period's sorted lines.
        private static CFactorValue Enter(Home home, CPeriod period, FCode code, decimal value)
        {
            // First throws when the period has no line with that code, so a code outside the
            // period's form fails the test here and not at a later assertion.
            CFactorValue line = period.SortedValues.First(v => v.Code == code);
            // The change goes through the facade and not through the property, so the facade's own
            // handling of a change (such as the total check the validity test watches) runs as it
            // does in the program.
            home.FinAnalizFacade.ChangeFactorValue(line, value);
            return line;
        }

        /// <summary>
        /// Objects fetched before a call to Reload belong to the discarded session, so callers
        /// fetch anything they need again from its result or the facades.
        /// </summary>
        private static CPeriod[] Reload(Home home, Guid finAnalysisId)
        {
            // Reloading first makes the periods come from the database and not from entities the
            // test has already changed in memory.
            home.ReloadMainSession();
            return home.PeriodFacade.GetByFinAnalysis(home.FinAnalizFacade.GetById<CFinAnalysis>(finAnalysisId)).ToArray();
        }

        [Fact]
        public void StartConnectsToTheShippedDatabaseWithItsReferenceRows()
        {
            Home home = Start();

            Assert.True(home.IsConnected);
            Assert.True(home.IsValidDBVersion);
            Assert.True(home.IsInit);
            // StatusDB is a display string; a healthy database reports the shipped text for the
            // normal state.
            Assert.Equal("Нормальное", home.StatusDB);
            // The reference rows include both balance options by name, and only "Полный" is the
            // full balance.
            Assert.True(home.BalanceOptionsFacade.GetByName("Полный").IsFullBalance);
            Assert.False(home.BalanceOptionsFacade.GetByName("Упрощенный").IsFullBalance);
            Assert.NotNull(home.SettingsFacade.GetSettings());
        }

        [Fact]
        public void MissingDatabaseFileLeavesTheProgramUnconnected()
        {
            // The copy is removed before Start, so the connection step finds no file, IsInit stays
            // false and the status carries the not-found message.
            File.Delete(Path.Combine(_dir, "fa.data"));
            Home home = Start();

            Assert.False(home.IsConnected);
            Assert.False(home.IsInit);
            Assert.Equal("База данных не найдена", home.StatusDB);
        }

        [Fact]
        public void OlderDatabaseNeedsAnUpdateThatNeedsSupport()
        {
            Home home = Start();
            // The stored minor version is lowered inside a committed transaction, so the next Init
            // reads a schema older than the program expects.
            home.BeginTransaction();
            home.SystemInfo.DbVersionMinor = 3;
            home.CommitTransaction();

            // Without a support licence the update is not allowed, so initialisation stops and the
            // status asks for an update that needs support.
            home.Init();

            Assert.True(home.IsOldDBVersion);
            Assert.False(home.IsInit);
            Assert.False(home.HasValidSupport);
            Assert.False(home.IsValidUpdateDB);
            Assert.Equal(BaseHome.MSG_DB_NEEDUPDATE_SUP, home.StatusDB);
        }

        [Fact]
        public void NewAnalysisGetsAYearPeriodChainWithEveryLineOfItsForm()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, "Полный");

            // The "Полный" analysis is expected to hold four year-end periods, with the first and
            // last flagged and each PrevDate equal to the previous period's date.
            CPeriod[] periods = Reload(home, fa.Id);

            Assert.Equal(new[] { new DateTime(2018, 12, 31), new DateTime(2019, 12, 31), new DateTime(2020, 12, 31), new DateTime(2021, 12, 31) },
                periods.Select(p => p.Date));
            Assert.True(periods[0].IsFirst && periods[3].IsLast);
            Assert.Equal(periods[1].Date, periods[2].PrevDate);
            // Each period holds one value per line of the full form, counting balance, result and
            // additional lines together.
            int lines = CFactorInfo.BalanceValues.Count + CFactorInfo.ResultValues.Count + CFactorInfo.AdditionalValues.Count;
            Assert.All(periods, p => Assert.Equal(lines, p.FactorValues.Count));
            // The analyses list (raw SQL: ids come back as text).
            CFinAnalysis listed = home.FinAnalizFacade.GetFinAnalysisForPFinAnalysisList().Single();
            // Single also asserts that the list holds exactly one analysis, the one just created.
            Assert.Equal(fa.Id, listed.Id);
            Assert.Equal(fa.Deptor.Id, listed.Deptor.Id);
            Assert.Equal("ООО «Ромашка»", listed.CompanyName);
        }

        // A company saved without a balance option (as the companion-program import saves it) keeps the full form:
        // its lines are listed and entered, and the report data is not simplified.
        [Fact]
        public void CompanyWithoutABalanceOptionGetsTheFullForm()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, balance: null);

            // The value is entered on the period list fetched before the reload and read back
            // after Reload, so the check sees what was saved.
            Enter(home, home.PeriodFacade.GetByFinAnalysis(fa).Last(), FCode.b1250, 500m);

            CPeriod end = Reload(home, fa.Id).Last();
            Assert.Null(end.FinAnalysis.Deptor.BalanceOption);
            Assert.Equal(500m, end.SortedValues.First(v => v.Code == FCode.b1250).Value);
            // With a null option the full-form parent, b1200, is still found for b1250.
            Assert.Equal(FCode.b1200, end.FactorValues[FCode.b1250].GetParentFactorValue().Code);
            fa = home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id);
            // The outputs are generated and stored on the analysis before the report context is
            // built from it.
            fa.Outputs = FinAnalysisOutputs_Serializer.Serialize(home.FinAnalizFacade.GenerateOutputs(home.PeriodFacade.GetByFinAnalysis(fa)));
            // The active analysis id is set only around the report call and cleared in finally,
            // because Home is shared by every test in the process.
            home.ActiveFinAnalysisId = fa.Id;
            try
            {
                Assert.False(new GALRIRIX.ZALTARIX.Reports.CtxFinAnalysis(fa).PrepareDataToFAReport().Options.IsSimplified);
            }
            finally
            {
                home.ActiveFinAnalysisId = null;
            }
        }

        [Fact]
        public void ChangedBalanceValueIsKeptAndTotalsAndRatiosFollow()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, "Полный");
            CPeriod last = home.PeriodFacade.GetByFinAnalysis(fa).Last();

            // The last period gets 500 on b1250 and 1000 on b1520; every other line stays 0.
            CFactorValue cash = Enter(home, last, FCode.b1250, 500m);
            Enter(home, last, FCode.b1520, 1000m);

            // The section total (still 0 as entered) no longer matches its lines.
            Assert.True(cash.GetParentFactorValue().IsWrongResulticValue);
            // After the reload the corrected totals follow their lines, 500 for b1200 and 1000 for
            // b1500, and both КАбЛ and КТЛ come to 0.5, which is 500 against 1000.
            CPeriod[] periods = Reload(home, fa.Id);
            CPeriod end = periods.Last();
            Assert.Equal(500m, end[FCode.b1250]);
            Assert.Equal(500m, end.FactorValues[FCode.b1200].CorrectedValue);
            Assert.Equal(1000m, end.FactorValues[FCode.b1500].CorrectedValue);
            Assert.Equal(0.5m, end.КАбЛ);
            Assert.Equal(0.5m, end.КТЛ);
            // The first period has every line at 0, and its КАбЛ is expected to be 0.
            Assert.Equal(0m, periods.First().КАбЛ);
        }

        [Fact]
        public void ValidityMarkShowsOnAWrongTotalAndClearsAfterTheRecheck()
        {
            Home home = Start();
            CPeriod last = home.PeriodFacade.GetByFinAnalysis(CreateAnalysis(home, "Полный")).Last();
            CFactorValue total = last.FactorValues[FCode.b1200];
            var changed = new System.Collections.Generic.List<string>();
            // The handler records every property name raised on the total, so the test can see
            // that a grid bound to it is told its validity changed.
            total.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Total 1200 stays 0 as entered against 5250 computed: the grid's validity cell (ValidStatus false) shows "!".
            CFactorValue cash = Enter(home, last, FCode.b1250, 5250m);
            Assert.Contains("ValidStatus", changed);
            Assert.False(total.ValidStatus);
            Assert.True(cash.ValidStatus);
            // The recheck dialog's answer, as PFactorValues.OnRecheckButtonClick stores it.
            home.FinAnalizFacade.ChangeFactorValue(total, total.CorrectedValue, true);

            // Storing the corrected 5250 as the total's own value makes the entered and computed
            // totals agree, so ValidStatus turns true.
            Assert.True(total.ValidStatus);
            Assert.Equal(5250m, total.Value);
        }

        [Fact]
        public void PeriodsOfAnAnalysisComeInDateOrderAfterItsStartMovesBack()
        {
            Home home = Start();
            Guid id = CreateAnalysis(home, "Полный").Id;
            // The analysis is fetched in a fresh session before its start date is changed and
            // saved.
            home.ReloadMainSession();
            CFinAnalysis fa = home.FinAnalizFacade.GetById<CFinAnalysis>(id);

            // The start moves two years before the first period of the created chain; Save is
            // expected to add the earlier periods, and Periods comes back as six year ends in
            // ascending order.
            fa.StartDate = new DateTime(2016, 12, 31);
            home.FinAnalizFacade.Save(fa);

            home.ReloadMainSession();
            Assert.Equal(Enumerable.Range(2016, 6).Select(year => new DateTime(year, 12, 31)),
                home.FinAnalizFacade.GetById<CFinAnalysis>(id).Periods.Select(p => p.Date));
        }

        [Fact]
        public void RevenueRollsUpToGrossProfitInTheFullFormAndToNetProfitInTheSimplifiedOne()
        {
            Home home = Start();
            CPeriod full = home.PeriodFacade.GetByFinAnalysis(CreateAnalysis(home, "Полный")).Last();
            CPeriod simple = home.PeriodFacade.GetByFinAnalysis(CreateAnalysis(home, "Упрощенный")).Last();

            CFactorValue fullRevenue = Enter(home, full, FCode.r2110, 1000m);
            CFactorValue simpleRevenue = Enter(home, simple, FCode.r2110, 1000m);

            // The same revenue line rolls up by form: to r2100 in the full form and to r2400 in
            // the simplified one, where the 1000 passes straight into the parent's corrected
            // value.
            Assert.Equal(FCode.r2100, fullRevenue.GetParentFactorValue().Code);
            Assert.Equal(FCode.r2400, simpleRevenue.GetParentFactorValue().Code);
            Assert.Equal(1000m, simpleRevenue.GetParentFactorValue().CorrectedValue);
            // A simplified analysis holds only the lines of the simplified lists.
            Assert.Equal(CFactorInfo.UBalanceValues.Count + CFactorInfo.UResultValues.Count + CFactorInfo.UAdditionalValues.Count,
                simple.FactorValues.Count);
        }

        [Fact]
        public void ConclusionsAreGeneratedFromTheRatiosAndKeptWithTheAnalysis()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, "Полный");
            CPeriod last = home.PeriodFacade.GetByFinAnalysis(fa).Last();
            Enter(home, last, FCode.b1250, 500m);
            Enter(home, last, FCode.b1520, 1000m);
            // With entries only in the last period, КАбЛ moves from 0 in the first period to 0.5
            // in the last.
            CPeriod[] periods = Reload(home, fa.Id);

            // As the analysis card does on opening: generate, store, save.
            FinAnalysisOutputs outputs = home.FinAnalizFacade.GenerateOutputs(periods);
            // The outputs are kept as a serialized string on the analysis; Save followed by a
            // reload shows that the string survives the database.
            CFinAnalysis stored = home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id);
            stored.Outputs = FinAnalysisOutputs_Serializer.Serialize(outputs);
            home.FinAnalizFacade.Save(stored);

            Reload(home, fa.Id);
            FinAnalysisOutputs kept = FinAnalysisOutputs_Serializer.DeSerialize(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id).Outputs);
            // A conclusion is expected for every key of CFactorInfo.FactorNames; both key lists
            // are sorted, so their order does not matter.
            Assert.Equal(CFactorInfo.FactorNames.Keys.OrderBy(k => k), kept.Outputs.Keys.OrderBy(k => k));
            // КАбЛ went from 0 to 0.5: above the 0.2..0.35 range at the end.
            Assert.Equal(ИнтерпретацияКоэффициентов.ИнтерпретацияПоКоду["КАбЛ"][ФормаГрафика.FMin_SMax].Full, kept["КАбЛ"].OutputReportTemplate);
            Assert.Contains("выше значения 0,35", kept["КАбЛ"].ВыводРекомендуемый);
            // The recommended text names the last period's date in the current culture's short
            // format, so the expectation is formatted the same way.
            Assert.Contains(new DateTime(2021, 12, 31).ToShortDateString(), kept["КАбЛ"].ВыводРекомендуемый);
            // The deserialized КТЛ text must equal the text generated in memory before the save.
            Assert.Equal(outputs["КТЛ"].ВыводРекомендуемый, kept["КТЛ"].ВыводРекомендуемый);
            // КТЛ 0.5 < 2: the recovery ratio, (0.5 + 6/12 * 0.5) / 2 = 0.375, under its norm of 1.
            var solvency = new RecoveryOrLossFactorSolvency().GetFactor(periods);
            Assert.True(solvency.IsFactorRecovery);
            Assert.Equal(0.375m, solvency.ValueForLastPeriod);
            Assert.Contains("нет реальной возможности", solvency.Conclusion);
        }

        [Fact]
        public void DeletedAnalysisTakesItsPeriodsAndValuesAndFreesItsParty()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, "Полный");
            CParty party = home.PartyFacade.GetById<CParty>(fa.Deptor.Id);

            string message;
            // While an analysis refers to the party, CanDelete returns false with a message naming
            // that analysis, and Delete throws instead of removing the party.
            Assert.False(home.PartyFacade.CanDelete(party, out message));
            Assert.Contains("Анализ 2019-2021", message);
            Assert.Throws<NotDeletableObjectException>(() => home.PartyFacade.Delete(party));

            // Deleting the analysis is expected to remove its periods and factor values with it,
            // leaving no row of either after the reload.
            home.FinAnalizFacade.SafeDelete(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id));

            home.ReloadMainSession();
            Assert.Empty(home.FinAnalizFacade.GetAll());
            Assert.Equal(0, home.PeriodFacade.AllCount());
            // Factor values are queried through the current session's criteria API, across all
            // analyses.
            Assert.Empty(home.CurrentSession.CreateCriteria<CFactorValue>().List<CFactorValue>());
            party = home.PartyFacade.GetById<CParty>(party.Id);
            // Once the analysis is gone the same party passes CanDelete, and after SafeDelete no
            // party is left, so the copy held only this one.
            Assert.True(home.PartyFacade.CanDelete(party, out message));
            home.PartyFacade.SafeDelete(party);
            Assert.Empty(home.PartyFacade.GetAll());
        }

        [Fact]
        public void SettingsAreReadAndChanged()
        {
            Home home = Start();
            CSettings settings = home.SettingsFacade.GetSettings();
            Assert.False(settings.IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency);

            // After the change and a reload, the global flag reads true and the own flag reads
            // false.
            home.SettingsFacade.SetGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency(settings, true, false);

            home.ReloadMainSession();
            settings = home.SettingsFacade.GetSettings();
            Assert.True(settings.IsGlobalReplaceBreakevenOnFactorOfRecoveryOrLossSolvency);
            Assert.False(settings.ReplaceBreakevenOnFactorOfRecoveryOrLossSolvency);
            // The global choice decides over the analysis' own.
            Assert.False(new RecoveryOrLossFactorSolvency().UseRecoveryOrLossFactorSolvencyModel);
        }
    }
}
