using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Класс, представляющий собой значения балансовых и результирующих величин в периодах
    /// Представляет собой 1000-е суммы на конец и на начало периода
    /// </summary>
    public class CFactorValue : BaseObject
    {
        /// <summary>
        /// Значение коэффициента, рассчитанное по формуле
        /// Если свойство Value не равно свойству CorrectedValue, значит к показателю применено изменение значения
        /// </summary>
        public virtual decimal CorrectedValue { get { return GetCorrectFactorValue(); } }

        /// <summary>
        /// Значение балансовой величины в предыдущем периоде.
        /// Свойство каждый раз переустанавливается при значения свойства
        /// зависимостью от активного периода
        /// </summary>
        private decimal _prevprevvalue = CPeriod.INFINITY;
        /// <summary>
        /// All four neighbour fields start at CPeriod.INFINITY, which marks them as not yet loaded.
        /// The first read of any of them fills all four at once from the neighbouring periods.
        /// </summary>
        private decimal _prevvalue = CPeriod.INFINITY;

        /// <summary>
        /// Значение балансовой величины в следующем периоде.
        /// Свойство каждый раз переустанавливается при значения свойства
        /// зависимостью от активного периода
        /// </summary>
        private decimal _nextvalue = CPeriod.INFINITY;
        private decimal _nextnextvalue = CPeriod.INFINITY;

        /// <summary>
        /// Set by RecheckParent when the entered value of a computed line differs from the value
        /// recomputed by its formula.
        /// </summary>
        private bool _isWrongResulticValue;
        /// <summary>
        /// Признак того, что значение поля было изменено с правильного на дельта-значение.
        /// </summary>
        public virtual bool IsWrongResulticValue
        {
            get { return _isWrongResulticValue; }
            set
            {
                _isWrongResulticValue = value;
                OnPropertyChanged("IsWrongResulticValue");
                OnPropertyChanged("ValidStatus");
            }
        }

        /// <summary>
        /// Признак того, что ячейка была изменена и в данный момент содержит значение,
        /// отличное от показателя в базе данных.
        /// </summary>
        public virtual bool IsCellDirty { get; set; }

        /// <summary>
        /// The parent and the child list are each looked up once and then cached. They are never
        /// cleared, so values added to Period.FactorValues later are not seen.
        /// </summary>
        private CFactorValue _parentFactorValue;
        private IList<CFactorValue> _childFactorValues;

        /// <summary>
        /// Filled as a side effect of reading CorrectedValue. It describes the formula used in the
        /// last computation and stays null until then.
        /// </summary>
        public virtual string CFactorCalcInfo { get; private set; }
        public CFactorValue() { }
        
        private static readonly ILog _log = LogManager.GetLogger(typeof(CFactorValue));                

        public virtual FCode Code { get; protected internal set; }

        public virtual CPeriod Period { get; protected internal set; }

        private decimal _value { get; set; }

        public virtual decimal Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Установить значение так, как будто оно было введено с клавиатуры,
        /// то есть все производные значения пересчитаются
        /// </summary>
        public virtual void SetValueWithRecheckParent(decimal value)
        {
            // Value must be stored first, because both checks in RecheckParent compare against the
            // new value.
            Value = value;
            RecheckParent();
        }

        /// <summary>
        /// Если присутствует расхождение по результату
        /// 1) помечаем текущую ячейку как неправильную (если эта строка, не является исключительной, которые никогда не проверяются)
        /// 2) помечаем ячеку родителя, как неправильную (если родитель не исключительный)
        /// </summary>
        private void RecheckParent()
        {
            var parentFactorValue = GetParentFactorValue();
            // Only lines that have children are flagged. A leaf has nothing to recompute from, so
            // its flag is left as it was.
            if (GetChildFactorValues().Count != 0)
                IsWrongResulticValue = CorrectedValue != Value;

            // The parent is rechecked because its sum includes this line's new Value. Only the
            // direct parent is rechecked; totals higher up keep their flag until one of their own
            // children is set.
            if (parentFactorValue != null)
                parentFactorValue.IsWrongResulticValue = parentFactorValue.Value != parentFactorValue.CorrectedValue;
        }

        /// <summary>
        /// Вычисление корректного значения коэффициента
        /// </summary>
        private decimal GetCorrectFactorValue()
        {
            // Lines listed here have fixed formulas over specific codes. Every other code is the
            // sum of its children, which is 0 when it has none.
            switch (Code)
            {
                case FCode.b1300: return РассчитатьИтогоПоРазделу3();
                case FCode.r2100: return РассчитатьВаловуюПрибыль();
                case FCode.r2200: return РассчитатьПрибыльУбытокОтПродаж();
                case FCode.r2300: return РассчитатьПрибыльУбытокДоНалогооблажения();
                case FCode.r2400: return РассчитатьЧистуюПрибыль();
                case FCode.r2500: return РассчитатьСовокупныйФинансовыйРезультатПериода();
                default: return РассчитатьСуммарныйРезультат();
            }
        }

        /// <summary>
        /// стр. 2100 отч.ф.2 = стр. 2110 - стр. 2120
        /// </summary>   
        private decimal РассчитатьВаловуюПрибыль()
        {
            CFactorCalcInfo = "стр.2110 - стр.2120";

            // Example: 2110 = 500 and 2120 = 300 give 2100 = 200.
            return Period[FCode.r2110] - Period[FCode.r2120];
        }

        /// <summary>
        /// стр. 2200 отч. ф. 2 = стр. 2100 — стр. 2210 — стр. 2220
        /// </summary>
        private decimal РассчитатьПрибыльУбытокОтПродаж()
        {
            CFactorCalcInfo = string.Format("стр.2100 - стр.2210 - стр.2220");

            return Period[FCode.r2100] - Period[FCode.r2210] - Period[FCode.r2220];
        }

        /// <summary>
        /// стр. 2300 отч. ф. 2 = стр. 2200 + стр. 2310 + стр. 2320 — — стр. 2330 + стр. 2340 — стр. 2350
        /// </summary>
        private decimal РассчитатьПрибыльУбытокДоНалогооблажения()
        {
            CFactorCalcInfo = string.Format("стр.2200 + стр.2310 + стр.2320 - стр.2330 + стр.2340 - стр.2350");

            return Period[FCode.r2200] + Period[FCode.r2310] + Period[FCode.r2320] - Period[FCode.r2330] + Period[FCode.r2340] - Period[FCode.r2350];
        }

        /// <summary>
        /// стр. 1300 отч. ф. 1 = стр. 1310 + стр. 1340 + стр. 1350 + стр. 1360 + стр. 1370 — стр. 1320
        /// </summary>
        private decimal РассчитатьИтогоПоРазделу3()
        {
            if (Code == FCode.b1600
                || Code == FCode.b1700)
                CFactorCalcInfo = string.Format("Cумма значений всех cтрок баланса в разделе \n «{0}» - стр.1320", SecondLevel);
            else
                CFactorCalcInfo = string.Format("Cумма значений всех cтрок баланса в разделе \n «{0}» - стр.1320", ThirdLevel);

            // Example: 1310 = 10, 1340 = 5, 1350 = 0, 1360 = 2, 1370 = 20 and 1320 = 3 give 1300 =
            // 34.
            return Period[FCode.b1310] + Period[FCode.b1340] + Period[FCode.b1350] + Period[FCode.b1360] + Period[FCode.b1370] - Period[FCode.b1320];
        }

        /// <summary>
        /// стр. 2400 отч.ф.2 = стр. 2300 — стр. 2410 +(–) стр. 2430 +(–) стр. 2450 — стр. 2460
        /// </summary>
        private decimal РассчитатьЧистуюПрибыль()
        {
            // This follows the period's own IsFullBalance flag, as FindFactorInfo does. In the
            // short form, net profit is built from revenue and expense lines directly, without
            // 2300.
            if (Period.IsFullBalance)
            {
                CFactorCalcInfo = string.Format("стр.2300 - стр.2410 +(-) стр.2430 +(-) стр.2450 - стр.2460");
                return Period[FCode.r2300] - Period[FCode.r2410] + Period[FCode.r2430] + Period[FCode.r2450] - Period[FCode.r2460];
            }
            else
            {
                CFactorCalcInfo = string.Format("стр.2110 + стр.2340 - стр.2120 - стр. 2350 - стр.2410 - стр.2330");
                return Period[FCode.r2110] + Period[FCode.r2340] - Period[FCode.r2120] - Period[FCode.r2350] - Period[FCode.r2410] - Period[FCode.r2330];
            }
        }

        /// <summary>
        /// стр. 2500 отч.ф.2 = стр. 2400 +(–) стр. 2510 +(–) стр. 2520 
        /// </summary>
        private decimal РассчитатьСовокупныйФинансовыйРезультатПериода()
        {
            CFactorCalcInfo = string.Format("стр.2400 +(-) стр.2510 +(-) стр.2520 ");
            // 2510 and 2520 are also added as stored. Example: 2400 = 100, 2510 = -30 and 2520 = 5
            // give 2500 = 75.
            return Period[FCode.r2400] + Period[FCode.r2510] + Period[FCode.r2520];
        }

        /// <summary>
        /// Балансовая величина по разделам = сумма дочерних балансовых величин
        /// Результирующая величина по разделам = сумма дочерних результирующих величин
        /// </summary>    
        private decimal РассчитатьСуммарныйРезультат()
        {
            if (Code == FCode.b1600
                || Code == FCode.b1700)
                CFactorCalcInfo = string.Format("Cумма значений всех cтрок баланса в разделе \n «{0}»", SecondLevel);
            else
                CFactorCalcInfo = string.Format("Cумма значений всех cтрок баланса в разделе \n «{0}»", ThirdLevel);

            // This sums the children's entered Value, not their CorrectedValue. A child whose own
            // total disagrees passes its entered figure up unchanged.
            return GetChildFactorValues().Sum(child => child.Value);
        }

        /// <summary>
        /// Возвращает родительское свойство FactorValue
        /// </summary>
        /// <returns>Родительское свойство</returns>
        public virtual CFactorValue GetParentFactorValue()
        {
            // Returns null when the parent code has no value in this period. The key check runs
            // again on every call, even after the parent has been cached.
            if (FactorInfo == null || !Period.FactorValues.ContainsKey(FactorInfo.ParentCode))
                return null;

            return _parentFactorValue ?? (_parentFactorValue = Period.FactorValues[FactorInfo.ParentCode]);
        }

        /// <summary>
        /// Получить все дочернии свойства
        /// </summary>
        public virtual IList<CFactorValue> GetChildFactorValues()
        {
            // Children are the values in the same period whose FactorInfo names this code as
            // parent. Values with no resolvable FactorInfo are skipped.
            return _childFactorValues ??
                    (_childFactorValues = (from p in Period.FactorValues
                                           where p.Value.FactorInfo != null && p.Value.FactorInfo.ParentCode == Code
                                           select p.Value).ToList());
        }
        
        private CFactorInfo _factorInfo;
        /// <summary>
        /// Информация о свойстве FactorValue
        /// </summary>
        public virtual CFactorInfo FactorInfo
        {
            get
            {
                // If the code is in none of the tables, the field stays null and the lookup is
                // repeated on every read.
                if (_factorInfo == null)
                    FindFactorInfo();

                return _factorInfo;
            }
        }
        
        /// <summary>
        /// Ограничение на используемоем значение
        /// </summary>
        public virtual bool ValidStatus { get { return !IsWrongResulticValue; } set { IsWrongResulticValue = !value; } }

        public virtual string InfoName { get { return FactorInfo.Name; } }

        public virtual string InfoShortCode { get { return FactorInfo.ShortCode; } }

        public virtual string FirstLevel { get { return FactorInfo.FirstLevelName; } }

        public virtual string SecondLevel { get { return FactorInfo.SecondLevelName; } }

        public virtual string ThirdLevel { get { return FactorInfo.ThirdLevelName; } }
        /// <summary>
        /// Значение балансовой величины в предыдущем периоде.
        /// Свойство каждый раз переустанавливается при значения свойства
        /// зависимостью от активного периода
        /// </summary>
        public virtual decimal PrevPrevValue { get { if (_prevprevvalue == CPeriod.INFINITY) FillPrevNextValue(); return _prevprevvalue; } set { _prevprevvalue = value; } }

        /// <summary>
        /// Значение балансовой величины в предыдущем периоде.
        /// Свойство каждый раз переустанавливается при значения свойства
        /// зависимостью от активного периода
        /// </summary>
        public virtual decimal PrevValue { get { if (_prevvalue == CPeriod.INFINITY) FillPrevNextValue(); return _prevvalue; } set { _prevvalue = value; } }

        /// <summary>
        /// Значение балансовой величины в следующем периоде.
        /// Свойство каждый раз переустанавливается при значения свойства
        /// зависимостью от активного периода
        /// </summary>
        public virtual decimal NextValue { get { if (_nextvalue == CPeriod.INFINITY) FillPrevNextValue(); return _nextvalue; } set { _nextvalue = value; } }
        /// <summary>
        /// Each getter refills all four neighbours together. Setting any of them to INFINITY
        /// therefore overwrites the other three on the next read, including values set by hand.
        /// </summary>
        public virtual decimal NextNextValue { get { if (_nextnextvalue == CPeriod.INFINITY) FillPrevNextValue(); return _nextnextvalue; } set { _nextnextvalue = value; } }

        /// <summary>
        /// Устанавить информацию о показателе
        /// </summary>
        public virtual void SetFactorInfo(CPeriod period, CFactorInfo factorinfo)
        {
            // Assigning the info directly skips the table lookup in FindFactorInfo. Code is taken
            // from the same info, so the two cannot disagree.
            Period = period;
            _factorInfo = factorinfo;
            Code = factorinfo.Code;
        }

        /// <summary>
        /// Метод находит информацию о FactorInfo
        /// </summary>
        private void FindFactorInfo()
        {
            // Tables are searched in the order balance, result, additional, and the first match
            // wins. The full or short set is chosen by the debtor's balance option (full when it
            // has none).
            if (Period.IsFullBalance)
            {
                if (CFactorInfo.BalanceValues.Keys.Contains(Code))
                {
                    _factorInfo = CFactorInfo.BalanceValues[Code];
                    return;
                }
                if (CFactorInfo.ResultValues.Keys.Contains(Code))
                {
                    _factorInfo = CFactorInfo.ResultValues[Code];
                    return;
                }
                if (CFactorInfo.AdditionalValues.Keys.Contains(Code))
                {
                    _factorInfo = CFactorInfo.AdditionalValues[Code];
                    return;
                }
            }
            else
            {
                if (CFactorInfo.UBalanceValues.Keys.Contains(Code))
                {
                    _factorInfo = CFactorInfo.UBalanceValues[Code];
                    return;
                }
                if (CFactorInfo.UResultValues.Keys.Contains(Code))
                {
                    _factorInfo = CFactorInfo.UResultValues[Code];
                    return;
                }
                if (CFactorInfo.UAdditionalValues.Keys.Contains(Code))
                {
                    _factorInfo = CFactorInfo.UAdditionalValues[Code];
                    return;
                }
            }
        }

        private void FillPrevNextValue()
        {
            // A neighbour that does not exist counts as 0. A line with an empty short code always
            // gets 0 for all four neighbours.
            _prevprevvalue = InfoShortCode == string.Empty || Period.Prev == null || Period.Prev.Prev == null ? 0.0M : Period.Prev.Prev[Code];
            _prevvalue = InfoShortCode == string.Empty || Period.Prev == null ? 0.0M : Period.Prev[Code];
            _nextvalue = InfoShortCode == string.Empty || Period.Next == null ? 0.0M : Period.Next[Code];
            _nextnextvalue = InfoShortCode == string.Empty || Period.Next == null || Period.Next.Next == null ? 0.0M : Period.Next.Next[Code];
        }
    }
}
