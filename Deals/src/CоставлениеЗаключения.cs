/*
 * Place and date of the conclusion; the date is a preformatted string.
 */
namespace Deals
{
    public class CоставлениеЗаключения
    {
        public string Место
        {
            get; set;
        }

        public string Дата
        {
            get; set;
        }
    }
}
