/*
 * Turns a request-type string and a parameter string into response text, mostly by building a URL
 * on a configured base address and fetching it over HTTP. GetRequestByType is the public entry
 * point and dispatches to one private builder per type. Most builders parse their JSON parameters
 * with the shared static serializer, add the static token and hand the URL to getRequest, which
 * reads the whole body. Some types answer with fixed HTML or an empty JSON array without any
 * network call. The base URL and a one-entry counterparty cache belong to each instance, while the
 * serializer, logger and token are shared by all instances.
 */
namespace GALRIRIX.BLL
{
    using System;
    using System.IO;
    using System.Net;
    using System.Web.Script.Serialization;

    using log4net;

    using GALRIRIX.BLL.Domain.Structures;

    public class FReuqests
    {
        #region Requests definition

        /// <summary>
        /// These values are the exact strings callers pass as the type argument to
        /// GetRequestByType. If one is renamed, callers still sending the old text fall through to
        /// the default branch.
        /// </summary>
        public const string FNS = "fns";
        public const string AVG = "analyse";
        public const string COM = "company";
        public const string COM_TYPEHEAD = "company_typehead";
        public const string BUH = "balances";
        public const string OKVEDS = "okveds";
        public const string OKVEDBYINN = "okvedByINN";
        public const string AFFILIATION = "affiliation";
        public const string ASSOCIATED = "associated";
        public const string REGION_CONDITIONS = "region-conditions";
        public const string MANAGER_NAME_BY_DEBTOR = "manager-name-by-debtor";
        public const string MONEY_CREDIT_POLICY = "money-credit_policy";
        public const string ANALYSIS_COUNTERPARTYS = "analysis_counterpartys";

        #endregion

        /// <summary>
        /// Read from Settings once, when the instance is built, and used as the prefix of every
        /// URL. Being a public field, it can be replaced on one instance before that instance makes
        /// requests.
        /// </summary>
        public string MimelioUrl = Settings.Instance.MimelioUrl;

        /// <summary>
        /// True only when the text parses as JSON.
        /// </summary>
        private bool validateResponse(string response)
        {
            bool isOk = true;
            try
            {
                // The parsed object is discarded. Only whether parsing throws decides the result.
                _ser.DeserializeObject(response);
            }
            catch (Exception e)
            {
                _log.ErrorFormat("validateResponse: {0}", e.Message);
                isOk = false;
            }

            return isOk;
        }

        /// <summary>
        /// Every failure, network or otherwise, collapses to an empty string. Callers cannot tell
        /// an error from an empty body.
        /// </summary>
        private string getRequest(string url)
        {
            try
            {
                // WebRequest.Create returns an HttpWebRequest only for http and https addresses.
                // For any other scheme the cast throws, and the general catch turns that into an
                // empty string.
                WebRequest request = ((HttpWebRequest)WebRequest.Create(url)).PrepareProxy();

                // GetResponse throws WebException for non-success statuses such as 404 or 500, so
                // error bodies are never read here and end in the first catch.
                HttpWebResponse httpWebResponse = (HttpWebResponse)request.GetResponse();
                string resulResponse = string.Empty;

                using (Stream receiveStream = httpWebResponse.GetResponseStream())
                {
                    // StreamReader defaults to UTF-8 with byte-order-mark detection, whatever
                    // charset the response headers name.
                    using (StreamReader reader = new StreamReader(receiveStream))
                    {
                        resulResponse = reader.ReadToEnd();
                    }
                }

                return resulResponse;
            }
            catch (WebException) {

                return string.Empty;
            }
            catch (Exception) {

                return string.Empty;

            }


        }

