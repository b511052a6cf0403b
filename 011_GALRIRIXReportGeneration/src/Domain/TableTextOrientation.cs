using System.ComponentModel;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Варианты текста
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
