/*
 * Defines complex financial factors as ComplexFactor subclasses. Each one passes its Russian
 * display name, a FactorType and an FComplexFactorGroup (solvency, financial stability or business
 * activity) to the base constructor. Each one also overrides four methods: a LaTeX-style formula
 * string, a Russian explanation that states the normal range, a fixed caption for the formula, and
 * a lazily yielded list of the inputs the factor depends on. Inputs are either other factors,
 * named by short code strings, or balance-sheet lines, named by FCode values. Every override takes
 * IsFullBalance, but only ПОДЗкСА branches on it.
 */
namespace GALRIRIX.BLL
{
    /// <summary>
    /// Absolute liquidity ratio in the solvency group, built from the factors coded НЛОА and ТОД.
    /// </summary>
    public class ComplexFactor_КАбЛ: ComplexFactor
    {
        public ComplexFactor_КАбЛ()
            : base("Коэффициент абсолютной ликвидности", FactorType.Number, FComplexFactorGroup.Solvency)
        {
        }

        /// <summary>
        /// The verbatim string keeps the backslashes literal, so \frac and {\space} reach the
        /// renderer unchanged; {\space} keeps the gaps between words, which math mode would
        /// otherwise drop. For example, 50 over 200 reads as 0.25, above the 0.2 minimum given in
        /// the description.
        /// </summary>
        public override string GetFormula(bool IsFullBalance)
        {
            return @"\frac{Наиболее{\space}ликвидные{\space}оборотные{\space}активы}{Текущие{\space}обязательства{\space}Должника}";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Коэффициент абсолютной ликвидности показывает, какая часть краткосрочных обязательств может быть погашена немедленно, и рассчитывается как отношение наиболее ликвидных оборотных активов к текущим обязательствам Должника. Значение данного показателя должно быть не менее 0,2.";
        }

