using GALRIRIX.FA.Interop;
using Xunit;

namespace GALRIRIX.Tests.Interop
{
    // The import from the companion program «Помощник арбитражного управляющего» (FinAnalysisLoader, as 001's
    // WFinAnalysisLoad runs it once a database file is chosen). That program is a host not rebuilt here: the stand-in
    // of its data layer (stubs/GALRIRIX.AMA) reports it as not installed, and the import stops with the screens' message.
    public class CompanionProgramImportTests
    {
        [Fact]
        public void ImportStopsAtTheProgramNotInstalledAndListsNothing()
        {
            GALRIRIX.FA.Interop.Settings.Instance.Init(typeof(CompanionProgramImportTests).Assembly.Location);   // an existing file

            Assert.False(FinAnalysisLoader.CheckDb());
            Assert.Equal("Программа «Помощник арбитражного управляющего» не установлена на данном компьютере.", Connection.Instance.ErrorDescription);
            Assert.False(Connection.Instance.IsEstablished);
            Assert.Empty(FinAnalysisLoader.GetFinAnalysis());
        }
    }
}
