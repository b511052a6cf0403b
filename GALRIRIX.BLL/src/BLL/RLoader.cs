/*
 * Fetches balance records for an INN, writes their values into the periods of a financial
 * analysis, then saves the analysis and announces the import. The calls go GetRosstatBalanceList,
 * then FillPeriodsByRosstatBalances, then Save. The fill step appends each matched record to
 * RosstatBalances, and Save does nothing unless that list has entries. The event is static, so its
 * handlers are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using GALRIRIX.BLL.Domain.Services.CFinAnalysis;
using Iesi.Collections.Generic;
using log4net;
using System.Collections;

namespace GALRIRIX.BLL
{
    public class RLoader
    {
        public static event BalancesImportEventHandler BalancesHasImported;
        public delegate void BalancesImportEventHandler(object sender, BalancesImportArgs args);
       
        public List<BalancesByDate> GetRosstatBalanceList(string inn)
        {
            _log.InfoFormat("Начало процесса поиска балансов по инн предприятия {0}", inn);
            ApiController ctrl = new ApiController(inn);
            JavaScriptSerializer sr = new JavaScriptSerializer();
            string response = ctrl.GetResponse();
            List<BalancesByDate> balances = new List<BalancesByDate>();
            try
	        {	        
		   // Any deserialization error is logged and swallowed, and a null result also leaves the
		   // empty list; errors from the request itself are not caught here.
		   balances = sr.Deserialize<List<BalancesByDate>>(response) != null ? sr.Deserialize<List<BalancesByDate>>(response) : balances;			 
	        }
	        catch (Exception e)
	        {
                _log.ErrorFormat("Ошибка при десерилизации входящего JSON с Росстата {0}",e.Message);
	        }
            _log.InfoFormat("Процесс поиска балансов по предприятию {0}, завершен. Длинна массива {1}", inn, balances.Count);
            return balances;
        }
        
        
        public CFinAnalysis CFinanalysis { get; set; }

        private List<BalancesByDate> _rosstatBalances = new List<BalancesByDate>();
        public List<BalancesByDate> RosstatBalances
        {
            get { return _rosstatBalances; }
            set { _rosstatBalances = value; }
        }
        /// <summary>
        /// Values are written into the periods fetched from PeriodFacade, while the returned set is
        /// the analysis's own Periods property.
        /// </summary>
        public Iesi.Collections.Generic.ISet<CPeriod> FillPeriodsByRosstatBalances(CFinAnalysis cFinanalisys, List<BalancesByDate> rawRBalances)
        {
            CFinAnalysis cFinAnalisys = cFinanalisys;

            var periods = Home.Instance.PeriodFacade.GetByFinAnalysis(cFinAnalisys);
            foreach (CPeriod item in periods)
            {
                foreach (var bb in rawRBalances)
                {
                    // Normalization runs again for every period, rebuilding balancesByCode on each
                    // pass.
                    var balance = RHelper.NormalizeRosstatBalance(bb);
                    // Needs exact DateTime equality, including time; each match adds the record to
                    // RosstatBalances again, so repeated calls accumulate duplicates.
                    if (DateTime.Parse(balance.date) == item.Date)
                    {
                        RosstatBalances.Add(balance);
                        foreach (var value in item.FactorValues)
                        {
                            // Each factor is reset first, so a code missing from the record ends
                            // as 0 instead of keeping its old value.
                            value.Value.Value = 0;
                            FCode key = value.Key;
                            // Same slice as RHelper.GetCleanCode, so keys line up with the codes
                            // in balancesByCode.
                            string code = key.ToString().Substring(1, 4);
                            Queue<decimal> values;
                            balance.balancesByCode.TryGetValue(code, out values);
                            decimal @decimal = decimal.Zero;
                            if (values != null)
                            {
                                // Only the first queued value is used, and an empty queue yields 0
                                // through FirstOrDefault. The value is then converted for the
                                // analysis's unit, e.g. 5,000,000 becomes 5000 for Thous.
                                @decimal = RHelper.CheckFactorsUnit(cFinAnalisys.FactorUnit, values.FirstOrDefault());
                            }
                            value.Value.Value = @decimal;
                        }
                    }
                }
            }
            _log.Info("Импорт балансов успешно завершен!");
            return cFinAnalisys.Periods;
        }

        public void Save(CFinAnalysis cfin)
        {
            if (cfin != null && RosstatBalances.Count > 0)
            {
                _log.Info("Сохраняю состояние финанализа");
                Home.Instance.FinAnalizFacade.Save(cfin);
                // Handlers get a new RLoader as sender rather than this instance, together with
                // the accumulated list.
                BalancesHasImported(new RLoader(), new BalancesImportArgs(RosstatBalances));
            }
        }

        public static ILog _log = LogManager.GetLogger(typeof(RLoader));
    }
}
