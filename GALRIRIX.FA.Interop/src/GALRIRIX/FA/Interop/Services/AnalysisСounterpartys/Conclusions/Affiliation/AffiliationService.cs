/*
 * Checks affiliation by sending the INN as JSON to the affiliation request and deserializing the
 * reply into AffiliationModel. The model, or null, then goes to the conclusion object.
 */
using System;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.BLL.Domain.Structures.AffiliationModel;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.Affiliation
{
    public class AffiliationService : AnalysisСounterpartysServiceBase<AnalysisСounterpartysConclusionResponse, AffiliationModel>
    {
        private static ILog _log = LogManager.GetLogger(typeof(AffiliationService));

        public AffiliationService(FReuqests fReuqests, AnalysisСounterpartysConlcusionBase analysisСounterpartysConlcusion)
            : base(fReuqests, analysisСounterpartysConlcusion)
        {
        }

        protected override AnalysisСounterpartysConclusionResponse Conclusion(AffiliationModel model)
        {
            return _analysisСounterpartysConlcusion.GetConclusion(model);
        }

        protected override string GetData(string inn)
        {
            // The request body is a JSON object holding only inn.
            return _fReuqests.GetRequestByType(FReuqests.AFFILIATION, serializer.Serialize(new AffiliationParams { inn = inn }));
        }

        protected override AffiliationModel ParseResponse(string response)
        {
            // An empty reply or an empty JSON array means no data, and null goes to the conclusion
            // without parsing.
            if (string.IsNullOrEmpty(response) || response == "[]")
            {
                return null;
            }

            // A parse failure is logged and also yields null, so only request errors leave this
            // service as exceptions.
            try
            {
                return serializer.Deserialize<AffiliationModel>(response);
            }
            catch (Exception e)
            {
                _log.Error("Ошибка разбора ответа об аффилированности", e);
                return null;
            }
        }
    }
}