        /// <summary>
        /// Every class in this file returns the same caption here, whatever the value of
        /// IsFullBalance.
        /// </summary>
        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        /// <summary>
        /// An iterator that yields the numerator input first and the denominator second, matching
        /// the formula. Each enumeration creates new DependenceOfFactor objects.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfFactor("НЛОА");
            yield return new DependenceOfFactor("ТОД");
        }
    }

    /// <summary>
    /// Current liquidity ratio in the solvency group. It has the same denominator code as КАбЛ but
    /// uses ЛА as the numerator.
    /// </summary>
    public class ComplexFactor_КТЛ: ComplexFactor
    {
        public ComplexFactor_КТЛ()
            : base("Коэффициент текущей ликвидности", FactorType.Number, FComplexFactorGroup.Solvency)
        {
        }

        public override string GetFormula(bool IsFullBalance)
        {
            return @"\frac{Ликвидные{\space}активы}{Текущие{\space}обязательства{\space}Должника}";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Коэффициент текущей ликвидности показывает, достаточно ли у предприятия средств, которые могут быть использованы им для погашения своих краткосрочных обязательств в течение года, и определяется как отношение ликвидных активов к текущим обязательствам Должника. Это основной показатель платежеспособности предприятия. В мировой практике значение этого коэффициента должно находиться в диапазоне 1,0-2,0.";
        }

        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        /// <summary>
        /// For example, ЛА of 300 and ТОД of 200 give 1.5, inside the 1.0–2.0 range stated in the
        /// description.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfFactor("ЛА");
            yield return new DependenceOfFactor("ТОД");
        }
    }

    /// <summary>
    /// Asset coverage of obligations in the solvency group. It is the only solvency factor here
    /// whose numerator is a sum of two inputs.
    /// </summary>
    public class ComplexFactor_ПООДеА: ComplexFactor
    {
        public ComplexFactor_ПООДеА()
            : base("Показатель обеспеченности обязательств Должника его активами", FactorType.Number, FComplexFactorGroup.Solvency)
        {
        }

        public override string GetFormula(bool IsFullBalance)
        {
            // The two grouped terms are added before dividing. For example, 400 plus 300 over 700
            // gives 1.0, the level the description treats as the threshold.
            return @"\frac{{Cкорректированные{\space}внеоборотные{\space}активы} + {Ликвидные{\space}активы}}{Обязательства{\space}Должника}";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Показатель обеспеченности обязательств Должника его активами характеризует величину активов Должника, приходящихся на единицу долга, и определяется как отношение суммы ликвидных и скорректированных внеоборотных активов к обязательствам Должника. Очевидно, значение данного показателя должно быть близко к 1,0 или выше, это свидетельствует о том, насколько собственные активы предприятия покрывают долговые обязательства.";
        }

        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        /// <summary>
        /// The two numerator terms are yielded in formula order, followed by the denominator ОД.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfFactor("СВА");
            yield return new DependenceOfFactor("ЛА");
            yield return new DependenceOfFactor("ОД");
        }
    }

    /// <summary>
    /// Solvency factor with the ratio turned around: obligations are in the numerator, so a smaller
    /// value is better.
    /// </summary>
    public class ComplexFactor_СПпТО: ComplexFactor
    {
        public ComplexFactor_СПпТО()
            : base("Степень платежеспособности по текущим обязательствам", FactorType.Number, FComplexFactorGroup.Solvency)
        {
        }

        public override string GetFormula(bool IsFullBalance)
        {
            // Dividing by average monthly revenue turns the value into months. For example, ТОД of
            // 600 over СВ of 200 gives 3, about three months of revenue to cover current
            // obligations.
            return @"\frac{Текущие{\space}обязательства{\space}Должника}{Среднемесячная{\space}выручка}";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Степень платежеспособности по текущим обязательствам определяет текущую платежеспособность организации, объемы ее краткосрочных заемных средств и период возможного погашения организацией текущей задолженности перед кредиторами за счет выручки. Степень платежеспособности определяется как отношение текущих обязательств Должника к величине среднемесячной выручки. Из этой формулировки следует, что чем меньше этот показатель, тем выше способность Должника погасить текущие обязательства за счет собственной выручки.";
        }

        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfFactor("ТОД");
            yield return new DependenceOfFactor("СВ");
        }
    }

    /// <summary>
    /// Autonomy ratio, the first factor in the financial stability group.
    /// </summary>
    public class ComplexFactor_КА: ComplexFactor
    {
        public ComplexFactor_КА()
            : base("Коэффициент автономии (финансовой независимости)", FactorType.Number, FComplexFactorGroup.FinancialStability)
        {
        }

        public override string GetFormula(bool IsFullBalance)
        {
            // For example, own funds of 600 over total assets of 1000 give 0.6, above the 0.5
            // called normal in the description.
            return @"\frac{Cобственные{\space}средства}{Совокупные{\space}активы{\space}(пассивы)}";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Коэффициент автономии (финансовой независимости) показывает долю активов Должника, которые обеспечиваются собственными средствами, и определяется как отношение собственных средств к совокупным активам. Нормальным принято считать значение больше 0,5.";
        }

        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfFactor("СС");
            yield return new DependenceOfFactor("СА");
        }
    }

    /// <summary>
    /// Own working capital ratio in the financial stability group. Its numerator is a difference,
    /// so the value goes negative when СВА exceeds СС.
    /// </summary>
    public class ComplexFactor_КОСОС: ComplexFactor
    {
        public ComplexFactor_КОСОС()
            : base("Коэффициент обеспеченности собственными оборотными средствами (доля собственных оборотных средств в оборотных активах)", FactorType.Number, FComplexFactorGroup.FinancialStability)
        {
        }

        public override string GetFormula(bool IsFullBalance)
        {
            // For example, (500 − 300) over 1000 gives 0.2, which meets the 0.1 threshold in the
            // description.
            return @"\frac{{Собственные{\space}средства}-{Скорректированные{\space}внеоборотные{\space}активы}}{Оборотные{\space}активы}";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Коэффициент обеспеченности собственными оборотными средствами определяет степень обеспеченности организации собственными оборотными средствами, необходимыми для ее финансовой устойчивости, и рассчитывается как отношение разницы собственных средств и скорректированных внеоборотных активов к величине оборотных активов. Этот показатель является одним из основных коэффициентов, используемых при оценке несостоятельности предприятия. Нормальное значение этого коэффициента больше или равно 0,1 или 10% собственных средств в оборотных активах. Если же К<0.1, особенно если значительно ниже, необходимо оценить, как, в какой мере, собственные оборотные средства покрывают затраты на приобретение производственных запасов и товаров.";
        }

        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        /// <summary>
        /// Yields the minuend, the subtrahend, and then the denominator, in formula order.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfFactor("СС");
            yield return new DependenceOfFactor("СВА");
            yield return new DependenceOfFactor("ОА");
        }
    }

    /// <summary>
    /// This is the only class here that uses FactorType.Percent and depends on balance-sheet lines
    /// rather than on other factors.
    /// </summary>
    public class ComplexFactor_ДПКЗвП: ComplexFactor
    {
        public ComplexFactor_ДПКЗвП()
            : base("Доля просроченной кредиторской задолженности в пассивах", FactorType.Percent, FComplexFactorGroup.FinancialStability)
        {
        }

        public override string GetFormula(bool IsFullBalance)
        {
            return @"\frac{стр.1520}{стр.1700}{\space}x{\space}100%";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Доля просроченной кредиторской задолженности в пассивах характеризует наличие просроченной кредиторской задолженности и ее удельный вес в совокупных пассивах организации. Она определяется в процентах как отношение просроченной кредиторской задолженности к совокупным пассивам. Нормальное значение этого отношения должно быть не более 20 %.";
        }

        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            // DependenceOfBalance takes FCode members, not the string codes used by
            // DependenceOfFactor, so these inputs are read from balance lines.
            yield return new DependenceOfBalance(FCode.b1520);
            yield return new DependenceOfBalance(FCode.b1700);
        }
    }

    /// <summary>
    /// Receivables-to-total-assets factor in the financial stability group, built from ДЗ and СА.
    /// </summary>
    public class ComplexFactor_ПОДЗкСА: ComplexFactor
    {
        public ComplexFactor_ПОДЗкСА()
            : base("Показатель отношения дебиторской задолженности к совокупным активам", FactorType.Number, FComplexFactorGroup.FinancialStability)
        {
        }

        /// <summary>
        /// Both branches return the same string, so the formula does not vary with IsFullBalance.
        /// </summary>
        public override string GetFormula(bool IsFullBalance)
        {
            if (IsFullBalance) return @"\frac{Дебиторская{\space}задолженность}{Совокупные{\space}активы}";
            else return @"\frac{Дебиторская{\space}задолженность}{Совокупные{\space}активы}";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Показатель отношения дебиторской задолженности к совокупным активам определяется как отношение суммы долгосрочной дебиторской задолженности, краткосрочной дебиторской задолженности и потенциальных оборотных активов, подлежащих возврату, к совокупным активам организации. Это более мягкий показатель по сравнению с коэффициентом автономии. В мировой практике принято считать, что нормальное значение коэффициента менее 0,4, значение показателя 0,4 и более является нежелательным, тревожным считается значение 0,7 и более.";
        }

        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        /// <summary>
        /// Both branches yield the same two dependencies, ДЗ then СА, in the same order.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            if (IsFullBalance)
            {
                yield return new DependenceOfFactor("ДЗ");
                yield return new DependenceOfFactor("СА");
            }
            else
            {
                yield return new DependenceOfFactor("ДЗ");
                yield return new DependenceOfFactor("СА");
            }
        }
    }

    /// <summary>
    /// Return on assets, the only factor here in the business activity group.
    /// </summary>
    public class ComplexFactor_РА: ComplexFactor
    {
        public ComplexFactor_РА()
            : base("Рентабельность активов", FactorType.Number, FComplexFactorGroup.BusinessActivity)
        {
        }

        public override string GetFormula(bool IsFullBalance)
        {
            // The numerator is net profit or loss, so the result is negative for a loss. For
            // example, −50 over 1000 gives −0.05.
            return @"\frac{Чистая{\space}прибыль{\space}(убыток)}{Совокупные{\space}активы{\space}(пассивы)}";
        }

        public override string GetDescription(bool IsFullBalance)
        {
            return @"Рентабельность активов характеризует степень эффективности использования имущества организации, профессиональную квалификацию менеджмента предприятия и определяется в процентах как отношение чистой прибыли (убытка) к совокупным активам организации.";
        }

        public override string GetFormulaDescription(bool IsFullBalance)
        {
            return @"Рассчитывается по формуле";
        }

        /// <summary>
        /// Yields ЧП then СА. СА is the same code used as a denominator by КА and ПОДЗкСА.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<IDependence> GetDependenciesCollection(bool IsFullBalance)
        {
            yield return new DependenceOfFactor("ЧП");
            yield return new DependenceOfFactor("СА");
        }
    }
}
