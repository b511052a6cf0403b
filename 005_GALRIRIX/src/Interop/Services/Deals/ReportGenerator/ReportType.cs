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
    }
}
