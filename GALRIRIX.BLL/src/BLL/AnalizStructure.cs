using System;
using System.Collections.Generic;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Этот класс указывает на состав изменений баланса, т.е. на то, изза чего изменилось значение.
    /// Этот класс формирует объекты, содержащие информацию, за какие показатели можно получить суммы и процентное соотношение,
    /// за 2 периода, и за разницу между ними.
    /// Класс нужен для анализа состава свойства Totals всех форм (cформированных или требуемых)
    /// </summary>
    public class AnalizStructure
    {
        /// <summary>
        /// Первый период
        /// </summary>
        public CPeriod FirstPeriod { get; set; }

        /// <summary>
        /// Последний период
        /// </summary>
        public CPeriod LastPeriod { get; set; }

        /// <summary>
        /// Показатель из 3-го раздела, анализируется его состав и влияние на итоговую сумму
        /// </summary>
        public CFactorInfo FactorInfo { get; set; }

        /// <summary>
        /// Показатель, от которого вычитается показатель Info
        /// </summary>
        public CFactorInfo FactorSubtract { get; set; }

        /// <summary>
        /// Показатель-Итог
        /// </summary>
        public FCode CodeTotal { get; set; }

        /// <summary>
        /// Данные на начало периода.
        /// Сумма показателя и его процентная доля от итоговой суммы.
        /// У итогового показателя процентное соотношение равно 1.
        /// </summary>
        private SumPercent _beginData;
        /// <summary>
        /// BeginData, EndData and Deviation are each computed once on first read. Later changes to
        /// the periods or factors do not refresh them.
        /// </summary>
        public SumPercent BeginData
        {
            get
            {
                if (_beginData == null)
                {
                    _beginData = GetData(true);
                }
                return _beginData;
            }
        }

        /// <summary>
        /// Данные на конец периода.
        /// Сумма показателя и его процентная доля от итоговой суммы.
        /// У итогового показателя процентное соотношение равно 1.
        /// </summary>
        private SumPercent _endData; 
        public SumPercent EndData
        {
            get
            {
                if (_endData == null)
                {
                    _endData = GetData(false);
                }
                return _endData;
            }
        }

        /// <summary>
        /// Сколько изменился показатель за отчетный период в сумме и в процентах.
        /// </summary>
        private SumPercent _deviation;
        public SumPercent Deviation
        {
            get
            {
                
                if (_deviation == null)
                {
                    CalcDeviation();
                }
                return _deviation;
            }
        }

        public string CmplxFactorName { get; set; }

        /// <summary>
        /// The total row compares its own code with CodeTotal. Percent is not computed for it and
        /// keeps its default.
        /// </summary>
        private bool IsTotal { get { return FactorInfo.Code == CodeTotal; } }

        public AnalizStructure(CPeriod first, CPeriod last, CFactorInfo factorinfo, FCode codetotal)
            : this(first, last, factorinfo, (CFactorInfo)null, codetotal, String.Empty)
        {
        }

        public AnalizStructure(CPeriod first, CPeriod last, CFactorInfo factorinfo, CFactorInfo factorsubtract, FCode codetotal)
            : this(first, last, factorinfo, factorsubtract, codetotal, String.Empty)
        {
        }

        public AnalizStructure(CPeriod first, CPeriod last, CFactorInfo factorinfo, String cmplxfactorname, FCode codetotal)
            : this(first, last, factorinfo, (CFactorInfo)null, codetotal, cmplxfactorname)
        {

        }

        public AnalizStructure(CPeriod first, CPeriod last, CFactorInfo factorinfo, CFactorInfo factorsubtract, FCode codetotal, String cmplxfactorname)
        {
            FirstPeriod = first;
            LastPeriod = last;
            FactorInfo = factorinfo;
            FactorSubtract = factorsubtract;
            CodeTotal = codetotal;
            CmplxFactorName = cmplxfactorname;
        }

        private SumPercent GetData(bool isBegin)
        {
            SumPercent sp = new SumPercent();
            CPeriod period = isBegin ? FirstPeriod : LastPeriod;
            decimal info;
            // A non-empty complex factor name takes precedence over FactorInfo and FactorSubtract.
            // The constructors without a name pass String.Empty.
            if (CmplxFactorName != String.Empty)
            {
                info = period.ComplexFactor(CmplxFactorName);
            }
            else
            {
                // Example: a factor of 120 with a subtracted factor of 20 gives 100.
                info = FactorSubtract == null ? period[FactorInfo.Code] : period[FactorInfo.Code] - period[FactorSubtract.Code];
            }

            sp.Sum = info;
            if (!IsTotal)
            {
                // The share is taken against the total line of the same period. The numerator is
                // scaled by 100 so the share is in percent.
                sp.Percent = CPeriod.SD(info * 100.0M, period[CodeTotal]);
            }
            return sp;
        }

        private void CalcDeviation()
        {
            _deviation = new SumPercent();
            // The change is end minus begin, and its relative size is measured against the
            // beginning sum. Reading EndData and BeginData here triggers their computation if it
            // has not run yet.
            _deviation.Sum = EndData.Sum - BeginData.Sum;
            _deviation.Percent = CPeriod.SD(_deviation.Sum * 100.0M, BeginData.Sum);
        }
    }

    /// <summary>
    /// Сумма и процентная доля от всей суммы
    /// </summary>
    public class SumPercent
    {
        /// <summary>
        /// Сумма
        /// </summary>
        public decimal Sum { get; set; }
        
        /// <summary>
        /// Процентная доля от всей суммы
        /// </summary>
        public decimal Percent { get; set; }
    }

    /// <summary>
    /// Holds one complex factor's values at the first and last periods of the analysis.
    /// </summary>
    public class ComplexFactorData
    {
        /// <summary>
        /// Показатель, который участвует в расчетах
        /// </summary>
        public ComplexFactorInfo Factor { get; set; }

        /// <summary>
        /// Его значение на начало периода
        /// </summary>
        public decimal ValueBegin { get; set; }

        /// <summary>
        /// Его значение на конец периода
        /// </summary>
        public decimal ValueEnd { get; set; }

        /// <summary>
        /// Разница между значениями в абсолютном значении. Экспериментально
        /// выявлено, что рассчитанные значения много отличаются от расчитанных через AnalizStructure.
        /// Поэтому, имеется 2 разности
        /// </summary>
        public decimal Difference { get { return CPeriod.SM(ValueEnd, ValueBegin); } }
    }

    public class AnalizFactors
    {
        /// <summary>
        /// Горизонтальный анализ основных показателей начало
        /// </summary>
        public CPeriod FirstPeriod { get; private set; }

        /// <summary>
        /// Горизонтальный анализ основных показателей конец
        /// </summary>
        public CPeriod LastPeriod { get; private set; }

        /// <summary>
        /// Список основных показателей
        /// </summary>
        public List<ComplexFactorData> ComplexFactors { get; private set; }

        public AnalizFactors(CPeriod first, CPeriod last, List<ComplexFactorData> factors)
        {
            FirstPeriod = first;
            LastPeriod = last;
            ComplexFactors = factors;
        }
    }
}
