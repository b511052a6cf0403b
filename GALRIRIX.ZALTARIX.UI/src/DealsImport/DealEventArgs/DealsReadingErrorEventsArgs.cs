/*
 * Carries the message of a failed value conversion, which the view logs.
 */
namespace GALRIRIX.ZALTARIX.UI.DealsImport.DealEventArgs
{
    public class DealsReadingErrorEventsArgs
    {
        public string ErrorMsg { get; set; }

        public DealsReadingErrorEventsArgs(string errorMsg)
        {
            ErrorMsg = errorMsg;
        }
    }
}
