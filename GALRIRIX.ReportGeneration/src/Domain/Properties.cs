/*
 * Holds the compilation date as text, starting as an empty string.
 */
namespace GALRIRIX.ReportGeneration.Domain {
    public class Properties {
        public string DateCompilation { get; set; }

        public Properties()
        {
            DateCompilation = string.Empty;
        }
    }
}
