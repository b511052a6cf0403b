using System.ComponentModel;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Варианты текста
    /// Values start at 1, so the default value 0 matches no named member.
    /// </summary>
    public enum TableTextOrientation
    {
        [Description("Вертикальный")]
        Vertical = 1,

        [Description("Горизонтальный")]
        Horizontal = 2,

        [Description("Авто")]
        Auto = 3
    }
}
