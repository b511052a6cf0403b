using System.Collections.Generic;
using System.Linq;

namespace GALRIRIX.BLL
{
    public class СFinAnalyzer
    {
        /// <summary>
        /// Все периоды
        /// </summary>
        public IList<CPeriod> Periods { get; protected set; }

        public CPeriod FirstPeriod { get; private set; }

        public CPeriod LastPeriod { get; private set; }

        /// <summary>
        /// Конструктор финансового анализатора
        /// </summary>
        /// <param name="periods">Список периодов</param>
        public СFinAnalyzer(IList<CPeriod> periods)
        {
            Periods = periods;

            // Both are null when the list is empty. With a single period they are the same object,
            // so every deviation is zero.
            FirstPeriod = Periods.OrderBy(p => p.Date).FirstOrDefault();
            LastPeriod = Periods.OrderByDescending(p => p.Date).FirstOrDefault();
        }

        /// <summary>
        /// Анализ кредиторской задолженности
        /// </summary>
        public List<AnalizStructure> GetPayablesAnaliz()
        {
            // The payables analysis appends the b1700 total row itself after the factor rows.
            return GetAnalizByFactors(FCode.b1700,CFactorInfo.AllFactorsInfo.FindAll(f => f.ThirdLevel == FHierarchy.pSectionIII), true);

        }

        /// <summary>
        /// Анализ себестоимости продаж
        /// </summary>
        public List<AnalizStructure> GetProductionAnaliz()
        {
            // No total row is appended here; each share is taken against r2900.
            return GetAnalizByFactors(FCode.r2900, CFactorInfo.AllFactorsInfo.FindAll(f => f.ThirdLevel == FHierarchy.fSectionII), false);
        }

        /// <summary>
        /// Анализ финансовых и коммерческих расходов
        /// </summary>
        public List<AnalizStructure> GetFinancialAnaliz()
        {
            return new List<AnalizStructure>();
        }

        /// <summary>
        /// Анализ прибыли
        /// </summary>
        public List<AnalizStructure> GetProfitAnaliz()
        {
            return new List<AnalizStructure>();          
        }

        private List<AnalizStructure> GetAnalizByFactors(FCode codeTotal, List<CFactorInfo> factors, bool isTotalSpecial)
        {
            List<AnalizStructure> analiz = new List<AnalizStructure>();

            // особенность - для прибылей и убытков НЕТ суммарной строки
            // поэтому ее искуственно нужно получить
            foreach (CFactorInfo item in factors)
            {
                // Rows coded bNone or rNone are skipped and never appear in the result.
                if (item.Code == FCode.bNone || item.Code == FCode.rNone) continue;

                analiz.Add(new AnalizStructure(FirstPeriod, LastPeriod, item, codeTotal));
            }

            if (isTotalSpecial)
            {
                // сам тотал-ит итог
                analiz.Add(new AnalizStructure(FirstPeriod, LastPeriod, CFactorInfo.AllFactorsInfo.Find(f => f.Code == codeTotal), codeTotal));
            }

            return analiz;
        }

        /// <summary>
        /// Горизонтальный анализ основных коэффициентов
        /// </summary>
        public AnalizFactors GetAnalizFactors()
        {
            List<ComplexFactorData> list = new List<ComplexFactorData>();
            foreach (ComplexFactorInfo factor in CPeriod.ComplexFactors)
            {
                // Only the first and last periods are evaluated; periods in between do not affect
                // the result.
                list.Add(new ComplexFactorData() { ValueBegin = FirstPeriod.ComplexFactor(factor.Property), ValueEnd = LastPeriod.ComplexFactor(factor.Property), Factor = factor });
            }
            return new AnalizFactors(FirstPeriod, LastPeriod, list);
        }

        /// <summary>
        /// Возвращение параметра, относящегося к последнему периоду
        /// </summary>
        /// <param name="paramName"></param>
        public decimal GetLast(string paramName)
        {
            // Reads from the latest period by Date, not from the last item in the list.
            return LastPeriod.GetParameter(paramName);
        }
    }
}
