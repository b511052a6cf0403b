/*
 * Entry in a deal's Исполнениеs list, filled only from imported JSON; Дата and Сумма are strings
 * and Приходящие a boolean.
 */
namespace Deals
{
    public class Исполнение
    {
        public string Дата
        {
            get; set;
        }

        public string Сумма
        {
            get; set;
        }

        public string Тип
        {
            get; set;
        }

        public bool Приходящие
        {
            get; set;
        }

        public string Назначение
        {
            get; set;
        }
    }
}
