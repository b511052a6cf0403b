/*
 * Runs each counterparty check against a local DataServiceServer that answers from JSON files
 * written into a fresh temporary folder, with one subfolder per INN. Each test first writes its
 * answers through Put. It then builds a check or the facade with a new FReuqests aimed at the
 * server's base URL and asks for conclusions. The constructor starts the server on that folder,
 * and Dispose stops it before deleting the folder and everything the test wrote. Expected texts
 * mostly come from the conclusion classes' own properties, so only the chosen branch is pinned.
 * The balances test alone pins its wording.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.ActiveGovernmentСontracts;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.Balances;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.EnforcementProceedings;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.MassAddress;
using Xunit;

namespace GALRIRIX.Tests.Interop
{
    // The counterparty checks of the deals page (BankrupsyWebFormController -> AnalysisСounterpartysFacade) against
    // the data service stand-in (stubs/DataServiceServer) on 127.0.0.1, reached through GALRIRIX.BLL's FReuqests as the
    // program does; its base URL is FReuqests.MimelioUrl (appSetting MimelioUrl).
    public class CounterpartyAnalysisTests : IDisposable
    {
        /// <summary>
        /// Negative and Positive get files written that should lead to those outcomes. Unknown
        /// never gets a folder, which is how the no-data case is reached.
        /// </summary>
        const string Negative = "7707083893", Positive = "7736050003", Unknown = "7702070139";
        /// <summary>
        /// xUnit builds a new instance for every test, and each instance gets its own folder, so no
        /// test sees another test's answer files.
        /// </summary>
        readonly string _data = Path.Combine(Path.GetTempPath(), "dataservice-" + Guid.NewGuid().ToString("N"));
        readonly DataServiceServer.Server _server;

        public CounterpartyAnalysisTests()
        {
            _server = new DataServiceServer.Server(_data);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_data, true);
        }

        /// <summary>
        /// With a null inn the file goes to the root of the data folder, for answers not tied to
        /// one counterparty such as the OKVED table. Otherwise it goes into the INN's subfolder,
        /// created on demand. The text is written as UTF-8 with no byte-order mark in front of the
        /// JSON.
        /// </summary>
        void Put(string inn, string file, string text)
        {
            string folder = inn == null ? _data : Path.Combine(_data, inn);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), text, new UTF8Encoding(false));
        }

        // A new FReuqests for each check (the program shares Home's): it keeps the last answer per INN across tests.
        FReuqests Requests()
        {
            return new FReuqests { MimelioUrl = _server.BaseUrl };
        }

        /// <summary>
        /// From January to June it steps back two years, and from July on it steps back one. In
        /// March of year Y it returns Y-2, and in September it returns Y-1. The balances tests
        /// build both their statement dates and their expected texts from it, so they hold whatever
        /// the current date.
        /// </summary>
        static int SearchedYear()
        {
            return DateTime.Now.AddYears(DateTime.Now.Month < 7 ? -2 : -1).Year;
        }

        [Fact]
        public void BalancesConclusionIsPositiveForStatementsOfTheSearchedYearAndNegativeOtherwise()
        {
            // Positive's statement falls in the searched year. Negative's statement lies three
            // years earlier (Y-5 when the searched year is Y-2), so data exists but is for the
            // wrong year.
            Put(Positive, "balances.json", "[{\"name\":\"ООО А\",\"date\":\"" + SearchedYear() + "-12-31\",\"inn\":\"" + Positive + "\"}]");
            Put(Negative, "balances.json", "[{\"name\":\"ООО Б\",\"date\":\"" + (SearchedYear() - 3) + "-12-31\",\"inn\":\"" + Negative + "\"}]");

            var positive = new BalancesService(Requests(), new BalancesConclusion()).GetConclusion(Positive);
            var negative = new BalancesService(Requests(), new BalancesConclusion()).GetConclusion(Negative);
            // Unknown has no folder on the server, so this is the no-data branch checked last.
            var none = new BalancesService(Requests(), new BalancesConclusion()).GetConclusion(Unknown);

            Assert.False(positive.IsNegative);
            Assert.Equal("ИМЕЮТСЯ сведения о бухгалтерской отчетности контрагента за " + SearchedYear() + " год.", positive.Text);
            Assert.True(negative.IsNegative);
            Assert.Equal("Данные о бухгалтерской отчетности контрагента за " + SearchedYear() + " год НЕ обнаружены.", negative.Text);
            // the stand-in has nothing for this INN ("[]"): no data is neutral, not negative
            Assert.False(none.IsNegative);
            Assert.Equal(string.Empty, none.Text);
        }

        [Fact]
        public void MassAddressConclusionIsNegativeForAMassAddressOrLeader()
        {
            // The positive answer clears both flags. The negative one sets only isMassLeader,
            // which is enough on its own for the negative text.
            Put(Positive, "counterpartySigns.json", "{\"mass\":{\"isMassAddress\":false,\"isMassLeader\":false}}");
            Put(Negative, "counterpartySigns.json", "{\"mass\":{\"isMassAddress\":false,\"isMassLeader\":true}}");

            var positive = new MassAddressService(Requests(), new MassAddressConclusion()).GetConclusion(Positive);
            var negative = new MassAddressService(Requests(), new MassAddressConclusion()).GetConclusion(Negative);

            Assert.False(positive.IsNegative);
            Assert.Equal(new MassAddressConclusion().PositiveConclusionText, positive.Text);
            Assert.True(negative.IsNegative);
            Assert.Equal(new MassAddressConclusion().NegativeConclusionText, negative.Text);
        }

        [Fact]
        public void EnforcementProceedingsConclusionIsNegativeOnlyForAnActiveProceeding()
        {
            // Positive holds a single proceeding with active "0"; its sum does not make it count.
            // Negative mixes an inactive entry with one whose active is "1", and that one entry
            // turns the whole conclusion negative.
            Put(Positive, "counterpartySigns.json", "{\"legalList\":[{\"officialNum\":\"1/20/77\",\"sum\":\"1000\",\"active\":\"0\"}]}");
            Put(Negative, "counterpartySigns.json", "{\"legalList\":[{\"officialNum\":\"1/20/77\",\"active\":\"0\"},{\"officialNum\":\"2/21/77\",\"active\":\"1\"}]}");

            var positive = new EnforcementProceedingsService(Requests(), new EnforcementProceedingsConclusion()).GetConclusion(Positive);
            var negative = new EnforcementProceedingsService(Requests(), new EnforcementProceedingsConclusion()).GetConclusion(Negative);

            Assert.False(positive.IsNegative);
            Assert.Equal(new EnforcementProceedingsConclusion().PositiveConclusionText, positive.Text);
            Assert.True(negative.IsNegative);
            Assert.Equal(new EnforcementProceedingsConclusion().NegativeConclusionText, negative.Text);
        }

        [Fact]
        public void GovernmentContractsOfTheLastThreeYearsArePositiveAndTheirAbsenceIsNoSign()
        {
            // The current year anchors the window of recent years the conclusion looks at, so the
            // cases below are built relative to it.
            int year = DateTime.Now.Year;
            // The model as ActiveGovernmentСontractsService parses it from the stand-in's answer (the same request and
            // parse as the mass-address check above): Mono's JavaScriptSerializer binds no member with a non-ASCII name,
            // and governmentСontracts holds a Cyrillic С, so the JSON would read back empty there.
            Func<Dictionary<string, int>, Dictionary<string, int>, AnalysisСounterpartysConclusionResponse> conclude = (fz44, fz223) =>
                new ActiveGovernmentСontractsConclusion().GetConclusion(new AnalysisCounterpartysModel { governmentСontracts = new GovernmentСontracts { fz44 = fz44, fz223 = fz223 } });

            // Positive has 2 contracts under fz44 for the year before the current one, inside the
            // window, and an empty fz223. Negative has 4 contracts five years back, outside the
            // window, plus a current-year entry of 0. So a year that is present but has no
            // contracts still gives the negative text.
            var positive = conclude(new Dictionary<string, int> { { (year - 1).ToString(), 2 } }, new Dictionary<string, int>());
            var negative = conclude(new Dictionary<string, int> { { (year - 5).ToString(), 4 } }, new Dictionary<string, int> { { year.ToString(), 0 } });

            Assert.Equal(new ActiveGovernmentСontractsConclusion().PositiveConclusionText, positive.Text);
            Assert.Equal(new ActiveGovernmentСontractsConclusion().NegativeConclusionText, negative.Text);
            // The negative text is not flagged negative. Having no recent contracts leaves
            // IsNegative false and does not count against the counterparty.
            Assert.False(negative.IsNegative);
        }

        [Fact]
        public void AnalysisOfACounterpartyJoinsTheConclusionsAndMarksItUnscrupulousBySigns()
        {
            // Negative gets a statement for the searched year, a mass address, an empty
            // proceedings list and company data with OKVED 62.01. The root okveds.json describes
            // that code. Positive gets the same balances and signs without the mass flag, and it
            // has no company file.
            Put(Negative, "balances.json", "[{\"date\":\"" + SearchedYear() + "-12-31\"}]");
            Put(Negative, "counterpartySigns.json", "{\"mass\":{\"isMassAddress\":true,\"isMassLeader\":false},\"legalList\":[]}");
            Put(Negative, "company.json", "{\"status\":true,\"data\":{\"items\":[{\"inn\":\"" + Negative + "\",\"okved\":\"62.01\"}]}}");
            Put(null, "okveds.json", "[{\"Code\":\"62.01\",\"Description\":\"Разработка компьютерного программного обеспечения\",\"Section\":\"J\"}]");
            Put(Positive, "balances.json", "[{\"date\":\"" + SearchedYear() + "-12-31\"}]");
            Put(Positive, "counterpartySigns.json", "{\"mass\":{\"isMassAddress\":false,\"isMassLeader\":false},\"legalList\":[]}");

            // Each facade gets its own FReuqests, so no answer cached for one INN reaches the next
            // call.
            var unscrupulous = new AnalysisСounterpartysFacade(Requests()).GetAnalysis(Negative);
            var clean = new AnalysisСounterpartysFacade(Requests()).GetAnalysis(Positive);
            var negatives = new AnalysisСounterpartysFacade(Requests()).GetNegativeConclusions();

            // The mass address is the only negative sign here, and it alone sets Недобросовестный.
            Assert.True(unscrupulous.Недобросовестный);
            // the affiliation request answers "[]" (FReuqests sends none): no affiliation found
            Assert.False(unscrupulous.Аффилированный);
            // The summary joins the check texts with Environment.NewLine, so splitting on it gives
            // one text per line to search.
            var lines = unscrupulous.АналитическоеРезюме.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Contains(new MassAddressConclusion().NegativeConclusionText, lines);
            Assert.Contains(new EnforcementProceedingsConclusion().PositiveConclusionText, lines);
            Assert.Equal("62.01", unscrupulous.ОКВЭД);
            Assert.Equal("Разработка компьютерного программного обеспечения", unscrupulous.РасшифровкаОКВЭД);
            Assert.False(clean.Недобросовестный);
            // Without a company.json for Positive, the OKVED comes back as an empty string rather
            // than null.
            Assert.Equal(string.Empty, clean.ОКВЭД);
            // GetNegativeConclusions keys each negative text by the ToString() of its conclusion,
            // and five checks are expected in all.
            Assert.Equal(new MassAddressConclusion().NegativeConclusionText, negatives[new MassAddressConclusion().ToString()]);
            Assert.Equal(5, negatives.Count);
        }
    }
}
