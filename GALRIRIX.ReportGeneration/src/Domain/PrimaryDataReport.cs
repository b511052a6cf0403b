namespace GALRIRIX.ReportGeneration.Domain
{
    using System.Collections.Generic;

    /// <summary>
    /// Carries all the input data for one report; each member is created empty in the constructor,
    /// so none of them is null.
    /// </summary>
    public class PrimaryDataReport
    {
        /// <summary>
        /// Информация о собрании.
        /// </summary>
        public MeetingInfo MeetingInfo { get; set; } = new MeetingInfo();

        /// <summary>
        /// After construction every reference property holds an empty instance. MeetingInfo is set
        /// by its initializer, which runs before this body.
        /// </summary>
        public PrimaryDataReport()
        {
            Options = new MainOptions();
            Insolvent = new Insolvent();
            Venue = new Venue();
            TemporaryManager = new TemporaryManager();
            PrimaryBalanses = new List<PrimaryBalanse>();
            // Created with the default comparer, so parameter keys are matched case-sensitively
            // and a duplicate key passed to Add throws.
            CalculatedParameters = new Dictionary<string, CalculatedParameter>();
            Goals = new Goals();
            ArbitrationCourt = new ArbitrationCourt();
            Properties = new Properties();
            BreakEvenComposes = new BreakEvenComposes();
            // Both JSON strings start empty rather than null, so readers can test for length
            // without a null check.
            AmaObjectJson = string.Empty;
            DealsJson = string.Empty;
            RecoveryOrLossFactorSolvency = new RecoveryOrLossFactorSolvencyModel();
            // Defaults to true, so the solvency recovery (loss) factor calculation runs unless a
            // caller turns it off.
            UseRecoveryOrLossFactorSolvency = true;
        }

        #region Параметры для расчета коэффициента восстановления (утраты) платежеспособности
        /// <summary>
        /// Должен ли использоваться расчет коэффициента восстановления (утраты) платежеспособности.
        /// </summary>
        public bool UseRecoveryOrLossFactorSolvency { get; set; }

        /// <summary>
        /// Дополнительные входные параметры для расчета коэффициента восстановления (утраты) платежеспособности.
        /// </summary>
        public RecoveryOrLossFactorSolvencyModel RecoveryOrLossFactorSolvency { get; set; }
        #endregion

        public BreakEvenComposes BreakEvenComposes { get; set; }
        /// <summary>
        /// Настройки.
        /// </summary>
        public MainOptions Options { get; set; }

        public Insolvent Insolvent { get; set; }

        /// <summary>
        /// Место проведения.
        /// </summary>
        public Venue Venue { get; set; }

        /// <summary>
        /// Временный управляющий.
        /// </summary>
        public TemporaryManager TemporaryManager { get; set; }

        /// <summary>
        /// Коллекция первичных балансов.
        /// </summary>
        public IList<PrimaryBalanse> PrimaryBalanses { get; set; }

        /// <summary>
        /// Коллекция рассчитанных параметров.
        /// </summary>
        public IDictionary<string, CalculatedParameter> CalculatedParameters { get; set; }

        public Goals Goals { get; set; }

        /// <summary>
        /// Арбитражный суд.
        /// </summary>
        public ArbitrationCourt ArbitrationCourt { get; set; }

        public Properties Properties { get; set; }

        /// <summary>
        /// Объект АМА в формате JSON
        /// </summary>
        public string AmaObjectJson { get; set; }

        /// <summary>
        /// Сделки в формате JSON
        /// </summary>
        public string DealsJson { get; set; }
    }
}