        private string GetAnalyseRequest(string p)
        {
            // The parameters must be a JSON object with okved and inn. Null input makes
            // Deserialize throw ArgumentNullException, and malformed JSON throws
            // ArgumentException. Neither is caught here, so both reach the caller of
            // GetRequestByType.
            AnalyseRequestsParams avgParams = _ser.Deserialize<AnalyseRequestsParams>(p);

            string url = string.Format(
                    "{0}/ama.php?action=rosstat-averages&okved={1}&inn={2}&auth_token={3}",
                    this.MimelioUrl,
                    avgParams.okved,
                    avgParams.inn,
                    _faToken);

            return this.getRequest(url);
        }

        /// <summary>
        /// An invalid INN returns an empty string without making a network call.
        /// </summary>
        private string GetBalancesRequest(string inn)
        {
            if (!CustomValidation.IsValidINN(inn))
            {
                return string.Empty;
            }

            // Unlike the ama.php and rest calls, this URL carries no auth_token.
            string url = string.Format("{0}/balancesFns/index.php?action=fa_balance&inn={1}", this.MimelioUrl, inn);

            return this.getRequest(url);
        }

        private string GetFnsRequest(string p)
        {
            // As with the analyse request, bad JSON throws out of this method, because only
            // getRequest below catches errors.
            FnsRequestsParams fnsParams = _ser.Deserialize<FnsRequestsParams>(p);
            string url = string.Format("{0}/ama.php?action=nalog&inn={1}&auth_token={2}", this.MimelioUrl, fnsParams.inn, _faToken);

            return this.getRequest(url);
        }

        private string GetCompanyTypeheadRequest(string query)
        {
            // Only the first page is asked for, with limit=30 and offset=0, so at most 30 matches
            // come back for the typed query.
            string url = string.Format(
                "{0}/rest/company?auth_token={1}&limit=30&offset=0&query={2}",
                this.MimelioUrl,
                _faToken,
                query);

            string response = this.getRequest(url);

            return response;
        }

        private string GetCompanyRequest(string inn)
        {
            // Same paging as the typeahead search but on the companyext endpoint. GetOkvedByINN
            // reuses this call and reads its data.items list.
            string url = string.Format(
                "{0}/rest/companyext/?auth_token={1}&limit=30&offset=0&query={2}",
                this.MimelioUrl,
                _faToken,
                inn);
            string response = this.getRequest(url);

            return response;
        }

        private string GetOkvedDescription(string p)
        {
            // The value of p goes into the codes parameter exactly as given. It is not parsed or
            // checked here.
            string url = string.Format("{0}/ama.php?action=okveds&codes={1}&auth_token={2}", this.MimelioUrl, p, _faToken);

            return this.getRequest(url);
        }

        private string GetMoneyCreditPolicy()
        {

            // Fixed HTML with no network call, beginning with a newline. It is the same for every
            // caller, because the method takes no parameters.
            return "\n" +
                   "<p class='attention'>\n" +
                   "Государственная денежно-кредитная политика влияет на Должника как на любой другой\n" +
                   "субъект экономической деятельности. Особенностей влияния на Должника государственной\n" +
                   "денежно-кредитной политике не выявлено (Государственная денежно-кредитная политика - это\n" +
                   "политика государства, воздействующая на количество денег в обращении с целью обеспечения\n" +
                   "стабильности цен, полной занятости населения и роста реального объема производства)\n" +
                   "</p>\n" +
                   "<p style='color:red;font-weight:bold;'>Детальный анализ денежно-кредитной политики ЦБ РФ доступен при действующей технической поддержке.</p>\n" +
                   "<p style='color:red;font-weight:bold;'>Для активации услуги звоните по тел.: +7(000)000-00-01, +7(000)000-00-02.</p>";
        }


