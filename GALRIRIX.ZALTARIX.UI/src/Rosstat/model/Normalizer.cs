/*
 * Turns one record's comma-separated balance string into a map from four-character code to a queue
 * of scaled decimals. FillBalancesByName pairs the values by position with the full names from
 * Names. NormalizeBalances then groups those pairs by the code cut from each name, so several
 * names that share a code put several values into one queue.
 */
using System.Collections.Generic;
using System.Linq;

namespace GALRIRIX.ZALTARIX.UI.Rosstat.model
{
    public class Normalizer
    {
        string _values;
        string _edizm;
        Names _names;
        
        public Normalizer(string values,string edizm)
        {
            _values = values;
            _edizm = edizm;
            _names = new Names();
        }

        public Dictionary<string,Queue<decimal>> NormalizeBalances()
        {
            Dictionary<string, string> balancesByCode = FillBalancesByName(_values);
            List<string> cleanNames = GetCleanCodes();
            Dictionary<string, Queue<decimal>> normalizedBalances = new Dictionary<string, Queue<decimal>>();
            
            // Every code derived from Names gets an entry, even one with an empty queue, so a
            // lookup by a known code finds a key.
            foreach (string cleanCode in cleanNames)
            {
                Queue<decimal> bufferValues = new Queue<decimal>();
                foreach (KeyValuePair<string, string> rawValue in balancesByCode)
                {
                    if (cleanCode == GetCleanCode(rawValue.Key))
                    {
                        bufferValues.Enqueue(GetValues(rawValue.Value));
                    }
                  
                }
                normalizedBalances.Add(cleanCode,bufferValues);
            }
            return normalizedBalances;
        }

        /// <summary>
        /// Parses with the current culture, then scales by edizm: "384" multiplies by 1000 and
        /// "385" by 1000000, while any other value leaves the number as parsed. For example, "15"
        /// with "384" becomes 15000.
        /// </summary>
        private decimal GetValues(string rawValue)
        {
            decimal result = decimal.Parse(rawValue);
            switch (_edizm)
            {
                case "384":
                    result *= 1000;
                    break;
                case "385":
                    result *= 1000000;
                    break;
                default:
                    return result;
            }

            return result;
        }

        private string GetCleanCode(string rawCode)
        {
            // Takes characters 1 to 4, so every name must be at least five characters long or
            // Substring throws.
            return rawCode.Substring(1, 4);
        }

        private List<string> GetCleanCodes()
        {
            List<string> cleanCodes = new List<string>();

            foreach (string name in _names.GetNames())
            {
                string newName = GetCleanCode(name);
                if (!cleanCodes.Contains(newName))
                {
                    cleanCodes.Add(newName);
                }
            }

            return cleanCodes;
        }
        private Dictionary<string,string> FillBalancesByName(string values)
        {
            // Values are matched to names by position: fewer values than names throws
            // ArgumentOutOfRangeException, extra values are ignored, and a repeated name makes Add
            // throw.
            List<string> valuesList = values.Split(',').ToList();
            Dictionary<string,string> valuesByName = new Dictionary<string, string>();
            List<string> names = _names.GetNames();
            for (int i = 0; i < names.Count; i++)
            {
               valuesByName.Add(names[i],valuesList[i]);
            }

            return valuesByName;
        }
    }
}
