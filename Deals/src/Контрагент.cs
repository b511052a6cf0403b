/*
 * Counterparty of an imported deal, filled only from the deals JSON.
 */
namespace Deals
{
    public class Контрагент
    {
        public string Наименование
        {
            get; set;
        }

        public string Адрес
        {
            get; set;
        }

        public string Инн
        {
            get; set;
        }

        public string ОГРН
        {
            get; set;
        }
    }
}
