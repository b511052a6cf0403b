/*
 * Names the four groups of complex financial factors, each with a Russian display label in its
 * Description attribute.
 */
using System.ComponentModel;

namespace GALRIRIX.BLL
{
    public enum FComplexFactorGroup
    {
        [Description("Финансово-хозяйственная деятельность")]
        FinancialActivities,
        [Description("Платежеспособность")]
        Solvency,
        [Description("Финансовая устойчивость")]
        FinancialStability,
        [Description("Деловая активность")]
        BusinessActivity
    }
}
