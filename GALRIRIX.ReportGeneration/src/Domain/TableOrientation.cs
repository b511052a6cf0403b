using System.ComponentModel;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Оринтация таблиц
    /// Values start at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum TableOrientation
    {
        [Description("Вертикальное")]
        Vertical = 1,

        [Description("Горизонтальное")]
        Horizontal = 2
    }
}
