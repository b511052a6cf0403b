using System.ComponentModel;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Тип таблицы в приложениях Ф1, Ф2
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
