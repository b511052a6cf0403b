/*
 * One entry per analysis period, holding that period's ratios and a reporting date chosen by step
 * type.
 */
namespace Deals
{
    public class ЕдиничныйПериод
    {
        public string ОтчетнаяДата
        {
            get; set;
        }

        public decimal КАБЛ
        {
            get; set;
        }

        public decimal КТЛ
        {
            get; set;
        }

        public decimal ПОД
        {
            get; set;
        }

        public decimal СПТО
        {
            get; set;
        }
    }
}
