/*
 * Holds the message text sent with the deal-import event, such as the imported deal count.
 */
namespace Interop.Services.Deals.Models
{
    public  class DealsHasSucussfullImportedEventArgs 
    {
        public string Message { get; set; }
        public DealsHasSucussfullImportedEventArgs(string message)
        {
             Message = message;
        }

    }
}
