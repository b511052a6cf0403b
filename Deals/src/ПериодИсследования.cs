/*
 * Study period bounds as formatted strings from the analysis start and end dates.
 */
namespace Deals
{
    public class ПериодИсследования
    {
        public string Начало
        {
            get; set;
        }

        public string Конец
        {
            get; set;
        }
    }
}
