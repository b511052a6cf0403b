/*
 * Holds one balance record as deserialized from the service's JSON. The comma-separated values in
 * balances are parsed later into balancesByCode by RHelper.NormalizeRosstatBalance.
 */
using System.Collections.Generic;

namespace GALRIRIX.BLL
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
        public Dictionary<string,Queue<decimal>> balancesByCode { get; set; }
    }
}
