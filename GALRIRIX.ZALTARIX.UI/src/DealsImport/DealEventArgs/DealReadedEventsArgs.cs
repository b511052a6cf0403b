/*
 * Carries one read row to the view, which adds this object itself as a list item; Index counts
 * rows from 1, Amount stays text, and the constructor leaves Сделка unset.
 */
using Interop.Services.Deals.Models;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.DealEventArgs
{
    public class DealReadedEventsArgs
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Inn { get; set; }
        public string Amount { get; set; }
        public string Subject { get; set; }
        public bool IsForImport { get; set; }
        public Сделки Сделка { get; set; }

        public DealReadedEventsArgs(int index, string name, string inn, string amount, string subject, bool isForImport)
        {
            Index = index;
            Name = name;
            Inn = inn;
            Amount = amount;
            Subject = subject;
            IsForImport = isForImport;
        }
    }
}
