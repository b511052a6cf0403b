using System.ComponentModel;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Тип таблицы в приложениях Ф1, Ф2
    /// </summary>
    public enum TypeTable
    {
        [Description("Упрощенная")]
        Simplified = 1,

        [Description("Детализированная")]
        Detailed = 2
    }
}
