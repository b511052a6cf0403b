/*
 * A titled conclusion with a free-form options map. The title and conclusion start empty, and the
 * map starts with no entries.
 */
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
    public class Goal {
        public string Title { get; set; }

        public string Conclusion { get; set; }

        public Dictionary<string, object> Options { get; set; }

        public Goal() {
            Title = Conclusion = string.Empty;
            Options = new Dictionary<string, object>();
        }
    }
}
