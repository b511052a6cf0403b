/*
 * Contract part of an imported deal; Дата and Сумма are held as strings read from the deals JSON.
 */
namespace Deals
{
    public class Договор
    {
        public string Номер
        {
            get; set;
        }

        public string Название
        {
            get; set;
        }

        public string Дата
        {
            get; set;
        }

        public string Сумма
        {
            get; set;
        }

        public string Предмет
        {
            get; set;
        }
    }
}
