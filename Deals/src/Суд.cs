/*
 * Court name from the user's variables; FillCourtData always leaves Адрес empty.
 */
namespace Deals
{
    public class Суд
    {
        public string Наименование
        {
            get; set;
        }

        public string Адрес
        {
            get; set;
        }
    }
}
