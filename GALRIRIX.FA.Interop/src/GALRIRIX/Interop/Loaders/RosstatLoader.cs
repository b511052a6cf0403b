/*
 * Fetches balance sheets for a company by INN as JSON through RequestsFacade, copies their values
 * into the factor values of the matching periods of a financial analysis, then saves the analysis
 * and announces the import. The expected order is getLoadedItems, then
 * FillPeriodsByRosstatBalances, then Save. The fill step adds to RosstatBalances, and Save does
 * nothing while that list is empty. RosstatBalances is instance state that is only appended to
 * here, so repeated fills on one loader add to it. Handlers listen on the static
 * BalancesHasImported event, which all instances share.
 */
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Loaders;
using GALRIRIX.FA.Interop.Services.Rosstat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using BalancesForPeriodDictionary = System.Collections.Generic.Dictionary<int, decimal>;

namespace GALRIRIX.Interop.Loaders
{
    /// <summary>
    /// Carries the normalized balances that were matched to periods, handed to BalancesHasImported
    /// subscribers.
    /// </summary>
    public class BalancesImportArgs
    {
        public List<BalancesByDateModel> BalancesByDates{ get; set; }
        public BalancesImportArgs(List<BalancesByDateModel> balancesByDates)
        {
            BalancesByDates = balancesByDates;
        }
    }
    public class RosstatLoader : BaseLoader
    {
        public delegate void BalancesImportEventHandler(object sender, BalancesImportArgs args);
        /// <summary>
        /// Static, so a handler attached once hears imports from every loader; Save raises it with
        /// a fresh RosstatLoader as sender rather than the instance that did the work.
        /// </summary>
        public static event BalancesImportEventHandler BalancesHasImported;
        /// <summary>
        /// Вытащить из веб-сервиса запрошенные данные
        /// </summary>
        /// <param name="inn"></param>
        /// <returns></returns>
        public List<BalancesByDateModel> getLoadedItems(string inn)
        {
            ag.InfoFormat("Начало процесса поиска балансов по инн предприятия {0}", inn);

            var str = Home.Instance.RequestsFacade.GetRequestByType("balances", inn);

            var result = new List<BalancesByDateModel>();
            // A JSON error or a null result leaves the empty list, so the caller gets zero items
            // instead of an exception.
            try
            {
                result = Serializer.Deserialize<List<BalancesByDateModel>>(str) != null ? Serializer.Deserialize<List<BalancesByDateModel>>(str) : result;
            }
            catch (Exception ex)
            {
                ag.ErrorFormat("Ошибка при десерилизации входящего JSON с Росстата {0}", ex.Message);
            }
           

            // A message is added only when something was found; without valid support its
            // description carries the notice that import needs support.
            if (result.Count > 0)
            {
                var description = string.Empty;

                if (!Home.Instance.HasValidSupport)
                {
                    description =
                        "Импорт балансов с ФНС России осуществляется при действующей услуге \"Техническая поддержка\"";
                }

                Messages.Add(new LoaderMessage
                {
                    Title = "Найдена бухгалтерская отчетность",
                    Date = "",
                    Description = "(" + description + ")"
                });
            }

            ag.InfoFormat("Процесс поиска балансов по предприятию {0}, завершен. Длинна массива {1}", inn, result.Count);

            return result;
        }

        public CFinAnalysis CFinanalysis { get; set; }

        private List<BalancesByDateModel> _rosstatBalances = new List<BalancesByDateModel>();

        public List<BalancesByDateModel> RosstatBalances
        {
            get { return _rosstatBalances; }
            set { _rosstatBalances = value; }
        }
        

        /// <summary>
        /// Each raw balance is matched to every period of the analysis whose Date equals the
        /// balance's parsed date, and that period's factor values are overwritten. Only periods
        /// with a match are touched; for example, two balances matching two of five periods change
        /// just those two. The returned set is cFinAnalysis.Periods.
        /// </summary>
        public ISet<CPeriod> FillPeriodsByRosstatBalances(CFinAnalysis cFinanalisys,List<BalancesByDateModel> rawRBalances)
        {
            CFinAnalysis cFinAnalysis = cFinanalisys;
            IList<CPeriod> periods = Home.Instance.PeriodFacade.GetByFinAnalysis(cFinAnalysis);
            ag.Info("Начинаю нормализацию балансов с Росстата");
            foreach (var p in periods)
            {
                foreach (var rs in rawRBalances)
                {
                    // Normalization runs once per period and balance pair; only its date is
                    // compared, while the factor values below are read from the raw balance rs.
                    var norm = RosstatHelper.NormalizeRosstatBalance(rs);

                    // DateTime.Parse uses the current culture and throws on an unparsable date,
                    // which is not caught here.
                    if (DateTime.Parse(norm.date) == p.Date)
                    {
                        RosstatBalances.Add(norm);
                        foreach (var f in p.FactorValues)
                        {
                            // Zeroed first so a code missing from the balance ends up as 0, not as
                            // the old value.
                            f.Value.Value = 0.0M;
                            // Takes four characters starting at the second character of the factor
                            // key's text, so a key reading X1234 looks up code 1234; a key shorter
                            // than five characters throws.
                            var factorCode = f.Key.ToString().Substring(1, 4);
                            Queue<decimal> bFv;
                            rs.balancesByCode.TryGetValue(factorCode, out bFv);

                            decimal factorValue = 0.0M;
                            // The first queued value for the code is used, 0 when the queue is
                            // empty, and it is passed through CheckFactorsUnit with the analysis's
                            // FactorUnit.
                            if (bFv != null)
                                factorValue = RosstatHelper.CheckFactorsUnit(
                                    cFinAnalysis.FactorUnit,
                                    bFv.FirstOrDefault());

                            f.Value.Value = factorValue;
                        }
                    }
                }
            }

            ag.Info("Импорт балансов успешно завершен!");
            return cFinAnalysis.Periods;
        }

        public void Save(CFinAnalysis cfin)
        {
            // Saves and raises the event only after FillPeriodsByRosstatBalances has matched at
            // least one balance.
            if (cfin != null && RosstatBalances.Count > 0)
            {
                ag.Info("Сохраняю состояние финанализа");
                Home.Instance.FinAnalizFacade.Save(cfin);
                BalancesHasImported(new RosstatLoader(), new BalancesImportArgs(RosstatBalances));
            }
        }
    }
}
