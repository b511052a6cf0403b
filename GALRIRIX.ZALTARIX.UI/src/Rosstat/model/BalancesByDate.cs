/*
 * Holds one dated balance record as deserialized from the JSON response, with all its values in
 * one comma-separated balances string; balancesByCode is filled later by Normalizer, keyed by
 * four-character code.
 */
using System.Collections.Generic;
namespace GALRIRIX.ZALTARIX.UI.Rosstat.model
{
    public class BalancesByDate
    {
        public string name { get; set; }
        public string balances { get; set; }
        public string date { get; set; }
        public string okpo { get; set; }
        public string okfs { get; set; }
        public string okved { get; set; }
        public string inn { get; set; }
        public string edizm { get; set; }
        public string type { get; set; }
        public Dictionary<string, Queue<decimal>> balancesByCode { get; set; } 
    }
}
