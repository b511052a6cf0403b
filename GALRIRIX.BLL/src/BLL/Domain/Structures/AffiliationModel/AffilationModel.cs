/*
 * Plain data classes that hold an affiliation lookup response: a status flag, a date and a list of
 * companies. Each company carries identifiers, an address, a legal name, status strings, heads,
 * individual founders and a list of reason strings. The root type implements the same interface as
 * the other counterparty analysis response models. The classes only carry values and have no
 * behaviour.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GALRIRIX.BLL.Domain.Structures.AffiliationModel {
    public class AffiliationModel : IUsedForCounterpartyAnalysisResponse
    {
        public bool status { get; set; }

        public string date { get; set; }

        public List<Data> data { get; set; }
    }

    public class Data
    {
        public string inn { get; set; }

        public string ogrn { get; set; }

        public LegalAddress legalAddress { get; set; }

        public LegalName legalName { get; set; }

        public string statusString { get; set; }

        public string statusShort { get; set; }

        public List<Heads> heads { get; set; }

        public List<FoundersFL> foundersFL { get; set; }

        public List<string> reasons { get; set; }
    }

    public class LegalName
    {
        public string full { get; set; }

        /// <summary>
        /// The DataMember attribute gives this property the serialized name short, which is a C#
        /// keyword and cannot be used as the property name directly.
        /// </summary>
        [DataMember(Name = "short")]
        public string shortForm { get; set; }

        public string grn { get; set; }

        public string grnEdit { get; set; }
    }

    public class Heads
    {
        public string fio { get; set; }

        public string innfl { get; set; }

        public string position { get; set; }

        public string firstDate { get; set; }
    }

    public class FoundersFL
    {
        public string fio { get; set; }

        public string innfl { get; set; }

        /// <summary>
        /// Share amount and percentage are held as strings, so they must be parsed before any
        /// arithmetic.
        /// </summary>
        public string shareSum { get; set; }

        public string sharePercentage { get; set; }

        public string date { get; set; }

        public string firstDate { get; set; }
    }

    public class HistoryHeads
    {
    }

    public class FoundersUL
    {
    }

    public class FoundersForeigh
    {
    }

    public class HistoryFoundersFL
    {
    }

    public class HistoryFoundersUL
    {
    }

    public class HistoryFoundersForeigh
    {
    }

    public class Predecessors
    {
    }

    public class Successors
    {
    }
}
