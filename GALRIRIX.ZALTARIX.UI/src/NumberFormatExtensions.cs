using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Значения в таблице карточки коэффициента: два знака после запятой, пустое и бесконечное
    /// значения (CPeriod.EMPTY, CPeriod.INFINITY) - прочерк, как в FactorValueOutput.
    /// </summary>
    public static class NumberFormatExtensions
    {
        public static string GetFormattedNumber(this decimal value)
        {
            return value == CPeriod.EMPTY || value == CPeriod.INFINITY ? "—" : value.ToString("F");
        }

        public static string GetFormattedNumber(this double value)
        {
            return GetFormattedNumber((decimal)value);
        }
    }
}
