/*
 * A court's name and number, both kept as text and set to empty strings at construction.
 */
namespace GALRIRIX.ReportGeneration.Domain {
    public class ArbitrationCourt {
        public string Name { get; set; }

        public string Number { get; set; }

        public ArbitrationCourt () {
            Name = Number = string.Empty;
        }
    }
}
