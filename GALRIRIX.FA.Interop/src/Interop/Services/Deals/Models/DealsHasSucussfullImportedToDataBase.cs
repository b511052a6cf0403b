/*
 * Event signature raised after deals are imported into the database.
 */
namespace Interop.Services.Deals.Models
{
    public delegate void DealsHasSucussfullImportedToDataBase(object sender, DealsHasSucussfullImportedEventArgs e);
}
