/*
 * Three text outputs, each initialized to an empty string so that none is null.
 */
namespace GALRIRIX.ReportGeneration.Domain {
    public class Goals {
        public string Output1 { get; set; }

        public string Output2 { get; set; }

        public string Output3 { get; set; }

        public Goals() {
            Output1 = Output2 = Output3 = string.Empty;
        }
    }
}
