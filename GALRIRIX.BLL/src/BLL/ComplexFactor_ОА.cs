namespace GALRIRIX.BLL
{
    public class ComplexFactor_ОА : ComplexFactor
    {
        public ComplexFactor_ОА() : base("Оборотные активы", FComplexFactorGroup.FinancialActivities)
        {
        }
        public override string GetFormula(bool IsFullBalance)
        {
            if (IsFullBalance)
                return "стр.1200";
            return "стр.1210 + стр.1230 + стр.1250";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Сумма стоимости запасов (без стоимости отгруженных товаров), долгосрочной дебиторской задолженности, ликвидных активов, налога на добавленную стоимость по приобретенным ценностям, задолженности участников (учредителей) по взносам в уставный капитал, собственных акций, выкупленных у акционеров.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            if (IsFullBalance)
            {
                yield return new DependenceOfBalance(FCode.b1200);
            }
            else
            {
                // The short variant yields its three lines in the formula's order, so each term
                // has a matching dependency.
                yield return new DependenceOfBalance(FCode.b1210);
                yield return new DependenceOfBalance(FCode.b1230);
                yield return new DependenceOfBalance(FCode.b1250);
            }
            yield break;
        }
    }
}
