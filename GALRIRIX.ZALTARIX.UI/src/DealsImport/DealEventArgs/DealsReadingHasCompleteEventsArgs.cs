/*
 * Carries the whole list of deals once reading ends; the constructor keeps the given reference.
 */
using System.Collections.Generic;
using Interop.Services.Deals.Models;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.DealEventArgs
{
    public class DealsReadingHasCompleteEventsArgs
    {
        public List<Сделки> Сделки { get; set; }

        public DealsReadingHasCompleteEventsArgs(List<Сделки> сделки)
        {
            Сделки = сделки;
        }
    }
}
