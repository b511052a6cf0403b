/*
 * Carries the received records to BalancesHasImported subscribers; the constructor stores the
 * caller's list reference as is.
 */
using System.Collections.Generic;

namespace GALRIRIX.ZALTARIX.UI.Rosstat.model
{
    class BalancesImportArgs
    {
        public List<BalancesByDate> BalancesByDates { get; protected set; }

        public BalancesImportArgs(List<BalancesByDate> balancesByDates)
        {
            BalancesByDates = balancesByDates;
        }

    }
}
