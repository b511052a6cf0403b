/*
 * Defines six financial factors for a debtor's statements. Each factor is a ComplexFactor subclass
 * that passes its Russian display name and the FinancialActivities group to the base constructor.
 * Each returns fixed text for its formula, description and formula description, and lists its
 * inputs through an iterator of IDependence objects. Five factors depend on report rows through
 * DependenceOfBalance with an FCode. The average monthly revenue factor depends on another factor
 * by its code. Every override ignores IsFullBalance, so the full and short balance forms give the
 * same result.
 */
namespace GALRIRIX.BLL
{
    /// <summary>
    /// Комплексные финансовые коэффициенты
    /// </summary>
    #region ДОД
    public class ComplexFactor_ДОД : ComplexFactor
    {
        /// <summary>
        /// The first argument is the shown name and the second puts the factor among the financial
        /// activity factors; the other five constructors follow the same pattern.
        /// </summary>
        public ComplexFactor_ДОД() : base("Долгосрочные обязательства Должника", FComplexFactorGroup.FinancialActivities)
        { }

        public override string GetFormula(bool IsFullBalance)
        {
            // The formula text cites rows by number and is returned unchanged for both balance
            // forms.
            return "стр.1450 + стр.1410";            
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Сумма займов и кредитов, подлежащих погашению более чем через 12 месяцев после отчетной даты, и прочих долгосрочных обязательств.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }

        /// <summary>
        /// The dependencies are yielded lazily, so new dependence objects are built on every
        /// enumeration; the order matches the formula text, row 1450 then row 1410.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfBalance(FCode.b1450);
            yield return new DependenceOfBalance(FCode.b1410);
        }
    }
    #endregion
    #region ТОД
    public class ComplexFactor_ТОД : ComplexFactor
    {
        public ComplexFactor_ТОД() : base("Текущие обязательства Должника", FComplexFactorGroup.FinancialActivities)
        { }

        public override string GetFormula(bool IsFullBalance)
        {
            return "стр.1510 + стр.1520 + стр.1550";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Сумма займов и кредитов, подлежащих погашению в течение 12 месяцев после отчетной даты, кредиторской задолженности, задолженности участникам (учредителям) по выплате доходов и прочих краткосрочных обязательств.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }

        /// <summary>
        /// Three balance rows, in the same order as in the formula text.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfBalance(FCode.b1510);
            yield return new DependenceOfBalance(FCode.b1520);
            yield return new DependenceOfBalance(FCode.b1550);
        }
    }
    #endregion
    #region ВН
    public class ComplexFactor_ВН : ComplexFactor
    {
        public ComplexFactor_ВН() : base("Выручка нетто", FComplexFactorGroup.FinancialActivities)
        { }

        public override string GetFormula(bool IsFullBalance)
        {
            // string.Format with no arguments and no braces returns its text unchanged, so the
            // result is just "стр.2110".
            return string.Format("стр.2110");
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Выручка от реализации товаров, выполнения работ, оказания услуг без учета налога на добавленную стоимость, акцизов и других аналогичных обязательных платежей.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }

        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfBalance(FCode.r2110);
        }
    }
    #endregion
    #region ВВ
    public class ComplexFactor_ВВ : ComplexFactor
    {
        public ComplexFactor_ВВ() : base("Валовая выручка", FComplexFactorGroup.FinancialActivities)
        { }

        public override string GetFormula(bool IsFullBalance)
        {
            // Braces can't be written bare in a format string, so the {\space} markup is passed as
            // argument {0} and inserted between the words; the result reads
            // "стр.2110+{\space}НДС,{\space}акцизы,..." with each {0} replaced.
            return string.Format(@"стр.2110+{0}НДС,{0}акцизы,{0}другие{0}аналогичные{0}обязательные{0}платежи", "{\\space}");
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Суммарная денежная выручка предприятия от реализации произведенных товаров, работ, услуг, а также собственных материальных ценностей реализованных за отчетный период.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }

        /// <summary>
        /// Two dependencies: row 2110 and row a3001, the second tagged with the label НДС.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfBalance(FCode.r2110);
            yield return new DependenceOfBalance(FCode.a3001, "НДС");
        }
    }
    #endregion
    #region СВ
    public class ComplexFactor_СВ : ComplexFactor
    {
        public ComplexFactor_СВ() : base("Среднемесячная выручка", FComplexFactorGroup.FinancialActivities)
        { }

        public override string GetFormula(bool IsFullBalance)
        {
            // The formula is fraction markup, gross revenue over the number of months in the
            // period; it cites no rows because its input is another factor.
            return @"\frac{Валовая{\space}выручка}{Количество{\space}месяцев{\space}периода}";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Отношение величины валовой выручки, полученной за определенный период как в денежной форме, так и в форме взаимозачетов, к количеству месяцев в периоде.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }

        /// <summary>
        /// Refers by code to the factor ВВ, the gross revenue factor above, instead of to report
        /// rows.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfFactor("ВВ");
        }
    }
    #endregion
    #region ЧП
    public class ComplexFactor_ЧП : ComplexFactor
    {
        public ComplexFactor_ЧП() : base("Чистая прибыль", FComplexFactorGroup.FinancialActivities)
        { }

        public override string GetFormula(bool IsFullBalance)
        {
            return "стр.2400";
        }
        public override string GetDescription(bool IsFullBalance)
        {
            return "Чистая нераспределенная прибыль (убыток) отчетного периода, оставшаяся после уплаты налога на прибыль и других аналогичных обязательных платежей.";
        }
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return "Рассчитывается по формуле";
        }

        /// <summary>
        /// A single dependency on row 2400, matching the formula text.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfBalance(FCode.r2400);
        }
    }
    #endregion
}
