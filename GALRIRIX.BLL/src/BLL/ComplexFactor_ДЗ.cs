namespace GALRIRIX.BLL
{
    public class ComplexFactor_ДЗ : ComplexFactor
    {
        public ComplexFactor_ДЗ() : base("Дебиторская задолженность", FComplexFactorGroup.FinancialActivities)
        {
        }
        public override string GetFormula(bool IsFullBalance)
        {
            return "стр.1230";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Долги, причитающиеся предприятию, фирме, компании со стороны других предприятий, фирм, компаний, а также граждан, являющихся их должниками, дебиторами, что соответствует как международным, так и российским стандартам бухгалтерского учёта.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            // The dependency code matches the line quoted in GetFormula, so changing one means
            // changing the other.
            yield return new DependenceOfBalance(FCode.b1230);
            yield break;
        }
    }
}
