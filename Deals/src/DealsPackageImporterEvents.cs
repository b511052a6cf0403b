/*
 * Declares the callback signature raised after a successful database import.
 */
namespace Deals
{
    public delegate void DealsHasSucussfullImportedToDataBase(object sender, DealsHasSucussfullImportedEventArgs e);
}
