using System;
using System.IO;
using System.Text;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.FA.Interop.Services.Datamart.Import;
using Xunit;

namespace GALRIRIX.Tests.UIImport
{
    // The estate (КМ) import from the datamart as GALRIRIX.ZALTARIX.UI starts it: CmdImportMassObjectFromDatamart and the
    // MassObjectImport* windows each take `new DatamartController().ImportKMService`, wired to the DataMartUrl and
    // MimelioUrl settings and to the analysis open in the card (Home.ActiveFinAnalysisId): here the datamart stand-in
    // (stubs/DatamartServer) and the data service stand-in (stubs/DataServiceServer) on 127.0.0.1, over a copy of the
    // shipped database, in a domain configured for them. The windows and their view model hold WPF types and are not
    // run here.
    public class DatamartImportTests : ShippedDatabase
    {
        const string Debtor = "7707083893", Other = "7736050003";
        readonly DatamartServer.Server _datamart;
        readonly DataServiceServer.Server _dataService;

        public DatamartImportTests()
        {
            _datamart = new DatamartServer.Server(Path.Combine(_dir, "datamart"));
            _dataService = new DataServiceServer.Server(Path.Combine(_dir, "dataservice"));
        }

        public override void Dispose()
        {
            _datamart.Dispose();
            _dataService.Dispose();
            base.Dispose();
        }

        static void Put(string folder, string file, string text)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), text, new UTF8Encoding(false));
        }

        // What decides which estate window the card opens.
        [Serializable]
        public class Estate
        {
            public bool HasOnlineLicence, HasAccess, EstateRead, HasMassObjectData, IsAlreadyImported, IsShowImportInstruction;
            public string Email, UrlToGo, Manager;
        }

        public class Card : MarshalByRefObject
        {
            // The card of an analysis of each debtor is opened in turn.
            public Estate[] Open(string dbFolder, params string[] debtors)
            {
                Home home = Home.Instance;
                home.Initialize(DatabaseTypes.MSAccess, dbFolder, string.Empty);
                home.Init();
                try
                {
                    var estates = new Estate[debtors.Length];
                    for (int i = 0; i < debtors.Length; i++)
                    {
                        var party = new CParty("ООО «Должник»") { INN = debtors[i], BalanceOption = home.BalanceOptionsFacade.GetByName("Полный") };
                        home.PartyFacade.Save(party);
                        var fa = new CFinAnalysis { Deptor = party, Name = "Анализ 2020", FactorUnit = FactorUnits.RUR_1K, Step = FinAnalysisSteps.Year, StartDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2020, 12, 31) };
                        home.FinAnalizFacade.Save(fa);
                        home.ActiveFinAnalysisId = fa.Id;

                        DatamartImportKM importKM = new DatamartController().ImportKMService;
                        estates[i] = new Estate
                        {
                            HasOnlineLicence = home.UnpackedOnlineLicense != null,
                            HasAccess = importKM.IsHasAccessDatamart,
                            EstateRead = importKM.GetBankruptcyEstateFromDatamart() != null,
                            HasMassObjectData = importKM.IsHasMassObjectData,
                            IsAlreadyImported = importKM.IsAlreadyImported,
                            IsShowImportInstruction = importKM.IsShowImportInstruction,
                            Email = importKM.CurrentEmail,
                            UrlToGo = importKM.GetUrlToGo(),
                            Manager = importKM.ManagerNameForDebtor
                        };
                    }
                    return estates;
                }
                finally
                {
                    home.CloseMainSession();
                }
            }
        }

        [Fact]
        public void WithoutTheOnlineLicenceTheEstateIsNotReadAndTheInstructionNamesTheDebtorsManager()
        {
            Put(Path.Combine(_datamart.DataFolder, Debtor), "km.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Оперативно_рабочая_информация_о_конкурсной_массе/>");
            Put(Path.Combine(_dataService.DataFolder, Debtor), "managers.json", "[{\"FullName\":\"Иванов Иван Иванович\"}]");

            Estate[] estates;
            using (var domain = new ConfiguredDomain(_dir, "DataMartUrl", _datamart.BaseUrl, "MimelioUrl", _dataService.BaseUrl))
                estates = domain.Create<Card>().Open(_dir, Debtor, Other);

            // no online licence in this build: no sign-in, nothing read though the datamart holds the debtor's estate
            Estate debtor = estates[0];
            Assert.False(debtor.HasOnlineLicence);
            Assert.False(debtor.HasAccess);
            Assert.False(debtor.EstateRead);
            Assert.False(debtor.HasMassObjectData);
            Assert.False(debtor.IsAlreadyImported);
            Assert.Equal(string.Empty, debtor.Email);
            Assert.Equal(string.Empty, debtor.UrlToGo);
            // the command then shows MassObjectImportInstructionView: the manager who is to give access
            Assert.Equal("Иванов Иван Иванович", debtor.Manager);
            Assert.True(debtor.IsShowImportInstruction);
            // a debtor whose manager is not known: no instruction, printing goes on
            Assert.Equal(string.Empty, estates[1].Manager);
            Assert.False(estates[1].IsShowImportInstruction);
        }
    }
}
