/*
 * Turns one record's comma-separated value string into a map from four-character codes to queues
 * of decimals, and converts values between units. NormalizeRosstatBalance is the entry point: it
 * builds an instance from the record's balances and edizm, runs NormalizeBalances, and stores the
 * map back on that same record. The list from _names.GetCodes() drives the parsing, because its
 * order decides which position in the value string belongs to which name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace GALRIRIX.BLL
{
    public class RHelper
    {
        public static ILog _log = LogManager.GetLogger(typeof(RHelper));
        private string _values;
        private string _edizm;
        private RNames _names;

        public RHelper(string values,string edizm)
        {
            _values = values;
            _edizm = edizm;
	        _names = new RNames();
        }
        /// <summary>
        /// Divides by 1000 for Thous and returns the value unchanged for RUR; any other unit gives
        /// zero. Example: 5,000,000 with Thous gives 5000.
        /// </summary>
        public static decimal CheckFactorsUnit(FactorUnits factorUnits, decimal value)
        {
            switch (factorUnits)
            {
                case FactorUnits.Thous:
                    return value / 1000;
                case FactorUnits.RUR:
                    return value;
                default: return decimal.Zero;
            }
        }
        /// <summary>
        /// Mutates and returns the same object; null is passed straight back with nothing logged.
        /// </summary>
        public static BalancesByDate NormalizeRosstatBalance(BalancesByDate balancesByDates)
        {
            if (balancesByDates != null)
            {
                _log.Info("Начинаю нормализацию балансов с Росстата");
                RHelper helper = new RHelper(balancesByDates.balances,balancesByDates.edizm);
                balancesByDates.balancesByCode = helper.NormalizeBalances();
            }
            return balancesByDates;
        }

        /// <summary>
        /// For each distinct clean code, queues the value of every name whose characters 1 to 4
        /// equal that code, in the dictionary's enumeration order. A code with no matching name
        /// still gets an empty queue.
        /// </summary>
        public Dictionary<string, Queue<decimal>> NormalizeBalances()
        {
            Dictionary<string, string> dictValue = FillBalancesByName(_values);
            List<string> codes = GetCleanCodes();
            Dictionary<string, Queue<decimal>> result = new Dictionary<string, Queue<decimal>>();
            foreach (var code in codes)
            {
                Queue<decimal> queue = new Queue<decimal>();
                foreach (var item in dictValue)
                {
                    if (code == GetCleanCode(item.Key))
                    {
                        queue.Enqueue(GetValues(item.Value));
                    }
                }
                result.Add(code, queue);
            }
            return result;
        }

        private decimal GetValues(string rawValue)
        {
            // decimal.Parse follows the current culture, and an empty or malformed item throws
            // FormatException.
            decimal value = decimal.Parse(rawValue);
            // Scales by 1000 for edizm "384" and by 1,000,000 for "385"; any other edizm leaves
            // the parsed value as is. Example: "125" with "384" becomes 125000.
            switch (_edizm)
            {
                case "384":
                    value *= 1000;
                    break;
                case "385":
                    value *= 1000000;
                    break;
            }
            return value;
        }

        private string GetCleanCode(string rawCode)
        {
            // Skips the first character and keeps the next four, so "P1100" gives "1100"; names
            // shorter than five characters throw ArgumentOutOfRangeException.
            return rawCode.Substring(1, 4);
        }
        private List<string> GetCleanCodes()
        {
            List<string> result = new List<string>();
            List<string> codes = _names.GetCodes();
            foreach (var item in codes)
            {
                string code = GetCleanCode(item);
                // Keeps first-seen order while dropping repeats, so names sharing one clean code
                // collapse into one entry.
                if (!result.Contains(code))
                {
                    result.Add(code);
                }
            }
            return result;
        }


        private Dictionary<string, string> FillBalancesByName(string values)
        {
            List<string> balanceVallues = values.Split(',').ToList();
            Dictionary<string, string> bbn = new Dictionary<string, string>();
            List<string> names = _names.GetCodes();
            // Pairs names and values by position: fewer values than names throws
            // ArgumentOutOfRangeException, extra values are ignored, and a repeated name makes Add
            // throw ArgumentException.
            for (int i = 0; i < names.Count; i++)
            {
                bbn.Add(names[i], balanceVallues[i]);
            }
            return bbn;
        }

       
    }
}
