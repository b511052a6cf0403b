/*
 * Runs the wizard's company page (Master/index.html) in PageHarness with a scripted host object
 * and a driver script, then checks the order and the arguments of every host call the page makes.
 * Fake answers the model request with an empty counterparty, and it answers a lookup only for one
 * INN, with a fixed company record. Driver plays the user's steps.
 */
using System.Linq;
using Xunit;

namespace GALRIRIX.Tests.Html
{
    public class MasterPageTests
    {
        // A new CounterpartyModel as JavaScriptSerializer writes it, and the data service's "company" answer.
        const string CounterpartyJson = @"{""_massObjectsModel"":[],""Name"":"""",""Inn"":"""",""Ogrn"":"""",""Okpo"":"""",""Okved"":"""",
""EmployeesCount"":""1"",""BalanceType"":""Полный"",""AmaObjects"":[],""BalancesByDate"":[],""Region"":null}";
        /// <summary>
        /// The lookup answer wraps one company in data.items, and the page is expected to copy its
        /// fields into the counterparty.
        /// </summary>
        const string CompanyJson = @"{""status"":true,""date"":"""",""data"":{""items"":[{""inn"":""7707083893"",""ogrn"":""1027700132195"",
""title"":""ПАО Сбербанк"",""okved"":""64.19"",""region"":""Москва"",""liquidated"":0}]}}";

        // Every public member of MasterScriptingContext (GALRIRIX.FA.Interop); the three it does not support throw there too.
        static readonly string Fake = @"{
  getModelForApplication: " + ReportPageTests.Json(CounterpartyJson) + @",
  makeRequestExternal: function (type, inn) { return type === 'company' && inn === '7707083893' ? " + ReportPageTests.Json(CompanyJson) + @" : ''; },
  StartCreationProcess: '', saveFieldAsPackageByPropExternal: undefined, updateFieldFromForm: undefined,
  UpdateCurrentCounterparyPackage: undefined, setApplicationState: undefined,
  GetContent: function () { throw new Error('NotSupportedException'); },
  SaveReportToDb: function () { throw new Error('NotSupportedException'); },
  TraceLog: function () { throw new Error('NotSupportedException'); } }";

        // The wizard asks for validity first; the user types a wrong INN, then the right one, looks it up,
        // adds the OKPO by hand; the wizard validates and takes the counterparty.
        const string Driver = @"
validateApplication();
var inn = document.getElementById('Inn'), okpo = document.getElementById('Okpo');
inn.value = '7707083894'; document.getElementById('find').click();
inn.value = '7707083893'; document.getElementById('find').click();
okpo.value = '00032537'; okpo.dispatchEvent(new Event('change'));
validateApplication();
getApplicationContent();";

        [Fact]
        public void LooksUpTheInnFillsAndHandsBackTheCounterparty()
        {
            // Run returns the host calls in the order they were made, and a page error shows up as
            // a call named __error.
            var calls = PageHarness.Run("Master/index.html", Fake, Driver).Calls;

            Assert.DoesNotContain(calls, c => c.Name == "__error");
            // Only one lookup reaches makeRequestExternal, so the first find, with the other INN,
            // makes no host call.
            Assert.Equal(new[] { "getModelForApplication", "setApplicationState", "makeRequestExternal",
                    "UpdateCurrentCounterparyPackage", "StartCreationProcess", "saveFieldAsPackageByPropExternal",
                    "setApplicationState", "UpdateCurrentCounterparyPackage" },
                calls.Select(c => c.Name));
            // The first validation reports false and the last reports true, once the company is
            // filled.
            Assert.Equal("false", calls[1].Args[0]);
            Assert.Equal(new[] { "company", "7707083893" }, calls[2].Args);
            // Okpo is still empty here because the lookup answer has none. The typed value goes
            // separately to saveFieldAsPackageByPropExternal with its field name, and the final
            // package includes it.
            Assert.Equal("{\"Inn\":\"7707083893\",\"Name\":\"ПАО Сбербанк\",\"Ogrn\":\"1027700132195\",\"Okpo\":\"\"," +
                "\"Okved\":\"64.19\",\"Region\":\"Москва\",\"EmployeesCount\":\"1\",\"BalanceType\":\"Полный\"}", calls[3].Args[0]);
            Assert.Equal(new[] { "7707083893" }, calls[4].Args);
            Assert.Equal(new[] { "00032537", "Okpo" }, calls[5].Args);
            Assert.Equal("true", calls[6].Args[0]);
            Assert.Contains("\"Okpo\":\"00032537\"", calls[7].Args[0]);
        }
    }
}
