/*
 * A report model with the same court, manager, debtor, venue, period and properties as the primary
 * report. Its calculated parameters map keys to FormattedCalculatedParameter, and it carries no
 * MainOptions.
 */
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
    public class DeliberateBankruptcyFormattedDataReport {
        public ArbitrationCourt ArbitrationCourt { get; set; }

        public TemporaryManager TemporaryManager { get; set; }

        public Insolvent Insolvent { get; set; }

        public Venue Venue { get; set; }

        public IDictionary<string, FormattedCalculatedParameter> CalculatedParameters { get; set; }

        public AnalyzedPeriod AnalyzedPeriod { get; set; }

        public Properties Properties { get; set; }

        /// <summary>
        /// Every nested object and the dictionary are created up front, so callers can fill fields
        /// without null checks.
        /// </summary>
        public DeliberateBankruptcyFormattedDataReport()
        {
            ArbitrationCourt = new ArbitrationCourt();
            TemporaryManager = new TemporaryManager();
            Insolvent = new Insolvent();
            Venue = new Venue();
            CalculatedParameters = new Dictionary<string, FormattedCalculatedParameter>();
            AnalyzedPeriod = new AnalyzedPeriod();
            Properties = new Properties();
        }
    }
}
