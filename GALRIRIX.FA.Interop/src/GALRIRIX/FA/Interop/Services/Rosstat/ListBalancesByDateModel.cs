/*
 * Wraps a list of balance records as a counterparty analysis response.
 */
using System.Collections.Generic;
using GALRIRIX.BLL.Domain.Structures;

namespace GALRIRIX.FA.Interop.Services.Rosstat
{
    public class ListBalancesByDateModel :IUsedForCounterpartyAnalysisResponse
    {
        public List<BalancesByDateModel> balancesByDateModels{get;set;}
    }
}
