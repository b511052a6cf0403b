/*
 * The report's input model: court, manager, debtor, venue, analyzed period, properties,
 * string-keyed calculated parameters, and table layout options in MainOptions.
 */
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
	/// <summary>
	/// The period bounds are strings, not dates, and both start empty.
	/// </summary>
	public class AnalyzedPeriod {
		public string StartDate { get; set; }

		public string EndDate { get; set; }

		public AnalyzedPeriod() {
			StartDate = EndDate = string.Empty;
		}
	}

	public class DeliberateBankruptcyPrimaryDataReport {
		public ArbitrationCourt ArbitrationCourt { get; set; }

		public TemporaryManager TemporaryManager { get; set; }

		public Insolvent Insolvent { get; set; }

		public Venue Venue { get; set; }

		public IDictionary<string, CalculatedParameter> CalculatedParameters { get; set; }

		public MainOptions Options { get; set; }

		public AnalyzedPeriod AnalyzedPeriod { get; set; }

        public Properties Properties { get; set; }

        /// <summary>
        /// All members are created here, so a new report has no null sections and an empty
        /// parameter dictionary.
        /// </summary>
        public DeliberateBankruptcyPrimaryDataReport() {
            ArbitrationCourt = new ArbitrationCourt();
            TemporaryManager = new TemporaryManager();
            Insolvent = new Insolvent();
            Venue = new Venue();
            CalculatedParameters = new Dictionary<string, CalculatedParameter>();
            Options = new MainOptions();
            AnalyzedPeriod = new AnalyzedPeriod();
            Properties = new Properties();
        }
    }
}
