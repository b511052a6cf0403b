/*
 * One imported deal with its counterparty, contract, performance entries and attached documents;
 * ImportDeals replaces the whole list of these on the model, while FeelModel copies the stored
 * list onto a rebuilt model, so deals persist only through the stored JSON.
 */
using System.Collections.Generic;

namespace Deals
{
    /// <summary>
    /// Сделки
    /// </summary>
    public class Сделки
    {
        public Контрагент Контрагент
        {
            get; set;
        }

        public Договор Договор
        {
            get; set;
        }

        public List<Исполнение> Исполнениеs
        {
            get; set;
        }

        public string КраткийКоммент
        {
            get; set;
        }

        public List<ПрилагаемыеДокументы> ПрилагаемыеДокументы
        {
            get; set;
        }

        public bool Подозрительная
        {
            get; set;
        }

        public string ПодробныйАнализ
        {
            get; set;
        }
    }
}
