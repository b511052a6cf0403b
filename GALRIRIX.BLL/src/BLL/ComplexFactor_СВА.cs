namespace GALRIRIX.BLL
{
    public class ComplexFactor_СВА : ComplexFactor
    {
        public ComplexFactor_СВА() : base("Скорректированные внеоборотные активы", FComplexFactorGroup.FinancialActivities)
        {
        }
        public override string GetFormula(bool IsFullBalance)
        {
            if (IsFullBalance)
                return "стр.1110 + стр.1150 + стр.1160 + стр.1170 + стр.1190";
            return "стр.1110 + стр.1150";

        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Сумма стоимости нематериальных активов (без деловой репутации и организационных расходов), основных средств (без капитальных затрат на арендуемые основные средства), незавершенных капитальных вложений (без незавершенных капитальных затрат на арендуемые основные средства), доходных вложений в материальные ценности, долгосрочных финансовых вложений, прочих внеоборотных активов.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            // The two lines common to both modes are yielded first, so the short result is a
            // prefix of the full one.
            yield return new DependenceOfBalance(FCode.b1110);
            yield return new DependenceOfBalance(FCode.b1150);
            // A full balance appends the remaining three lines in formula order, giving five
            // dependencies instead of two.
            if (IsFullBalance)
            {
                yield return new DependenceOfBalance(FCode.b1160);
                yield return new DependenceOfBalance(FCode.b1170);
                yield return new DependenceOfBalance(FCode.b1190);
            }
            yield break;
        }
    }
}
