/*
 * A number and a date, both kept as text and starting as empty strings.
 */
namespace GALRIRIX.ReportGeneration.Domain {
    public class Approved {
        public string Number { get; set; }

        public string Date { get; set; }

        public Approved() {
            Number = Date = string.Empty;
        }
    }
}
