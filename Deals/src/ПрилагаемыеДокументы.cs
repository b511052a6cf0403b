/*
 * Item of a deal's ПрилагаемыеДокументы list, filled only from imported JSON.
 */
namespace Deals
{
    public class ПрилагаемыеДокументы
    {
        public string ОписаниеДокумента
        {
            get; set;
        }
    }
}
