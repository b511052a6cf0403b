namespace Interop.Services.Deals.ReportGenerator
{
    /// <summary>
    /// Selects which report a generator builds: the deals report or the counterparty analysis
    /// report.
    /// </summary>
    public enum ReportType
    {
        Deals,

        AnalysisCounterpartys,

        /// <summary>
        /// Имена, под которыми отчеты выбирает BankrupsyWebFormController
        /// </summary>
        куб = Deals,

        аффилированность = AnalysisCounterpartys,
    }
}
