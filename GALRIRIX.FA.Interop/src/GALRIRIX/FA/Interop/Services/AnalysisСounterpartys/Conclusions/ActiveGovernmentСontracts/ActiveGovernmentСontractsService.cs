/*
 * Fetches, parses and judges a counterparty's analysis data by its INN. GetData requests the
 * "analysis_counterpartys" data, and ParseResponse turns the raw JSON into an
 * AnalysisCounterpartysModel. Conclusion hands that model to the injected conclusion object, which
 * holds the actual decision rule.
 */
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Domain.Structures;
using System;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.ActiveGovernmentСontracts
{
    public class ActiveGovernmentСontractsService : AnalysisСounterpartysServiceBase<AnalysisСounterpartysConclusionResponse, AnalysisCounterpartysModel>
    {
        private static ILog _log = LogManager.GetLogger(typeof(ActiveGovernmentСontractsService));

        public ActiveGovernmentСontractsService(FReuqests fReuqests, AnalysisСounterpartysConlcusionBase analysisСounterpartysConlcusion) : base(fReuqests, analysisСounterpartysConlcusion)
        {
        }

        protected override AnalysisСounterpartysConclusionResponse Conclusion(AnalysisCounterpartysModel model)
        {
            return _analysisСounterpartysConlcusion.GetConclusion(model);
        }

        protected override string GetData(string inn)
        {
            return _fReuqests.GetRequestByType("analysis_counterpartys", inn);
        }

        protected override AnalysisCounterpartysModel ParseResponse(string response)
        {
            // An empty body or an empty JSON array means no data. Null is returned without trying
            // to deserialize.
            if (string.IsNullOrEmpty(response) || response == "[]")
            {
                return null;
            }

            try
            {
                return serializer.Deserialize<AnalysisCounterpartysModel>(response);
            }
            catch (Exception e)
            {
                // Parse errors are logged and turned into null instead of propagating, so a bad
                // response does not throw out of this method.
                _log.Error("Ошибка разбора ответа : {0}", e);
                return null;
            }
        }
    }
}
