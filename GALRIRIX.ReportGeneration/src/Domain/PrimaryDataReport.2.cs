using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain {
    /// <summary>
    /// Raw report input; each member is created empty in the constructor, so none of them is null.
    /// </summary>
    public class PrimaryDataReport {
        public BreakEvenComposes BreakEvenComposes { get; set; }

		public  MainOptions Options { get; set; }

		public Insolvent Insolvent { get; set; }
        
        public Venue Venue { get; set; }

        public TemporaryManager TemporaryManager { get; set; }

        public IList<PrimaryBalanse> PrimaryBalanses { get; set; }
        
        public IDictionary<string, CalculatedParameter> CalculatedParameters { get; set; }

        public Goals Goals { get; set; }

        public ArbitrationCourt ArbitrationCourt { get; set; }

        public Properties Properties { get; set; }

        public string AmaObjectJson { get; set; }

        public PrimaryDataReport() {
            Options = new MainOptions();
            Insolvent = new Insolvent();
            Venue = new Venue();
            TemporaryManager = new TemporaryManager();
            PrimaryBalanses = new List<PrimaryBalanse>();
            CalculatedParameters = new Dictionary<string, CalculatedParameter>();
            Goals = new Goals();
            ArbitrationCourt = new ArbitrationCourt();
            Properties = new Properties();
            BreakEvenComposes = new BreakEvenComposes();
            AmaObjectJson = string.Empty;
        }
    }
}
