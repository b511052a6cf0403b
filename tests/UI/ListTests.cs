using System;
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.ZALTARIX.UI;
using Xunit;

namespace GALRIRIX.Tests.UI
{
    // The two list pages hand their own add, open and delete commands to their grid (PFinAnalysisList,
    // PParties.Init), which runs them on its state. The commands are WPF routed commands that can't load
    // under Mono, so these tests take the list states as the grid fills them and do on their selection
    // what the pages' commands do (CmdViewFinAnalysis, CmdDeleteFinAnalysis; CmdDelParty through
    // StandardFunctions.DeleteObjects).
    public class ListTests : ShippedDatabase
    {
        [Fact]
        public void AnalysisListOpensAndDeletesTheSelectedAnalysisByItsId()
        {
            Home home = Start();
            CFinAnalysis kept = CreateAnalysis(home, "Полный");
            CFinAnalysis deleted = CreateAnalysis(home, "Полный", "ООО «Лютик»", "7702070139");
            home.ReloadMainSession();

            var state = new SFinAnalysisList();
            state.LoadData(null);
            // The list rows are copies made by the list query; the grid selects one of them.
            state.SelectedItems = state.DataSource.Cast<CFinAnalysis>().Where(fa => fa.Id == deleted.Id).ToList();
            var row = (CFinAnalysis)state.SelectedItems[0];
            Assert.Equal("ООО «Лютик»", row.CompanyName);

            // Open: the card is opened with the row's id.
            CFinAnalysis card = home.FinAnalizFacade.GetById<CFinAnalysis>(row.Id);
            Assert.Equal("ООО «Лютик»", card.Deptor.Name);
            int periods = home.PeriodFacade.GetByFinAnalysis(card).Count();

            // Delete: each selected row is reloaded by its id and deleted with its periods.
            foreach (CFinAnalysis fa in state.SelectedItems)
                home.FinAnalizFacade.Delete(home.FinAnalizFacade.GetById<CFinAnalysis>(fa.Id));

            home.ReloadMainSession();
            state.LoadData(null);
            Assert.Equal(new[] { kept.Id }, state.DataSource.Cast<CFinAnalysis>().Select(fa => fa.Id));
            Assert.Equal(periods, home.PeriodFacade.AllCount());
        }

        [Fact]
        public void CompaniesListDeletesTheSelectedCompaniesButOneUsedByAnAnalysis()
        {
            Home home = Start();
            CFinAnalysis fa = CreateAnalysis(home, "Полный");
            var free = new CParty("ООО «Лютик»") { INN = "7702070139", BalanceOption = home.BalanceOptionsFacade.GetByName("Полный") };
            home.PartyFacade.Save(free);
            home.ReloadMainSession();

            var state = new SDeptors();
            state.LoadData(null);
            Assert.Equal(2, state.DataSource.Count);
            state.SelectedItems = state.DataSource.Cast<object>().ToList();

            home.BeginTransaction();
            string refused;
            List<object> deletedItems = home.PartyFacade.SafeDelete<CParty>(state.SelectedItems, out refused);
            home.CommitTransaction();

            // What the grid then takes out of the list (DeletedItems), and the refusal shown for the other.
            Assert.Equal(new[] { free.Id }, deletedItems.Cast<CParty>().Select(p => p.Id));
            Assert.False(string.IsNullOrWhiteSpace(refused));
            home.ReloadMainSession();
            state.LoadData(null);
            Assert.Equal(new[] { fa.Deptor.Id }, state.DataSource.Cast<CParty>().Select(p => p.Id));
        }
    }
}
