/*
 * SRO name and address, taken from the Sro and SroPlace variables.
 */
namespace Deals
{
    /// <summary>
    /// СРО (АУ)
    /// </summary>
    public class СРО
    {
        public string Наименование
        {
            get; set;
        }

        public string Адрес
        {
            get; set;
        }
    }
}
