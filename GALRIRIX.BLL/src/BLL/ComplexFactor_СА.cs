namespace GALRIRIX.BLL
{
    public class ComplexFactor_СА : ComplexFactor
    {
        public ComplexFactor_СА() : base("Совокупные активы", FComplexFactorGroup.FinancialActivities)
        {
        }
        public override string GetFormula(bool IsFullBalance)
        {
            return "стр.1600";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Баланс (валюта баланса) активов (пассивов).";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            // Both branches yield the same b1600 dependency, so enumeration returns exactly one
            // item whatever the flag's value.
            if (IsFullBalance)
            {
                yield return new DependenceOfBalance(FCode.b1600);
            }
            else
                yield return new DependenceOfBalance(FCode.b1600);

            yield break;
        }
    }
}
