/*
 * Groups a factor, a decimal value and a status in private properties.
 */
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    public class FactorValue
    {
        ComplexFactorInfo Factor { get; set; }
        decimal Value { get; set; }
        string Status { get; set; }
    }
}
