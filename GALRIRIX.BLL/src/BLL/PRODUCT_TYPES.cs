/*
 * Lists product kinds, and TRIAL, as value 0, is the enum default.
 */
namespace GALRIRIX.BLL
{
    public enum PRODUCT_TYPES
    {
        TRIAL, PRO, EMPTY
    }
}
