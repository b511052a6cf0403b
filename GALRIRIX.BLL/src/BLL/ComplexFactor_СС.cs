namespace GALRIRIX.BLL
{
    /// <summary>
    /// Own funds: line 1300 in both forms, with full-form additions and a subtraction of line 1320.
    /// </summary>
    public class ComplexFactor_СС : ComplexFactor
    {
        public ComplexFactor_СС() : base("Собственные средства", FComplexFactorGroup.FinancialActivities)
        {
        }
        public override string GetFormula(bool IsFullBalance)
        {
            // Example: 500 + 40 + 10 + 5 - 30 gives 525 on the full form.
            if (IsFullBalance)
                return "стр.1300 + стр.1530 + стр.1540 + стр.1430 - стр.1320";
            return "стр.1300";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Сумма капитала и резервов, доходов будущих периодов, резервов предстоящих расходов за вычетом капитальных затрат по арендованному имуществу и стоимости собственных акций, выкупленных у акционеров.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            // Shared line first, then full-form extras, matching the formula order.
            yield return new DependenceOfBalance(FCode.b1300);
            if (IsFullBalance)
            {
                yield return new DependenceOfBalance(FCode.b1530);
                yield return new DependenceOfBalance(FCode.b1540);
                yield return new DependenceOfBalance(FCode.b1430);
                yield return new DependenceOfBalance(FCode.b1320);
            }
            yield break;
        }
    }
}
