/*
 * Payload of the deals-imported event; Message holds the imported deal count.
 */
namespace Deals {
    public class DealsHasSucussfullImportedEventArgs {
        public string Message {
            get; set;
        }

        public DealsHasSucussfullImportedEventArgs(string message)   {
            Message = message;
        }
    }
}
