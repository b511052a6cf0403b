/*
 * Fetches balance sheets for an INN through ApiController and writes their values into the periods
 * of a financial analysis. GetRosstatBalanceList turns the JSON reply into BalancesByDateModel
 * entries and returns an empty list if parsing fails. FillPeriodsByRosstatBalances matches
 * balances to periods by date and overwrites the factor values of each matched period. Matched
 * balances are collected in RosstatBalances. Save uses that collection, so Fill must run on the
 * same instance first.
 */
using log4net;
using Microsoft.Office.Interop.Word;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services;
using GALRIRIX.FA.Interop.Services.Rosstat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using Iesi.Collections.Generic;
using Interop.Services;

namespace GALRIRIX.Interop.Loaders
{
    public class RosstatBalancesLoader
    {
        public static ILog _log = LogManager.GetLogger(typeof(RosstatBalancesLoader));

        public delegate void BalancesImportEventHandler(object sender, BalancesImportArgs args);
        /// <summary>
        /// Static, so handlers receive imports from every loader instance.
        /// </summary>
        public static event BalancesImportEventHandler BalancesHasImported;

        public List<BalancesByDateModel> GetRosstatBalanceList(string inn)
        {
            _log.InfoFormat("Начало процесса поиска балансов по инн предприятия {0}", inn);
            ApiController controller = new ApiController(inn);

            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();

            // Network errors from GetResponse are not caught here; only deserialization errors
            // are.
            var jsonString = controller.GetResponse();
            List<BalancesByDateModel> result = new List<BalancesByDateModel>();
            try
            {
                result = jsonSerializer.Deserialize<List<BalancesByDateModel>>(jsonString) != null ? jsonSerializer.Deserialize<List<BalancesByDateModel>>(jsonString) : result;
            }
            catch (Exception e)
            {

                _log.ErrorFormat("Ошибка при десерилизации входящего JSON с Росстата {0}", e.Message);
            }
            _log.InfoFormat("Процесс поиска балансов по предприятию {0}, завершен. Длинна массива {1}", inn, result.Count);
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
        /// The normalized date is parsed with DateTime.Parse and must equal period.Date exactly,
        /// time included. In a matched period every factor is reset to 0. It then takes the first
        /// queued value for the code made of characters 1 to 4 of the factor key's text, so "P1600"
        /// looks up "1600". The key text needs at least five characters or Substring throws. The
        /// value is converted to fin.FactorUnit.
        /// </summary>
        public Iesi.Collections.Generic.ISet<GALRIRIX.BLL.CPeriod> FillPeriodsByRosstatBalances(CFinAnalysis cFinanalisys, List<BalancesByDateModel> rawRBalances)
        {
            var fin = cFinanalisys;
            foreach (var period in GALRIRIX.BLL.Home.Instance.PeriodFacade.GetByFinAnalysis(fin))
            {
                foreach (var rBalance in rawRBalances)
                {
                    var normalized = RosstatHelper.NormalizeRosstatBalance(rBalance);
                    if (DateTime.Parse(normalized.date) != period.Date) { continue; }
                    // RosstatBalances is not cleared here, so repeated calls append more entries.
                    RosstatBalances.Add(normalized);
                    foreach(var factorValue in period.FactorValues)
                    {
                        factorValue.Value.Value = 0;
                        var tmp = factorValue.Key.ToString().Substring(1, 4);
                        Queue<decimal> list;
                        decimal val = 0;
                        // The lookup uses the raw balance, not the normalized one; a missing code
                        // leaves the value at 0.
                        rBalance.balancesByCode.TryGetValue(tmp, out list);
                        if (list != null)
                        {
                            val = RosstatHelper.CheckFactorsUnit(fin.FactorUnit, list.FirstOrDefault());
                        }
                
                        factorValue.Value.Value = val;
                    }
                }
            }
            _log.Info("Импорт балансов успешно завершен!");
            cFinanalisys = fin;
            return fin.Periods;
        }

        /// <summary>
        /// Saves only when some balance matched a period, then raises BalancesHasImported when
        /// a handler is subscribed.
        /// </summary>
        public void Save(CFinAnalysis cfin)
        {
            if (cfin != null && RosstatBalances.Count > 0)
            {
                _log.Info("Сохраняю состояние финанализа");
                Home.Instance.FinAnalizFacade.Save(cfin);
                var handler = BalancesHasImported;
                if (handler != null)
                {
                    // The sender is a new loader, not the one that saved, so handlers should read
                    // the balances from the args.
                    handler(new RosstatBalancesLoader(), new BalancesImportArgs(RosstatBalances));
                }
            }
        }
    }


}
