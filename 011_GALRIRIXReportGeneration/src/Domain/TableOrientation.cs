using System.ComponentModel;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Оринтация таблиц
    /// </summary>
    public enum TableOrientation
    {
        [Description("Вертикальное")]
        Vertical = 1,

        [Description("Горизонтальное")]
        Horizontal = 2
    }
}
