/*
 * A code and a description, neither initialized, so both start null.
 */
namespace GALRIRIX.ReportGeneration.Domain {
    public class OKVED {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
