/*
 * Models one dated period of a financial analysis: raw factor values keyed by FCode, plus ratios
 * derived from them. Periods link to their neighbours through Prev and Next, which drives period
 * length and the ratios that compare with the previous period. The indexer reads raw values and
 * returns 0 for absent codes. Derived properties combine these through SD, SS, SG and SM, which
 * use the EMPTY and INFINITY sentinels. Reflection over ComplexFactor attributes builds static
 * metadata lists, and ComplexFactor(name) evaluates a derived property by name. Whether the debtor
 * keeps a full or a simplified balance selects both the factor codes and the formulas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.ReportGeneration.Domain;
using log4net;
using NHibernate.Criterion;
using System.Reflection;
using System.Xml.Serialization;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Equality uses Date and the owning analysis Id. Periods of one analysis form a doubly linked
    /// chain through Prev and Next, and a period with neither neighbour is both first and last.
    /// </summary>
    public class CPeriod : BaseObject
    {
        public CPeriod() : base()
        {
            // FactorValues starts empty, so ContainsKey and the indexer getter work before any
            // value is added; FillAllFactors then adds zero-valued entries.
            FactorValues = new Dictionary<FCode, CFactorValue>();
        }

        private static ILog _log = LogManager.GetLogger(typeof(CPeriod));

        /// <summary>
        /// Caches the ComplexFactor metadata without excluded factors, sorted by Name; it stays
        /// null until Factors is first read.
        /// </summary>
        private static List<ComplexFactorInfo> _factors = null;
        /// <summary>
        /// Caches all ComplexFactor metadata, including excluded factors, in reflection order; it
        /// stays null until ComplexFactors is first read.
        /// </summary>
        private static List<ComplexFactorInfo> _complexfactors = null; 
        public static List<ComplexFactorInfo> Factors
        {
            get
            {
                // The list is built once, on first access, and the same list instance is returned
                // from then on.
                if (_factors == null)
                    FillFactors();
                return _factors;
            }
        }
        public static List<ComplexFactorInfo> ComplexFactors
        {
            get
            {
                // GetFactors(true) keeps the excluded factors and does not sort.
                if (_complexfactors == null)
                    FillComplexFactors();
                return _complexfactors;
            }
        }
       
        /// <summary>дата</summary>
        public virtual DateTime Date { get; protected internal set; }

        /// <summary>фин. анализ, к которому относится этот объект</summary>
        public virtual CFinAnalysis FinAnalysis { get; protected internal set; }

        /// <summary>связанные значения факторов</summary>
        public virtual IDictionary<FCode, CFactorValue> FactorValues { get; protected internal set; }

        /// <summary>предыдущий объект относительно текущей даты</summary>
        public virtual CPeriod Prev { get; protected internal set; }

        /// <summary>следующий объект</summary>
        public virtual CPeriod Next { get; protected internal set; }

        /// <summary>
        /// A debtor without a BalanceOption counts as keeping a full balance. This result picks the
        /// code sets in FillAllFactors and GetSortedValues and the branch taken by several derived
        /// properties, so FinAnalysis and its Deptor must be set before it is read.
        /// </summary>
        public virtual bool IsFullBalance
        {
            get
            {
                if (FinAnalysis.Deptor.BalanceOption == null)
                    return true;
                return FinAnalysis.Deptor.BalanceOption.IsFullBalance;
            }
        }

        /// <summary>
        /// Отображаемая дата в зависимости от шага
        /// </summary>
        public virtual string DateTitleByStep
        {
            get
            {
                // A quarterly analysis shows only the quarter number, because the year is implied
                // by the layout; any other step shows the full date.
                if (FinAnalysis.Step == FinAnalysisSteps.Quarter)
                {
                    return QuarterDateWithoutYear;
                }
                else
                {
                    return ShortDate;    
                }
            }
        }

        /// <summary>
        /// дата в квартальном формате (напр: 1 квартал)
        /// </summary>
        public virtual string QuarterDateWithoutYear
        {
            get
            {
                // Integer division maps months 1–3 to quarter 1, 4–6 to 2, and so on; for example,
                // month 7 gives (7 - 1) / 3 + 1 = 3.
                return string.Format("{0} квартал", (Date.Month - 1) / 3 + 1);
            }
        }

        /// <summary>
        /// дата в квартальном формате (напр: 1 квартал Y)
        /// </summary>
        public virtual string QuarterDate
        {
            get
            {
                // Uses the same quarter formula as QuarterDateWithoutYear and appends the year;
                // month 12 gives quarter 4.
                return string.Format("{0} квартал {1} года", (Date.Month - 1) / 3 + 1, Date.Year);
            }
        }

        /// <summary>
        /// краткая дата (dd.MM.YYYY)
        /// </summary>
        public virtual string ShortDate
        {
            get
            {
                // The dots in the custom format are literal characters, so the separator does not
                // change with culture.
                return Date.ToString("dd.MM.yyyy");
            }
        }

        public virtual IEnumerable<CFactorValue> SortedValues
        {
            get
            {
                // Each read calls GetSortedValues again. That call rewrites BalanceOption.Accounts
                // and returns a lazy sequence, so new values are saved only when the caller
                // enumerates it.
                return GetSortedValues();
            }
        }

        public virtual bool IsFirst
        {
            get
            {
                return !(Prev != null);
            }
        }

        public virtual bool IsLast
        {
            get
            {
                return !(Next != null);
            }
        }

        public virtual DateTime? PrevDate
        {
            get
            {
                if (IsFirst)
                    return null;
                else
                    return Prev.Date;
            }
        }
        public virtual DateTime? NextDate
        {
            get
            {
                if (IsLast)
                    return null;
                else
                    return Next.Date;
            }
        }

        public virtual int Days
        {
            get
            {
                // Two date spacings are recognised: a gap over 300 days counts as a year (360
                // days), anything else as a quarter (120 days). The last period measures back to
                // Prev, every other one forward to Next. A period with neither neighbour takes
                // its length from the analysis step.
                if (IsFirst && IsLast)
                    return StepIsQuarter ? 120 : 360;
                // For example, if Next is 91 days away, DaysTo is 91 and the period counts as 120
                // days; if this is the last period and Prev is 365 days back, it counts as 360.
                return (IsLast ? DaysFrom : DaysTo) > 300 ? 360 : 120;
            }
        }

        private double DaysTo
        {
            get
            {
                // Requires Next to be non-null; Days reads this only when the period is not last.
                return (Next.Date - Date).TotalDays;
            }
        }

        private double DaysFrom
        {
            get
            {
                // Requires Prev to be non-null; Days reads this only when the period is last but
                // not first.
                return (Date - Prev.Date).TotalDays;
            }
        }

        public virtual FactorUnits Unit
        {
            get
            {
                return FinAnalysis.FactorUnit;
            }
        }

        public virtual string UnitString
        {
            get
            {
                // RUR_1K means the stored values are in thousands of rubles; any other unit is
                // labelled as rubles.
                if (FinAnalysis.FactorUnit == FactorUnits.RUR_1K)
                    return "тыс. руб.";
                else
                    return "руб.";
            }
        }

        public virtual bool StepIsQuarter
        {
            get
            {
                // This flag also decides the month count used by СВ and the period length used by
                // КВП and КУП.
                return FinAnalysis.Step == FinAnalysisSteps.Quarter;
            }
        }

        /// <summary>
        /// EMPTY is what the safe operations return when a result cannot be formed, such as
        /// division by zero.
        /// </summary>
        public static decimal EMPTY = 0.0M;
        /// <summary>
        /// INFINITY marks an overflowing or undefined amount. SS and SM pass it on, while SD and SG
        /// turn it into EMPTY.
        /// </summary>
        public static decimal INFINITY = 999999999999.99M;

        public virtual bool ContainsKey(FCode code)
        {
            return FactorValues.ContainsKey(code);
        }

        public virtual decimal this[FCode code]
        {
            get
            {
                // An absent code reads as 0, so the derived formulas treat missing factors as zero
                // instead of failing.
                if (!FactorValues.ContainsKey(code))
                    return 0;
                return FactorValues[code].Value;
            }
            set
            {
                // Unlike the getter, the setter does not check the key, so the code must already
                // be in FactorValues. The change goes through the stored value's
                // SetValueWithRecheckParent.
                FactorValues[code].SetValueWithRecheckParent(value);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // The exact runtime type must match, which also guarantees that the cast below yields
            // a non-null CPeriod.
            if (GetType() != obj.GetType())
                return false;
            CPeriod p = obj as CPeriod;
            // A period whose own FinAnalysis is null is never equal to anything.
            return Date.Equals(p.Date) && FinAnalysis != null && FinAnalysis.Id == p.FinAnalysis.Id;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// заполнение недостоющих факторов для объекта типа CПeriod
        /// </summary>
        protected internal virtual void FillAllFactors()
        {
            // The balance, result and additional groups are seeded in turn, from the full or the
            // simplified (U-prefixed) code sets. Because entries are added with Add, none of these
            // codes may already be present, and the groups must not share a code.
            FillFactors(IsFullBalance ? CFactorInfo.BalanceValues.Values.ToList() : CFactorInfo.UBalanceValues.Values.ToList());
            FillFactors(IsFullBalance ? CFactorInfo.ResultValues.Values.ToList() : CFactorInfo.UResultValues.Values.ToList());
            FillFactors(IsFullBalance ? CFactorInfo.AdditionalValues.Values.ToList() : CFactorInfo.UAdditionalValues.Values.ToList());
        }

        private void FillFactors(IList<CFactorInfo> factors)
        {
            foreach (var factor in factors)
            {
                // Each seeded value starts at zero and points back to this period through Period.
                FactorValues.Add(factor.Code, new CFactorValue 
                {
                    Code = factor.Code,
                    Value = 0.0M, 
                    Period = this 
                });
            }
        }

        /// <summary>
        /// преобразование из массива CFactorInfo в CFactorValue
        /// используется для отображения факторов, т.е.
        /// те факторы, которых нет в БД или которые присутствуют в БД
        /// </summary>
        /// <param name="codes"></param>
        /// <param name="factorsInfo"></param>
        /// <returns></returns>
        private readonly Dictionary<CFactorInfo, CFactorValue> _createdValues = new Dictionary<CFactorInfo, CFactorValue>();

        /// <summary>
        /// The output follows the order of factorsInfo, not codes; codes only filters which entries
        /// appear. Each item scans codes once, and values are produced lazily as the caller
        /// iterates.
        /// </summary>
        private IEnumerable<CFactorValue> FactorsInfoToFactorValues(IEnumerable<int> codes, List<CFactorInfo> factorsInfo)
        {
            foreach (var info in factorsInfo)
            {
                if (!codes.Any(code => code == (int)info.Code))
                {
                    continue;    
                }

                // The bNone, rNone and aNone codes always get a new value, and so does any code
                // absent from FactorValues. Each new value is saved through the facade while the
                // sequence is enumerated, once per period, and reused on later enumerations.
                if (info.Code != FCode.bNone && info.Code != FCode.rNone && info.Code != FCode.aNone && FactorValues.ContainsKey(info.Code))
                {
                    yield return FactorValues[info.Code];   
                }
                else
                {
                    CFactorValue value;
                    // The cache is keyed by CFactorInfo, so repeated enumerations return the same
                    // object and do not save it again. If Save throws, the value is not cached and
                    // the enumeration stops there.
                    if (!_createdValues.TryGetValue(info, out value))
                    {
                        value = new CFactorValue();
                        value.SetFactorInfo(this, info);
                        Home.Instance.FinAnalizFacade.Save(value);
                        _createdValues[info] = value;
                    }
                    yield return value;
                }
            }
        }

        private IEnumerable<CFactorValue> GetSortedValues()
        {
            CBalanceOption options = FinAnalysis.Deptor.BalanceOption ?? new CBalanceOption();
            // This overwrites Accounts on the debtor's shared BalanceOption as a side effect. A
            // debtor without an option gets a transient one, as IsFullBalance treats that as a
            // full balance.
            options.Accounts = IsFullBalance ? NamesOfBalances.FullAccounts : NamesOfBalances.SimplyAccounts;
            // AccountsCodes is read only after Accounts has been assigned. The factor-info list
            // comes from the same IsFullBalance test, so codes and infos belong to the same
            // balance form.
            return FactorsInfoToFactorValues(options.AccountsCodes, IsFullBalance ? CFactorInfo.AllFactorsInfo : CFactorInfo.AllUFactorInfo);
        }

        public virtual void Trace(int level)
        {
            // Logs one info line: an indent from FmtConsts.GetSep(level + 1), the previous date,
            // this date and the next date (dates padded to 10 characters), then the IsFirst and
            // IsLast flags. A missing neighbour prints as an empty string.
            _log.InfoFormat("{0} '{1,10}' <- '{2}' -> '{3,10}' ('{4,-5}', '{5,-5}')", FmtConsts.GetSep(level + 1), PrevDate.HasValue ? PrevDate.Value.ToString("dd.MM.yyyy") : "",
                Date.ToString("dd.MM.yyyy"), NextDate.HasValue ? NextDate.Value.ToString("dd.MM.yyyy") : "", IsFirst, IsLast);
        }

        /// <summary>
        /// Краткосрочные активы
        /// </summary>
        [ComplexFactor_СА]
        public virtual decimal СА { get { return this[FCode.b1600]; } }

        /// <summary>
        /// Внеоборотные активы
        /// </summary>
        [ComplexFactor_СВА]
        public virtual decimal СВА
        {
            // Every property tagged with a ComplexFactor_ attribute is found by GetFactors through
            // reflection and can be read by name through ComplexFactor(string). Each one reads raw
            // codes through the indexer, so a missing code counts as zero.
            get
            {
                if (IsFullBalance) 
                    return this[FCode.b1110] + this[FCode.b1150] + this[FCode.b1160] + this[FCode.b1170] + this[FCode.b1190];
                else
                    return this[FCode.b1150] + this[FCode.b1110];
            }
        }

        /// <summary>
        /// Оборотные активы
        /// </summary>
        [ComplexFactor_ОА]
        public virtual decimal ОА
        {
            get
            {
                if (IsFullBalance) 
                    return this[FCode.b1200];
                else
                    return this[FCode.b1210] + this[FCode.b1230] + this[FCode.b1250];
            }
        }

        /// <summary>
        /// Дебиторская задолженность
        /// </summary>
        [ComplexFactor_ДЗ]
        public virtual decimal ДЗ
        {
            get
            {
                return this[FCode.b1230];
            }
        }

        /// <summary>
        /// Ликвидные активы
        /// </summary>
        [ComplexFactor_ЛА]
        public virtual decimal ЛА { 
            get 
            { 
                if (IsFullBalance) 
                    return this[FCode.b1250] + this[FCode.b1240] + this[FCode.b1260] + this[FCode.b1230];
                else 
                    return this[FCode.b1250] + this[FCode.b1230];
            } 
        }

        /// <summary>
        /// Наиболее ликвидные оборотные активы
        /// </summary>
        [ComplexFactor_НЛОА]
        public virtual decimal НЛОА { 
            get 
            {
                // In the full form, code b1320 is subtracted from the liquid sum; the simplified
                // form has no such code and uses b1250 alone.
                if (IsFullBalance)
                    return this[FCode.b1250] + this[FCode.b1240] - this[FCode.b1320];
                else
                    return this[FCode.b1250];
            } 
        }

        /// <summary>
        /// Суммарный собственный капитал
        /// </summary>
        [ComplexFactor_СС]
        public virtual decimal СС { 
            get 
            {
                // The full form adds b1530, b1540 and b1430 to capital and subtracts b1320; the
                // simplified form takes b1300 as is.
                if (IsFullBalance)
                    return this[FCode.b1300] + this[FCode.b1530] + this[FCode.b1540] + this[FCode.b1430] - this[FCode.b1320];
                else
                    return this[FCode.b1300];
            } 
        }

        /// <summary>
        /// Обязательства дал. и кратк.
        /// </summary>
        [ComplexFactor_ОД]
        public virtual decimal ОД { get { return this[FCode.b1450] + this[FCode.b1410] + this[FCode.b1510] + this[FCode.b1520] + this[FCode.b1550]; } }

        /// <summary>
        /// Долгосрочные обязательства
        /// </summary>
        [ComplexFactor_ДОД]
        public virtual decimal ДОД { get { return this[FCode.b1450] + this[FCode.b1410]; } }

        /// <summary>
        /// Текущие обязательства
        /// </summary>
        [ComplexFactor_ТОД]
        public virtual decimal ТОД { get { return this[FCode.b1510] + this[FCode.b1520] + this[FCode.b1550]; } }

        /// <summary>
        /// Вменение с НДС
        /// </summary>
        [ComplexFactor_ВН]
        public virtual decimal ВН { get { return this[FCode.r2110]; } }

        /// <summary>
        /// Вменение без НДС
        /// </summary>
        [ComplexFactor_ВВ]
        public virtual decimal ВВ { get { return this[FCode.r2110] + this[FCode.a3001]; } }

        /// <summary>
        /// среднемесячная выручка
        /// </summary>
        [ComplexFactor_СВ]
        public virtual decimal СВ { get { return SD(ВВ, CountOfMonthsFromBeginningYear); } }

        /// <summary>
        /// Чистая прибыль
        /// </summary>
        [ComplexFactor_ЧП]
        public virtual decimal ЧП { get { return this[FCode.r2400]; } }

        public virtual int CountOfMonthsFromBeginningYear
        { 
            get
            {
                // In a quarterly analysis the month of Date counts as the months elapsed since the
                // start of the year. For example, a period dated in month 9 gives 9, so СВ divides
                // the year-to-date revenue by 9; any other step uses 12.
                if (StepIsQuarter) return Date.Month;
                return 12;
            }
        }

        /// <summary>
        /// Коэффициент абсолютной ликвидности
        /// </summary>
        [ComplexFactor_КАбЛ]
        public virtual decimal КАбЛ { get { return SD(НЛОА, ТОД); } }

        /// <summary>
        /// Коэффициент текущей ликвидности
        /// </summary>
        [ComplexFactor_КТЛ]
        public virtual decimal КТЛ { get { return SD(ЛА, ТОД); } }

        /// <summary>
        /// Период оборачиваемости дебиторской и кредиторской задолженности
        /// </summary>
        [ComplexFactor_ПООДеА]
        public virtual decimal ПООДеА { get { return SD(SS(СВА, ЛА), ОД); } }

        /// <summary>
        /// Степень покрытия текущих обязательств
        /// </summary>
        [ComplexFactor_СПпТО]
        public virtual decimal СПпТО { get { return SD(ТОД, СВ); } }

        /// <summary>
        /// Коэффициент автономии
        /// </summary>
        [ComplexFactor_КА]
        public virtual decimal КА { get { return SD(СС, СА); } }

        /// <summary>
        /// Коэффициент обеспеченности собственными оборотными средствами
        /// </summary>
        [ComplexFactor_КОСОС]
        public virtual decimal КОСОС { get { return SD(SM(СС, СВА), ОА); } }

        /// <summary>
        /// Доля просроченной КЗ в пассивах
        /// </summary>
        [ComplexFactor_ДПКЗвП]
        public virtual decimal ДПКЗвП { get { return SD(this[FCode.b1520], this[FCode.b1700]) * 100; } }

        /// <summary>
        /// Дебиторская задолжненость в краткосрочных активах
        /// </summary>
        [ComplexFactor_ПОДЗкСА]
        public virtual decimal ПОДЗкСА { get { return SD(ДЗ, СА); } }

        /// <summary>
        /// Рентабельность (чистая прибыль / краткосрочные активы) * 100
        /// </summary>
        [ComplexFactor_РА]
        public virtual decimal РА { get { return SG(SD(ЧП, СА), 100); } }

        /// <summary>
        /// Рентабельность продаж (чистая прибыль / вменение с НДС) * 100
        /// </summary>
        [ComplexFactor_НЧП]
        public virtual decimal НЧП { get { return SG(SD(ЧП, ВН), 100); } }

        /// <summary>
        /// Переменные затраты
        /// </summary>
        public virtual decimal Зпер { get { return this[FCode.r2120]; } }

        /// <summary>
        /// Постоянные затраты
        /// </summary>
        public virtual decimal Зпост { get { return SS(this[FCode.r2210], this[FCode.r2220]); } }

        /// <summary>
        /// Суммарные затраты
        /// </summary>
        public virtual decimal Зсумм { get { return SS(Зпост, Зпер); } }

        /// <summary>
        /// Без НДС
        /// </summary>
        public virtual decimal В { get { return this[FCode.r2110]; } }

        /// <summary>
        /// Коэффициент восстановления платежеспособности
        /// </summary>
        public virtual decimal? КВП
        {
            get
            {
                // The first period has nothing to compare with, so the ratio is undefined and null
                // is returned.
                if (IsFirst)
                    return null; // there's no prevs

                // Period is the step length in months: 3 for a quarterly analysis, 12 otherwise.
                decimal period = StepIsQuarter ? 3 : 12;

                // currentKTL holds the previous period's current-liquidity ratio, and prevKTL
                // holds this period's ratio.
                decimal currentKTL = Prev.КТЛ;
                decimal prevKTL = КТЛ;

                // The result is (this КТЛ + 6 / period × change since Prev) / 2. For example,
                // quarterly, with this 1.2 and previous 1.0: 1.2 + 2 × 0.2 = 1.6, halved to 0.8.
                return SD(prevKTL + 6 / period * (prevKTL - currentKTL), 2);
            }
        }

        /// <summary>
        /// Коэффициент утраты платежеспособности
        /// </summary>
        public virtual decimal? КУП
        {
            get
            {
                if (IsFirst)
                    return null; // there's no prevs

                decimal period = StepIsQuarter ? 3 : 12;

                decimal currentKTL = Prev.КТЛ;
                decimal prevKTL = КТЛ;

                // This uses the same shape as КВП with a 3-month horizon. For example, yearly,
                // with this 1.2 and previous 1.0: 1.2 + 0.25 × 0.2 = 1.25, halved to 0.625.
                return SD(prevKTL + 3 / period * (prevKTL - currentKTL), 2);
            }
        }

        /// <summary>
        /// Точка безубыточности
        /// </summary>
        public virtual decimal ТБД { get { return SD(В * Зпост, SM(В, Зпер)); } }

        /// <summary>
        /// Запас финансовой прочности
        /// </summary>
        public virtual decimal ЗПД { get { return SD(SM(В, ТБД), В) * 100; } }

        /// <summary>
        /// Divides only when the denominator is non-zero and neither operand is INFINITY. For
        /// example, SD(5, 0) and SD(INFINITY, 2) both return EMPTY, while SD(6, 3) returns 2.
        /// </summary>
        public static decimal SD(decimal numerator, decimal denominator)
        {
            if (denominator != EMPTY && numerator != INFINITY && denominator != INFINITY)
                return numerator / denominator;
            else
                return EMPTY;
        }
        /// <summary>
        /// Adds left to right and stops at INFINITY as soon as an input equals it or the running
        /// sum reaches it. For example, SS(600000000000, 400000000000) returns INFINITY. Large
        /// negative sums are not capped.
        /// </summary>
        public static decimal SS(params decimal[] nums)
        {
            decimal ret = default(decimal);
            foreach (var n in nums)
            {
                if (n == INFINITY) 
                    return INFINITY;
                ret += n;
                if (ret >= INFINITY) 
                    return INFINITY;
            }
            return ret;
        }
        /// <summary>
        /// A zero or INFINITY operand yields EMPTY, so a ratio that SD already set to EMPTY stays
        /// EMPTY after being scaled by 100 in РА and НЧП.
        /// </summary>
        public static decimal SG(decimal num1, decimal num2)
        {
            if (num1 != EMPTY && num1 != INFINITY && num2 != EMPTY && num2 != INFINITY)
                return num1 * num2;
            else
                return EMPTY;
        }
        /// <summary>
        /// An INFINITY operand carries through as INFINITY; otherwise the result is the plain
        /// difference, which may be negative.
        /// </summary>
        public static decimal SM(decimal num1, decimal num2)
        {
            if (num1 != INFINITY && num2 != INFINITY)
                return num1 - num2;
            else
                return INFINITY;
        }

        public virtual decimal ComplexFactor(string name)
        {
            // GetProperty runs outside the try, so only failures while reading the value become 0.
            PropertyInfo pi = typeof(CPeriod).GetProperty(name);
            try
            {
                // An unknown name (pi is null), a getter that throws, a null from a nullable
                // property such as КВП, or a value that is not a decimal all end in the catch.
                return (decimal)pi.GetValue(this, null);
            }
            catch
            {
                return 0;
            }
        }

        private static List<ComplexFactorInfo> GetFactors(bool all)
        {
            List<ComplexFactorInfo> factors = new List<ComplexFactorInfo>();
            // GetProperties does not promise any particular order, so the unsorted ComplexFactors
            // list has no fixed order.
            foreach (var pi in typeof(CPeriod).GetProperties())
            {
                var atrs = pi.GetCustomAttributes(typeof(ComplexFactor), true);
                if (atrs == null || atrs.Length == 0)
                    continue;
                // Only the first matching attribute is used, and attributes inherited from
                // overridden properties are included in the search.
                ComplexFactor attr = atrs[0] as ComplexFactor;
                if (attr != null)
                {
                    // Excluded factors are kept only when all is true, and only the filtered list
                    // is sorted.
                    if (!attr.IsExclude || all)
                        factors.Add(new ComplexFactorInfo
                        {
                            Name = attr.FullName,
                            Property = pi.Name,
                            FactorType = attr.FactorType,
                            Formula = attr.GetFormula,
                            Description = attr.GetDescription,
                            FormulaDescription = attr.GetFormulaDescription,
                            Group = attr.Group,
                            Dependencies = attr.GetDependencies
                        });
                }
            }
            if (!all)
                factors.Sort(CompareComplexFactorInfo);
            return factors;
        }

        private static void FillFactors()
        {
            _factors = GetFactors(false);
        }

        private static void FillComplexFactors()
        {
            _complexfactors = GetFactors(true);
        }

        private static int CompareComplexFactorInfo(ComplexFactorInfo x, ComplexFactorInfo y)
        {
            // String CompareTo uses the current culture, so the order of Factors can change with
            // the culture of the thread that first reads it.
            return x.Name.CompareTo(y.Name);
        }

        public virtual decimal GetParameter(string paramName)
        {
            // Only the exact, case-sensitive name TotalAssets is recognised, and it maps to code
            // b1100; any other name returns 0.
            if (paramName == "TotalAssets") return this[FCode.b1100];
            return 0;
        }
    }

    /// <summary>
    /// Describes one derived factor by display name and property name, so it can be evaluated with
    /// CPeriod.ComplexFactor(Property).
    /// </summary>
    [Serializable]
    public class ComplexFactorInfo 
    {
        public string Name { get; set; }
        public string Property { get; set; }
        public FactorType FactorType { get; set; }

        /// <summary>
        /// The delegates and Group carry XmlIgnore, so XmlSerializer writes only Name, Property and
        /// FactorType.
        /// </summary>
        [XmlIgnore]
        public Func<bool, string> Formula { get; set; }

        [XmlIgnore]
        public Func<bool, string> FormulaDescription { get; set; }

        [XmlIgnore]
        public Func<bool, string> Description { get; set; }

        [XmlIgnore]
        public FComplexFactorGroup Group { get; set; }

        /// <summary>
        /// Given the periods and a flag, the dependencies delegate returns the factor values the
        /// formula depends on.
        /// </summary>
        [XmlIgnore]
        public Func<IEnumerable<CPeriod>, bool, IEnumerable<FactorValueDependence>> Dependencies { get; set; }
    }
    /// <summary>
    /// A date paired with a double value.
    /// </summary>
    [Serializable]
    public class ComplexFactorValue
    {
        public virtual DateTime Date { get; set; }
        public virtual double Value { get; set; }
    }
}
