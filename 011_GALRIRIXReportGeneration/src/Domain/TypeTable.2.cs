using System.ComponentModel;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Values start at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum TypeTable
    {
        [Description("Упрощенная")]
        Simplified = 1,
        [Description("Детализированная")]
        Detailed = 2
    }
}
