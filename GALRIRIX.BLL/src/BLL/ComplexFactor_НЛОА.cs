namespace GALRIRIX.BLL
{
    public class ComplexFactor_НЛОА : ComplexFactor
    {
        public ComplexFactor_НЛОА() : base("Наиболее ликвидные оборотные активы", FComplexFactorGroup.FinancialActivities)
        {
        }
        public override string GetFormula(bool IsFullBalance)
        {
            if (IsFullBalance)
                return "стр.1250 + стр.1240 - стр.1320";
            return "стр.1250";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Денежные средства, краткосрочные финансовые вложения, без стоимости собственных акций, выкупленных у акционеров.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            if (IsFullBalance)
            {
                // A dependency holds only a line code and no sign, so the minus before 1320
                // appears in the formula text alone.
                yield return new DependenceOfBalance(FCode.b1250);
                yield return new DependenceOfBalance(FCode.b1240);
                yield return new DependenceOfBalance(FCode.b1320);
            }
            else
            {
                yield return new DependenceOfBalance(FCode.b1250);
            }
            yield break;
        }
    }
}
