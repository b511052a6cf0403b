/*
 * Defines a business-activity complex factor of type Number that is a ratio of two other factors
 * rather than of balance lines. The formula and the dependencies are the same in both balance
 * modes.
 */
namespace GALRIRIX.BLL
{
    public class ComplexFactor_НЧП : ComplexFactor
    {
        public ComplexFactor_НЧП() : base("Норма чистой прибыли", FactorType.Number, FComplexFactorGroup.BusinessActivity)
        {

        }
        public override string GetFormula(bool IsFullBalance)
        {
            // The doubled backslashes become single ones in the string, giving \frac and {\space}
            // markup. With net profit 50 and revenue 500, the formula reads 50/500 × 100% = 10%.
            return "\\frac{Чистая{\\space}прибыль{\\space}(убыток)}{Выручка{\\space}нетто}{\\space}x{\\space}100%";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Норма чистой прибыли характеризует уровень доходности хозяйственной деятельности организации. Норма чистой прибыли измеряется в процентах и определяется как отношение чистой прибыли к выручке (нетто). Нормальное значение этого параметра — около 10%.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            // Dependencies refer to other factors by the codes "ЧП" and "ВН", listed in
            // numerator-then-denominator order.
            yield return new DependenceOfFactor("ЧП");
            yield return new DependenceOfFactor("ВН");
            yield break;
        }
    }
}
