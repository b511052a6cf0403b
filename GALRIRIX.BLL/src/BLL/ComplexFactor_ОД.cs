/*
 * Defines a financial-activities complex factor that sums five balance lines: 1450, 1410, 1510,
 * 1520 and 1550. Every method ignores the IsFullBalance flag, so both modes give the same formula
 * and the same dependencies.
 */
namespace GALRIRIX.BLL
{
    public class ComplexFactor_ОД : ComplexFactor
    {
        public ComplexFactor_ОД() : base("Обязательства Должника", FComplexFactorGroup.FinancialActivities)
        {
        }
        public override string GetFormula(bool IsFullBalance)
        {
            return "стр.1450 + стр.1410 + стр.1510 + стр.1520 + стр.1550";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Сумма текущих обязательств и долгосрочных обязательств Должника.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            // Dependencies follow the formula's term order, one per line, so adding a term to
            // GetFormula needs a matching yield here.
            yield return new DependenceOfBalance(FCode.b1450);
            yield return new DependenceOfBalance(FCode.b1410);
            yield return new DependenceOfBalance(FCode.b1510);
            yield return new DependenceOfBalance(FCode.b1520);
            yield return new DependenceOfBalance(FCode.b1550);
            yield break;
        }
    }
}
