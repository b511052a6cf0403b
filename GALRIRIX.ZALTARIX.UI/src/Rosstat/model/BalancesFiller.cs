/*
 * Fetches balance records for an INN, turns each record's value string into per-code queues, and
 * writes them into the periods of the current financial analysis. GetRosstatBalanceList returns
 * the deserialized list, and ImportToBalancesList takes that list, runs Normalizer on each record
 * and then PrepareBalancesFromRosstat. PrepareBalancesFromRosstat matches records to periods by
 * date, saves the analysis and raises BalancesHasImported. The event is static, so a subscriber
 * receives imports started by any caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using log4net;
using GALRIRIX.BLL;


namespace GALRIRIX.ZALTARIX.UI.Rosstat.model
{
    class BalancesFiller
    {
        public static ILog _log = LogManager.GetLogger(typeof(BalancesFiller));
        public delegate void BalancesImportEventHandler(object sender, BalancesImportArgs args);
        public static event BalancesImportEventHandler BalancesHasImported;


        /// <summary>
        /// Converts a value into the analysis's factor unit: Thousend divides by 1000, so 2500000
        /// becomes 2500, and Unit keeps the value unchanged. Any other unit yields zero rather than
        /// failing.
        /// </summary>
        private static decimal CheckFactorsUnit(FactorUnits factorUnits, decimal value)
        {
            switch (factorUnits)
            {
                case FactorUnits.Thousend:
                    return value / 1000;
                case FactorUnits.Unit:
                    return value;
                default:
                    return decimal.Zero;
            }
        }

        /// <summary>
        /// The INN alone drives the request. The JSON must be an array of objects whose field names
        /// match the BalancesByDate properties, and network or parse errors reach the caller.
        /// </summary>
        public static List<BalancesByDate> GetRosstatBalanceList(SCreateFA sCreateFa,string inn)
        {
            var api = new ApiController(inn);
            string response = api.GetResponse();
            var serilizer = new JavaScriptSerializer();
            return serilizer.Deserialize<List<BalancesByDate>>(response);
        }

        /// <summary>
        /// A failure to normalize one date is logged and skipped, leaving its balancesByCode null,
        /// and the periods of that date keep their values. Import errors are rethrown.
        /// </summary>
        public static void ImportToBalancesList(SCreateFA sCreateFa,List<BalancesByDate> balancesByDates)
        {
            // A null list does nothing: no normalization, no import, no save and no event.
            if (balancesByDates != null)
            {
                _log.Info("Начинаю нормализацию балансов с Росстата");
                foreach (var item in balancesByDates)
                {
                    try
                    {
                        // Normalizer already multiplies the values according to edizm, and
                        // CheckFactorsUnit then rescales them for the analysis.
                        var normalizer = new Normalizer(item.balances, item.edizm);
                        item.balancesByCode = normalizer.NormalizeBalances();
                    }
                    catch (Exception e)
                    {
                        _log.ErrorFormat("Ошибка нормализации балансов с Росстата {0}",e.Message);
                    }

                }
                _log.Info("Нормализация балансов успешно завершена");
                try
                {
                    _log.Info("Начинаю импорт балансов с Росстата в базу ФА");
                    PrepareBalancesFromRosstat(sCreateFa, balancesByDates);
                    _log.Info("Импорт балансов успешно завершен!");
                }
                catch (Exception e)
                {
                    _log.ErrorFormat("Ошибка импорта балансов с Росстата в базу ФА {0}",e.Message);
                    throw;
                }
                
            }
        }


        /// <summary>
        /// For each period whose date equals a normalized received date, every factor is
        /// overwritten, so codes missing from the data become zero. Periods with no matching date
        /// stay unchanged.
        /// </summary>
        private static void PrepareBalancesFromRosstat(SCreateFA sCreateFa, List<BalancesByDate> balancesByDate)
        {
            // Periods come from the facade for the analysis in the edit context. Their
            // FactorValues are changed in place and are persisted only by the Save below.
            var analysis = sCreateFa.CtxFinAnalysis.FinAnalysis;
            var periods = Home.Instance.PeriodFacade.GetByFinAnalysis(analysis);
            var tempBalances = balancesByDate;
            var listForRemove = new List<BalancesByDate>();
            foreach (var period in periods)
            {

                foreach (var date in tempBalances)
                {
                    // DateTime.Parse uses the current culture, and a malformed date throws, which
                    // ImportToBalancesList logs and rethrows.
                    var parsedDate = DateTime.Parse(date.date);
                    // The match uses exact equality with period.Date, so the time parts must agree
                    // as well: a record at midnight matches only a period dated at midnight of the
                    // same day.
                    if (parsedDate == period.Date && date.balancesByCode != null)
                    {
                        listForRemove.Add(date);
                        foreach (var factorValue in period.FactorValues)
                        {
                            factorValue.Value.Value = decimal.Zero;
                            // The key's string form is cut to characters 1 to 4, the same
                            // Substring(1, 4) that Normalizer applies, so both sides use one
                            // four-character code. A key string shorter than five characters
                            // throws.
                            var key = factorValue.Key.ToString().Substring(1, 4);
                            Queue<decimal> queue = null;
                            if (date.balancesByCode != null)
                            {
                                date.balancesByCode.TryGetValue(key, out queue);
                            }
                            decimal value = 0;
                            if (queue != null)
                            {
                                // Only the first queued value is used, and later values for the
                                // same code are ignored. An empty queue gives 0 through
                                // FirstOrDefault.
                                value = CheckFactorsUnit(analysis.FactorUnit, queue.FirstOrDefault());
                            }

                            factorValue.Value.Value = value;
                        }

                    }

                }

            }

            // The save happens when at least one date matched a period, and the event then goes to
            // the subscribers, if any.
            if (listForRemove.Count > 0)
            {
                _log.Info("Сохраняю состояние финанализа");
                Home.Instance.FinAnalizFacade.Save(sCreateFa.ObjectForEdit);
                // The whole received list is passed to subscribers, including records that matched
                // no period.
                if (BalancesHasImported != null)
                    BalancesHasImported(typeof(BalancesFiller), new BalancesImportArgs(tempBalances));
            }
        }
    }     

}
