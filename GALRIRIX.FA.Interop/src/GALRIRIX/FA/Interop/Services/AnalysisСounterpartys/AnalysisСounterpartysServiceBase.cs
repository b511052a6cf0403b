/*
 * Defines the three-step check of a counterparty: fetch raw data by INN, parse it into a model,
 * and derive the response from the model with the conclusion object given at construction.
 */
using System.Web.Script.Serialization;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Deals.Helpers;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys
{
    /// <summary>
    /// Проверка контрагента по ИНН: запрос к сервису данных, разбор ответа и вывод по нему.
    /// </summary>
    public abstract class AnalysisСounterpartysServiceBase<TResponse, TModel>
    {
        protected readonly FReuqests _fReuqests;

        protected readonly AnalysisСounterpartysConlcusionBase _analysisСounterpartysConlcusion;

        /// <summary>
        /// One serializer per service, used by subclasses for both request payloads and responses.
        /// </summary>
        protected readonly JavaScriptSerializer serializer = new JavaScriptSerializer().SetMaxJsonLengthAsMaxValue();

        protected AnalysisСounterpartysServiceBase(FReuqests fReuqests, AnalysisСounterpartysConlcusionBase analysisСounterpartysConlcusion)
        {
            _fReuqests = fReuqests;
            _analysisСounterpartysConlcusion = analysisСounterpartysConlcusion;
        }

        protected abstract string GetData(string inn);

        protected abstract TModel ParseResponse(string response);

        protected abstract TResponse Conclusion(TModel model);

        public TResponse GetConclusion(string inn)
        {
            // The steps run in this fixed order with no error handling here, so an exception from
            // any step reaches the caller.
            return Conclusion(ParseResponse(GetData(inn)));
        }
    }
}