        private string GetAffiliationRequest(string p)
        {
            // Stays empty unless the request below assigns a response or the 404 branch assigns an
            // empty array.
            string response = string.Empty;
            // Because 1!=0 is always true, this always returns an empty JSON array. The request
            // below never runs.
            if (1!=0 || !Home.Instance.HasValidSupport || !Home.Instance.HasValidLicence)
                return "[]";

            AffiliationParams affParams = _ser.Deserialize<AffiliationParams>(p);


            // Blank INN and OGRN become empty strings, so the query string never contains the text
            // "null".
            affParams.inn = affParams?.inn?.Trim() ?? string.Empty;
            affParams.ogrn = affParams?.ogrn?.Trim() ?? string.Empty;

     
            try
            {
                response = this.getRequest($"{MimelioUrl}/rest/affiliated?action=affilation&auth_token={_faToken}&inn={affParams.inn}&ogrn={affParams.ogrn}");
                
            }
            catch (WebException ex)
            {
                // Only a protocol error carrying a 404 response becomes an empty array. Any other
                // WebException is rethrown by the bare throw with its original stack trace.
                if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response != null
                    && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.NotFound)
                {
                    response = "[]";
                }
                else
                {
                    throw;
                }
            }



            return response;
        }

        private string GetAssociatedRequest(string p)
        {
            // Ignores p and always answers with an empty JSON array, so callers get a list with no
            // entries.
            return "[]";
        }

        private string GetRegionConditions(string p)
        {
            // The first operand is always true, so the fixed generic HTML below is always what
            // comes back.
            if (1!=0 || !Home.Instance.HasValidSupport || !Home.Instance.HasValidLicence)
            {

                return "\n" + "<p>Экономические условия региона соответствуют экономическим условиям Российской Федерации.</p>\n" + "<p style='color:red;font-weight:bold;'>Детальный анализ региона доступен при действующей технической поддержке.</p>\n" + "<p style='color:red;font-weight:bold;'>Для активации услуги звоните по тел.: +7(000)000-00-01, +7(000)000-00-02.</p>";
            }

            try
            {
                // The bare catch below also covers this step, so bad JSON or a failed region
                // lookup gives an empty string instead of an exception.
                RegionConditionsParams regParams = _ser.Deserialize<RegionConditionsParams>(p);
                // An unknown region name gives no code, and the result is an empty string rather
                // than a request.
                string regionCode = RegionsHelper.GetCodeRegionByName(regParams.region);
                if (!string.IsNullOrEmpty(regionCode))
                {
                    // This endpoint names the token parameter token, not auth_token as the ama.php
                    // and rest URLs do.
                    string url = string.Format("{0}/api2/getregioninfo/?regionCode={1}&token={2}", MimelioUrl, regionCode, _faToken);
                    return getRequest(url);
                }
                else
                {
                    return string.Empty;
                }
            }
            catch { return string.Empty; }
        }

        private string GetOkvedByINN(string inn)
        {
            // An empty INN or "0" is treated as no company and returns empty without a request.
            if (string.IsNullOrEmpty(inn) || inn == "0")
                return string.Empty;
            try
            {
                // A failed company lookup comes back from getRequest as an empty string, not an
                // exception. Deserialization then decides what happens, inside this try.
                string response = this.GetCompanyRequest(inn);

                JavaScriptSerializer ser = new JavaScriptSerializer();

                // This uses its own serializer instance instead of the shared _ser. It expects the
                // companyext shape, with data.items holding objects that have an okved field.
                CompanyRequestParams com = ser.Deserialize<CompanyRequestParams>(response);
                // Only the first matched company's code is used. An empty list throws an index
                // error, which the catch turns into an empty string.
                if (string.IsNullOrEmpty(com?.data?.items[0]?.okved))
                    return string.Empty;
                else
                    return com.data.items[0].okved;
            }
            catch
            {
                return string.Empty;
            }


        }

        private string GetManagerNameByDebtor(string debtorInn)
        {
            try
            {
                // The debtor INN is neither checked nor trimmed, and no auth token is added to
                // this URL.
                var url = string.Format("{0}/efrsb/Manager.php?action=GetManagerNameByDebtor&debtor_inn={1}", MimelioUrl, debtorInn);
                return this.getRequest(url);
            }
            catch (Exception e)
            {
                // Errors are logged with their message and then the stack trace as a second entry
                // before an empty string is returned.
                _log.ErrorFormat("Ошибка при отправке запроса: {0}", e.Message);
                _log.Error(e.StackTrace);
                return string.Empty;
            }
        }

