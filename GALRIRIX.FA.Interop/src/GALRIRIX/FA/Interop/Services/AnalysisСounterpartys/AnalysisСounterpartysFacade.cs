/*
 * Runs every counterparty check for an INN and assembles one analysis result. Each check is a
 * service paired with a conclusion, and every GetConclusion call goes through Check, so a failing
 * check yields an empty, non-negative verdict instead of aborting. The affiliation check alone
 * sets the affiliation flag, and the four sign checks together set the bad-faith flag. All
 * non-empty texts form the summary in a fixed order. The OKVED code comes from a separate request
 * and is then described by a second one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.ActiveGovernmentСontracts;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.Affiliation;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.Balances;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.EnforcementProceedings;
using GALRIRIX.FA.Interop.Services.AnalysisСounterpartys.Conclusions.MassAddress;
using Interop.Services.Deals.Models;

namespace GALRIRIX.FA.Interop.Services.AnalysisСounterpartys
{
    /// <summary>
    /// Анализ контрагента по всем проверкам: аффилированность, признаки недобросовестности
    /// (отчетность, массовый адрес, исполнительные производства, госконтракты), ОКВЭД и резюме из выводов.
    /// </summary>
    public class AnalysisСounterpartysFacade
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(AnalysisСounterpartysFacade));

        private readonly FReuqests _fReuqests;

        /// <summary>
        /// Uses the shared requests facade of Home.Instance.
        /// </summary>
        public AnalysisСounterpartysFacade() : this(Home.Instance.RequestsFacade) { }

        public AnalysisСounterpartysFacade(FReuqests fReuqests)
        {
            _fReuqests = fReuqests;
        }

        /// <summary>
        /// Проверки, дающие признак недобросовестности, в порядке резюме
        /// </summary>
        private IEnumerable<Func<string, AnalysisСounterpartysConclusionResponse>> SignChecks()
        {
            yield return new BalancesService(_fReuqests, new BalancesConclusion()).GetConclusion;
            yield return new MassAddressService(_fReuqests, new MassAddressConclusion()).GetConclusion;
            yield return new EnforcementProceedingsService(_fReuqests, new EnforcementProceedingsConclusion()).GetConclusion;
            yield return new ActiveGovernmentСontractsService(_fReuqests, new ActiveGovernmentСontractsConclusion()).GetConclusion;
        }

        public АнализКонтрагента GetAnalysis(string inn)
        {
            var affiliation = Check(new AffiliationService(_fReuqests, new AffiliationConclusion()).GetConclusion, inn);
            // ToList runs each check exactly once before the result is built.
            var signs = SignChecks().Select(check => Check(check, inn)).ToList();
            // This request is not wrapped in Check, so its failure propagates to the caller.
            var okved = _fReuqests.GetRequestByType(FReuqests.OKVEDBYINN, inn);

            // The affiliation text comes first, then the sign texts. For example, a positive
            // affiliation plus one negative and three neutral signs gives two lines, and
            // Недобросовестный is true.
            return new АнализКонтрагента
            {
                Аффилированный = affiliation.IsNegative,
                Недобросовестный = signs.Any(s => s.IsNegative),
                АналитическоеРезюме = string.Join(Environment.NewLine,
                    new[] { affiliation }.Concat(signs).Select(s => s.Text).Where(t => !string.IsNullOrEmpty(t))),
                ОКВЭД = okved,
                РасшифровкаОКВЭД = GetOkvedDescription(okved)
            };
        }

        /// <summary>
        /// Тексты отрицательных выводов по имени вывода
        /// </summary>
        public Dictionary<string, string> GetNegativeConclusions()
        {
            var conclusions = new AnalysisСounterpartysConlcusionBase[]
            {
                new AffiliationConclusion(), new BalancesConclusion(), new MassAddressConclusion(),
                new EnforcementProceedingsConclusion(), new ActiveGovernmentСontractsConclusion()
            };
            // Keys come from each conclusion's ToString, which the shown conclusions override to
            // return their class name; a repeated key makes ToDictionary throw.
            return conclusions.ToDictionary(c => c.ToString(), c => c.NegativeConclusionText);
        }

        /// <summary>
        /// Ошибка одной проверки не прерывает анализ: вывод по ней нейтральный
        /// </summary>
        private static AnalysisСounterpartysConclusionResponse Check(Func<string, AnalysisСounterpartysConclusionResponse> check, string inn)
        {
            try
            {
                return check(inn);
            }
            catch (Exception e)
            {
                _log.Error("Ошибка проверки контрагента", e);
                // The replacement has empty text and IsNegative false, so an error neither marks
                // the party nor adds to the summary.
                return new AnalysisСounterpartysConclusionResponse { Text = string.Empty };
            }
        }

        private string GetOkvedDescription(string okved)
        {
            // Without a code no second request is made.
            if (string.IsNullOrEmpty(okved)) return string.Empty;
            try
            {
                var okveds = new JavaScriptSerializer().Deserialize<List<OkvedRequestParams>>(_fReuqests.GetRequestByType(FReuqests.OKVEDS, okved));
                // Only an exact Code match counts; a null list, no match or a null description all
                // give an empty string.
                return okveds?.FirstOrDefault(o => o.Code == okved)?.Description ?? string.Empty;
            }
            catch (Exception e)
            {
                _log.Error("Ошибка получения расшифровки ОКВЭД", e);
                return string.Empty;
            }
        }
    }
}
