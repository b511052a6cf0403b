/*
 * Carries the imported balance records to handlers of RLoader.BalancesHasImported, which Save
 * raises.
 */
using System.Collections.Generic;

namespace GALRIRIX.BLL
{
    public class BalancesImportArgs
    {
        public List<BalancesByDate> BalancesByDates { get; set; }
        public BalancesImportArgs(List<BalancesByDate> balancesByDates)
        {
            BalancesByDates = balancesByDates;
        }
    }
}
