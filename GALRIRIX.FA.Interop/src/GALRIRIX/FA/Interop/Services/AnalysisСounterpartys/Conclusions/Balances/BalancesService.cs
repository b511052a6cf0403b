/*
 * Fetches the counterparty's accounting statement dates by INN with the "balances" request type.
 * It parses the JSON array into a ListBalancesByDateModel and passes it to the injected conclusion
 * for judgement. Empty, empty-array and unparseable responses all become null.
 */
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.FA.Interop.Services.Rosstat;
using System;
using System.Collections.Generic;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.Balances
{
    public class BalancesService : AnalysisСounterpartysServiceBase<AnalysisСounterpartysConclusionResponse, ListBalancesByDateModel>
    {
        private static ILog _log = LogManager.GetLogger(typeof(BalancesService));

        public BalancesService(FReuqests fReuqests, AnalysisСounterpartysConlcusionBase analysisСounterpartysConlcusion) : base(fReuqests, analysisСounterpartysConlcusion)
        {
        }

        protected override AnalysisСounterpartysConclusionResponse Conclusion(ListBalancesByDateModel model)
        {
            return _analysisСounterpartysConlcusion.GetConclusion(model);
        }

        protected override string GetData(string inn)
        {
            return _fReuqests.GetRequestByType("balances", inn);
        }

        protected override ListBalancesByDateModel ParseResponse(string response)
        {
            if (string.IsNullOrEmpty(response) || response == "[]")
            {
                return null;
            }

            try
            {
                // The response is a bare JSON array of BalancesByDateModel items. It is wrapped in
                // ListBalancesByDateModel because that is the type the conclusion checks for.
                var listBalancesByDateModel = serializer.Deserialize<List<BalancesByDateModel>>(response);
                var result = new ListBalancesByDateModel() { balancesByDateModels = listBalancesByDateModel };

                return result;
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed; callers get null, the same as for an
                // empty response.
                _log.Error("Ошибка разбора ответа о наличии отчётности: {0}", e);
                return null;
            }
        }
    }
}
