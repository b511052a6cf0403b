/*
 * Declares two contracts. DatamartClient implements the first by catching failures and returning
 * false, empty strings or empty lists. DMClient implements IClient, which reports failure by
 * throwing.
 */
using log4net;
using System;
using System.Collections.Generic;

namespace GALRIRIX.FA.Interop.Services.Datamart.Interfaces
{
    public interface IDatamartClient
    {
        string BaseAuthUrl { get; }

        string ProxyHost { get; set; }

        int ProxyPort { get; set; }

        string ProxyLogin { get; set; }

        string ProxyPassword { get; set; }

        bool Auth(string license_token, string viewer_email, DateTime? time = null);

        /// <summary>
        /// Both URL helpers build an encrypted login token offline, so they need no session or
        /// network call.
        /// </summary>
        string PrepareUrlArguments(string license_token, string email,
                           string contract, string debtor_inn, string section = null, DateTime? time = null);

        string PrepareUrlArgument_fauth(string license_token, string email, DateTime? time = null);

        string GetKM(string debtor_inn);

        List<DatamartManager> GetManagersInnForDebtor(string debtor_inn);

        bool UploadDeals(string debtor_inn, string manager_inn, string deals_xml);
    }
}

namespace fa.datamart
{
    public interface IClient
    {
        string BaseAuthUrl { get; }

        bool Auth(string license_token, string viewer_email, DateTime? time = null);

        string GetKM(string debtor_inn);

        /// <summary>
        /// Returns the raw deserialized array; DatamartClient converts it to its own model.
        /// </summary>
        fa.datamart.АУ[] GetManagersInnForDebtor(string debtor_inn);

        void UploadDeals(string debtor_inn, string manager_inn, string deals_xml);
    }
}
