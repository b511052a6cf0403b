/*
 * Supplies the fetch, parse and conclusion steps for an enforcement-proceedings check as overrides
 * of the generic base class. GetData requests raw text for an inn, ParseResponse turns that text
 * into a model or null, and Conclusion hands the model to the conclusion object injected through
 * the constructor.
 */
using System;
using log4net;
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.BLL;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.EnforcementProceedings
{
    public class EnforcementProceedingsService : AnalysisСounterpartysServiceBase<AnalysisСounterpartysConclusionResponse, AnalysisCounterpartysModel>
    {
        private static ILog _log = LogManager.GetLogger(typeof(EnforcementProceedingsService));

        public EnforcementProceedingsService(FReuqests fReuqests, AnalysisСounterpartysConlcusionBase analysisСounterpartysConlcusion)
            : base(fReuqests, analysisСounterpartysConlcusion)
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

        /// <summary>
        /// Null or empty text and an empty JSON array "[]" yield null instead of a model. A
        /// deserialization error is logged and also yields null, so callers get one failure value.
        /// </summary>
        protected override AnalysisCounterpartysModel ParseResponse(string response)
        {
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
                _log.Error("Ошибка разбора ответа : {0}", e);
                return null;
            }
        }
    }
}
