/*
 * Holds the formatted output of a report: tables, diagram images, conclusions and the objects the
 * report draws on. FormattedCalculatedParameter carries one indicator's table, image and
 * conclusion. FormattedDataReport keys these by string in CalculatedParameters, alongside
 * PureParameters, which holds CalculatedParameter values. Its constructor creates only the
 * dictionary and ArbitrationCourt, so callers must assign the other members before reading them.
 */
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
    /// <summary>
    /// A formatted indicator; Table stays null and ExistData false until they are set.
    /// </summary>
    public class FormattedCalculatedParameter {
        public JsonTable Table { get; set; }

        public string ImageOfDiagram { get; set; }

        public string Conclusion { get; set; }

        public bool ExistData { get; set; }

        public FormattedCalculatedParameter() {
            // The chained assignment sets both text members to empty strings, so they can be read
            // without null checks right after construction.
            ImageOfDiagram = Conclusion = string.Empty;
        }
    }

    /// <summary>
    /// Formatted report; only CalculatedParameters and ArbitrationCourt are created, and every
    /// other member starts null.
    /// </summary>
    public class FormattedDataReport {
        public JsonTable Assets { get; set; }

        public JsonTable Pass { get; set; }

        public JsonTable OF { get; set; }

        public JsonTable IK { get; set; }

        public JsonTable APT { get; set; }

        public Goals Goals { get; set; }

        public MainOptions Options { get; set; }

        public Insolvent Insolvent { get; set; }

        public Venue Venue { get; set; }

        public TemporaryManager TemporaryManager { get; set; }

        public Properties Properties { get; set; }
        
        public ArbitrationCourt ArbitrationCourt { get; set; }

        public BreakEvenComposes BreakEvenComposes { get; set; }

        public JsonTable AmaObjects { get; set; }

        public string AmaObjectsJson { get; set; }

        public string DealsJson { get; set; }

        public MeetingInfo MeetingInfo { get; set; }

        public IDictionary<string, CalculatedParameter> PureParameters { get; set; }

        public RecoveryOrLossFactorSolvencyModel RecoveryOrLossFactorSolvency { get; set; }

        /// <summary>
        /// This flag is separate from RecoveryOrLossFactorSolvency and stays false even when that
        /// model is assigned.
        /// </summary>
        public bool UseRecoveryOrLossFactorSolvency { get; set; }

        public IList<PrimaryBalanse> PrimaryBalances { get; set; }

        public IDictionary<string, FormattedCalculatedParameter> CalculatedParameters { get; set; }

        public FormattedDataReport() {
            // The dictionary starts empty. Add with an existing key throws, while the indexer
            // overwrites.
            CalculatedParameters = new Dictionary<string, FormattedCalculatedParameter>();
            ArbitrationCourt = new ArbitrationCourt();
        }
    }
}
