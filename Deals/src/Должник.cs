/*
 * Debtor data copied from the analysis debtor; ОКПО is filled from its ZKPO value.
 */
namespace Deals
{
    public class Должник
    {
        public string Наименование
        {
            get; set;
        }

        public string Адрес
        {
            get; set;
        }

        public string ИНН
        {
            get; set;
        }

        public string ОКПО
        {
            get; set;
        }
    }
}
