/*
 * Data for a manager with a SelfRregulatoryOrganization and an Approved entry, plus a Venue with
 * an address and a date. The constructors create the nested objects and set most strings to empty.
 */
namespace GALRIRIX.ReportGeneration.Domain {
    public class Venue {
        public string Address { get; set; }

        public string Date { get; set; }

        public Venue() {
            Address = Date = string.Empty;
        }
    }

    public class SelfRregulatoryOrganization {
        public string Name { get; set; }

        public string Address { get; set; }

        public SelfRregulatoryOrganization() {
            Name = Address = string.Empty;
        }
    }

    public class TemporaryManager {
        public string Name { get; set; }

        public SelfRregulatoryOrganization SelfRregulatoryOrganization{ get; set; }

        public string Address { get; set; }

        public Approved Approved { get; set; }

        /// <summary>
        /// Address is not set here and stays null, while both nested objects always exist.
        /// </summary>
        public TemporaryManager() {
            Name = string.Empty;
            SelfRregulatoryOrganization = new SelfRregulatoryOrganization();
            Approved = new Approved();
        }
    }
}
