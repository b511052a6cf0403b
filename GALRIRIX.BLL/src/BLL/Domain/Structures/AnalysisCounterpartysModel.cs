/*
 * Holds two kinds of plain data types for counterparty analysis. AnalysisCounterpartysModel is a
 * response shape that combines mass-address and mass-leader flags, string-to-int dictionaries of
 * government contract counts under two keys, and a list of LegalList records whose fields are all
 * strings. The classes in the region after it are parameter and result shapes for calls to
 * external services, and most of them are marked Serializable.
 */
using System;
using System.Collections.Generic;

namespace GALRIRIX.BLL.Domain.Structures
{
    public class Mass {
        public bool isMassAddress {
            get;
            set;
        }

        public bool isMassLeader {
            get;
            set;
        }
    }

    public class GovernmentСontracts {
        /// <summary>
        /// Indexing either dictionary with a key it lacks throws KeyNotFoundException, so
        /// TryGetValue is the lookup that tolerates absent keys.
        /// </summary>
        public Dictionary<string, int> fz223 {
            get;
            set;
        }

        public Dictionary<string, int> fz44 {
            get;
            set;
        }
    }

    public class LegalList {
        public string officialNum {
            get;
            set;
        }

        public string startDate {
            get;
            set;
        }

        public string sum {
            get;
            set;
        }

        public string executoryDocument {
            get;
            set;
        }

        public string executoryDocumentNumber {
            get;
            set;
        }

        public string executoryDocumentDate {
            get;
            set;
        }

        /// <summary>
        /// Held as a string rather than a bool, so its text must be interpreted to test it.
        /// </summary>
        public string active {
            get;
            set;
        }
    }

    public class AnalysisCounterpartysModel : IUsedForCounterpartyAnalysisResponse
    {
        public Mass mass {
            get;
            set;
        }

        public GovernmentСontracts governmentСontracts {
            get;
            set;
        }

        public List<LegalList> legalList {
            get;
            set;
        }
    }

    #region [+] DomainClasses - классы для запросов внешние сервиса

    [Serializable]
    public class ManagerNameParams
    {
        public string FullName { get; set; }
    }

    /// <summary>
    /// Internal, so only code in this assembly can create it, and the same holds for
    /// CompanyRequestsParams.
    /// </summary>
    [Serializable]
    internal class AnalyseRequestsParams
    {
        public string inn { get; set; }

        public string okved { get; set; }
    }

    public class CompanyRequestParams
    {
        public bool status { get; set; }

        public string date { get; set; }

        public data data { get; set; }
    }

    public class item
    {
        public string id { get; set; }

        public string ogrn { get; set; }

        public string title { get; set; }

        public string stitle { get; set; }

        public string inn { get; set; }

        public string kpp { get; set; }

        public string fio { get; set; }

        public string addressf { get; set; }

        public string address { get; set; }

        public string city { get; set; }

        public string region { get; set; }

        public string date_reg { get; set; }

        public string okved { get; set; }

        public string okopf { get; set; }

        public string status { get; set; }

        /// <summary>
        /// liquidated is an int here, while the Items class in CompanyInfoModel stores the same
        /// field as a string, so converting between the two shapes needs explicit conversion.
        /// </summary>
        public int liquidated { get; set; }

        public string liquidation_date { get; set; }
    }

    [Serializable]
    internal class CompanyRequestsParams
    {
        public string queryString { get; set; }
    }

    [Serializable]
    public class FnsRequestsParams
    {
        public string inn { get; set; }
    }

    [Serializable]
    public class AffiliationParams
    {
        public string inn { get; set; }

        public string ogrn { get; set; }
    }

    [Serializable]
    public class LiquidationParams
    {
        public string inn { get; set; }
    }

    [Serializable]
    public class RegionConditionsParams
    {
        public string region { get; set; }
    }

    [Serializable]
    public class OkvedRequestParams
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public string Section { get; set; }
    }

    #endregion
}