        private string GetAnalysisCounterpartys(string inn)
        {
            try
            {
                // A one-entry cache: the previous response is reused only while the INN stays the
                // same and the stored response is not empty.
                if (string.IsNullOrEmpty(_analysisCounterpartys.Response) || _analysisCounterpartys.Inn != inn)
                {
                    // Validation happens only on a cache miss. A repeated valid INN with a stored
                    // response is answered without being checked again.
                    if (!CustomValidation.IsValidINN(inn))
                    {
                        return string.Empty;
                    }

                    // Whatever getRequest returns is stored, even an empty string, and that
                    // replaces the previous response.
                    _analysisCounterpartys.Response = this.getRequest($"{MimelioUrl}/api2/counterpartySigns?inn={inn}&token={_faToken}");

                    // The INN is stored only after the request, so a failed call leaves the old
                    // INN in place. An empty response is refetched on the next call.
                    _analysisCounterpartys.Inn = inn;

                    _log.DebugFormat("AnalysisCounterpartysRequest: обновили данные для Инн {0}", inn);
                }

                return _analysisCounterpartys.Response;
            }
            catch (Exception e)
            {
                _log.ErrorFormat("Ошибка при отправке запроса: {0}", e.Message);
                return string.Empty;
            }
        }


        /// <summary>
        /// Each instance keeps its own cache, so two FReuqests objects asked for the same INN each
        /// make their own request.
        /// </summary>
        private AnalysisCounterpartysRequest _analysisCounterpartys = new AnalysisCounterpartysRequest();

        /// <summary>
        /// One logger shared by every instance, named after this class.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(FReuqests));
        /// <summary>
        /// Shared by all instances and added to most URLs, either as auth_token or as token.
        /// </summary>
        private static string _faToken = "YOUR_API_TOKEN";

        /// <summary>
        /// Dispatches on the request-type constants. An unknown type returns the text "not
        /// implemented", not an error.
        /// </summary>
        public virtual string GetRequestByType(string type, string requestParams)
        {
            // Case-sensitive ordinal matching on the constants. For example, "FNS" does not match
            // "fns", and a null type goes to the default branch.
            switch (type)
            {
                case AVG:
                    return this.GetAnalyseRequest(requestParams);
                case FNS:
                    return this.GetFnsRequest(requestParams);
                case COM:
                    return this.GetCompanyRequest(requestParams);
                case COM_TYPEHEAD:
                    return this.GetCompanyTypeheadRequest(requestParams);
                case BUH:
                    return this.GetBalancesRequest(requestParams);
                case OKVEDS:
                    return this.GetOkvedDescription(requestParams);
                case AFFILIATION:
                    return this.GetAffiliationRequest(requestParams);
                case ASSOCIATED:
                    return this.GetAssociatedRequest(requestParams);
                case REGION_CONDITIONS:
                    return this.GetRegionConditions(requestParams);
                case OKVEDBYINN:
                    return this.GetOkvedByINN(requestParams);
                case MANAGER_NAME_BY_DEBTOR:
                    return this.GetManagerNameByDebtor(requestParams);
                case MONEY_CREDIT_POLICY:
                    return this.GetMoneyCreditPolicy();
                case ANALYSIS_COUNTERPARTYS:
                    return this.GetAnalysisCounterpartys(requestParams);
                default:
                    // Callers get this text as an ordinary result, so they have to compare against
                    // it to notice an unsupported type.
                    return "not implemented";
            }
        }

        /// <summary>
        /// One static serializer shared by all instances.
        /// </summary>
        private static JavaScriptSerializer _ser = new JavaScriptSerializer();
    }
}
