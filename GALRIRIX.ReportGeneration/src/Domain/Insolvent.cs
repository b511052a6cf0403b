/*
 * Debtor details: a name, an address, a region, identifiers, code lists, a staff count and
 * AmaItems entries.
 */
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
    public class Insolvent {
        public Insolvent()
        {
        	// Only these five strings are set. Region, both code sequences and AmaItems stay null,
        	// and NumberOfEmployees stays 0.
        	INN = OGRN = OKPO = Address = Name = string.Empty;
        }

        public string Name { get; set; }

        public string Address { get; set; }

        public string Region { get; set; }

        public string INN { get; set; }

        public string OGRN { get; set; }

        public IEnumerable<string> CodesOfOKVED { get; set; }

        public string OKPO { get; set; }

        public int NumberOfEmployees { get; set; }

        public IEnumerable<OKVED> OKVED { get; set; }

        public IEnumerable<AmaItems> AmaItems { get; set; }
    }
}
