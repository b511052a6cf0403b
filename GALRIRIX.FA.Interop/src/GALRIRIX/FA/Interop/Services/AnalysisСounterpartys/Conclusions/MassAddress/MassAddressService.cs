/*
 * Supplies the fetch, parse and conclusion steps for a mass-address check as base-class overrides.
 * Its code matches the enforcement-proceedings service, so the two differ only in the conclusion
 * object passed to the constructor.
 */
using System;
using log4net;
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.BLL;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.MassAddress
{
    public class MassAddressService : AnalysisСounterpartysServiceBase<AnalysisСounterpartysConclusionResponse, AnalysisCounterpartysModel>
    {
        private static ILog _log = LogManager.GetLogger(typeof(MassAddressService));

        public MassAddressService(FReuqests fReuqests, AnalysisСounterpartysConlcusionBase analysisСounterpartysConlcusion)
            : base(fReuqests, analysisСounterpartysConlcusion)
        {
        }

        protected override AnalysisСounterpartysConclusionResponse Conclusion(AnalysisCounterpartysModel model)
        {
            return _analysisСounterpartysConlcusion.GetConclusion(model);
        }

        protected override string GetData(string inn)
        {
            // Uses the same "analysis_counterpartys" request type as the enforcement-proceedings
            // service, so both fetch the same data for an inn.
            return _fReuqests.GetRequestByType("analysis_counterpartys", inn);
        }

        protected override AnalysisCounterpartysModel ParseResponse(string response)
        {
            if (string.IsNullOrEmpty(response) || response == "[]")
            {
                return null;
            }

            // A parse failure is logged and returns null, the same result as an empty response.
            try
            {
                return serializer.Deserialize<AnalysisCounterpartysModel>(response);
            }
            catch (Exception e)
            {
                _log.Error("Ошибка разбора ответа : {0}", e);
                return null;
            }
        }
    }
}
