/*
 * Defines a financial-activities complex factor that sums balance lines, with the IsFullBalance
 * flag choosing between a four-line and a two-line variant. GetFormula returns the text and
 * GetDependenciesCollection lists the balance codes the value needs, so the two must name the same
 * lines for each flag value.
 */
namespace GALRIRIX.BLL
{
    public class ComplexFactor_ЛА : ComplexFactor
    {
        public ComplexFactor_ЛА() : base("Ликвидные активы", FComplexFactorGroup.FinancialActivities)
        {
        }
        public override string GetFormula(bool IsFullBalance)
        {
            if (IsFullBalance)
                return "стр.1250 + стр.1240 + стр.1260 + стр.1230";
            return "стр.1250 + cтр.1230";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Сумма стоимости наиболее ликвидных оборотных активов, краткосрочной дебиторской задолженности, прочих оборотных активов.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            if (IsFullBalance)
            {
                yield return new DependenceOfBalance(FCode.b1250);
                yield return new DependenceOfBalance(FCode.b1240);
                yield return new DependenceOfBalance(FCode.b1260);
                yield return new DependenceOfBalance(FCode.b1230);
            }
            else
            {
                // The short variant yields 1230 before 1250, the reverse of the order in its
                // formula text.
                yield return new DependenceOfBalance(FCode.b1230);
                yield return new DependenceOfBalance(FCode.b1250);
            }
            yield break;
        }
    }
}
