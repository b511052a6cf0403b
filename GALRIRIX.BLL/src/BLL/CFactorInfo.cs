/*
 * Builds the catalogue of report form rows for the full and simplified forms and classifies each
 * row by its numeric code. The static constructor passes every entry of NamesOfBalances through
 * Create. Create derives the three hierarchy levels and the parent total from the code alone. The
 * constructor then splits each list into dictionaries by first level. All collections are filled
 * before any static member can be read, and their private setters keep outside code from replacing
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.ReportGeneration.Domain;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Описание строки формы отчетности (баланс, отчет о финансовых результатах, прочие показатели):
    /// код, родительская строка (итог, в который она входит), наименование и разделы формы.
    /// Наименования строк берутся из NamesOfBalances, полная и упрощенная формы описаны отдельно.
    /// </summary>
    public class CFactorInfo
    {
        public FCode Code { get; private set; }

        /// <summary>
        /// Строка-итог, в которую входит эта строка; bNone/rNone/aNone - строка ни в какой итог не входит
        /// </summary>
        public FCode ParentCode { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Код строки в форме (например, "1110")
        /// </summary>
        public string ShortCode { get; private set; }

        public FHierarchy FirstLevel { get; private set; }
        public FHierarchy SecondLevel { get; private set; }
        public FHierarchy ThirdLevel { get; private set; }

        public string FirstLevelName { get { return Formatters.FormatEnum(FirstLevel); } }
        public string SecondLevelName { get { return Formatters.FormatEnum(SecondLevel); } }
        public string ThirdLevelName { get { return Formatters.FormatEnum(ThirdLevel); } }

        public static Dictionary<FCode, CFactorInfo> BalanceValues { get; private set; }
        public static Dictionary<FCode, CFactorInfo> ResultValues { get; private set; }
        public static Dictionary<FCode, CFactorInfo> AdditionalValues { get; private set; }
        public static Dictionary<FCode, CFactorInfo> UBalanceValues { get; private set; }
        public static Dictionary<FCode, CFactorInfo> UResultValues { get; private set; }
        public static Dictionary<FCode, CFactorInfo> UAdditionalValues { get; private set; }

        /// <summary>
        /// Все строки полной (AllFactorsInfo) и упрощенной (AllUFactorInfo) форм в порядке формы
        /// </summary>
        public static List<CFactorInfo> AllFactorsInfo { get; private set; }
        public static List<CFactorInfo> AllUFactorInfo { get; private set; }

        private static Dictionary<string, string> _factorNames;
        /// <summary>
        /// Наименования коэффициентов по имени свойства CPeriod (ключи выводов FinAnalysisOutputs)
        /// </summary>
        public static Dictionary<string, string> FactorNames
        {
            // Built on first read from CPeriod.ComplexFactors and cached in _factorNames;
            // ToDictionary throws if two factors share a Property.
            get { return _factorNames ?? (_factorNames = CPeriod.ComplexFactors.ToDictionary(f => f.Property, f => f.Name)); }
        }

        /// <summary>
        /// Static field initializers run before this body, so ResultParents is already filled when
        /// Create uses it.
        /// </summary>
        static CFactorInfo()
        {
            // Each list keeps the order of its source names; the dictionaries below are built from
            // these lists, so these statements must come first.
            AllFactorsInfo = NamesOfBalances.NamesOfFull.Select(n => Create(n.Key, n.Value, false)).ToList();
            AllUFactorInfo = NamesOfBalances.NamesOfSimplified.Select(n => Create(n.Key, n.Value, true)).ToList();

            BalanceValues = Select(AllFactorsInfo, FHierarchy.Balance);
            ResultValues = Select(AllFactorsInfo, FHierarchy.FinResults);
            AdditionalValues = Select(AllFactorsInfo, FHierarchy.Addict);
            UBalanceValues = Select(AllUFactorInfo, FHierarchy.Balance);
            UResultValues = Select(AllUFactorInfo, FHierarchy.FinResults);
            UAdditionalValues = Select(AllUFactorInfo, FHierarchy.Addict);
        }

        /// <summary>
        /// Keyed by Code; ToDictionary throws if two rows of the same first level share a code.
        /// </summary>
        private static Dictionary<FCode, CFactorInfo> Select(List<CFactorInfo> infos, FHierarchy firstLevel)
        {
            return infos.Where(i => i.FirstLevel == firstLevel).ToDictionary(i => i.Code);
        }

        // Итоги отчета о финансовых результатах (полная форма): строка -> итог, в который она входит
        private static readonly Dictionary<int, int> ResultParents = new Dictionary<int, int>
        {
            { 2110, 2100 }, { 2120, 2100 },
            { 2100, 2200 }, { 2210, 2200 }, { 2220, 2200 },
            { 2200, 2300 }, { 2310, 2300 }, { 2320, 2300 }, { 2330, 2300 }, { 2340, 2300 }, { 2350, 2300 },
            { 2300, 2400 }, { 2410, 2400 }, { 2430, 2400 }, { 2450, 2400 }, { 2460, 2400 },
            { 2400, 2500 }, { 2510, 2500 }, { 2520, 2500 }
        };

        /// <summary>
        /// Only numeric ranges decide the classification: below 2000 is balance, below 3000 is
        /// financial results, and the rest are additional indicators.
        /// </summary>
        private static CFactorInfo Create(int code, string name, bool simplified)
        {
            var info = new CFactorInfo { Code = (FCode)code, Name = name, ShortCode = code.ToString() };
            // Hundreds group of the code, e.g. 1150 gives 11 and 1600 gives 16.
            int group = code / 100;
            if (code < 2000)
            {
                info.FirstLevel = FHierarchy.Balance;
                // Codes below 1300 and the group 16 total are assets; every other balance row is a
                // liability, so 1700 lands on the liability side.
                info.SecondLevel = code < 1300 || group == 16 ? FHierarchy.Asset : FHierarchy.Pass;
                info.ThirdLevel = group == 11 ? FHierarchy.aSectionI : group == 12 ? FHierarchy.aSectionII : group == 16 ? FHierarchy.balanceAI
                    : group == 13 ? FHierarchy.pSectionI : group == 14 ? FHierarchy.pSectionII : group == 15 ? FHierarchy.pSectionIII : FHierarchy.balanceAII;
                // Groups 16 and 17 are the top totals and get bNone. In the simplified form, or
                // for a section total such as 1100, the parent is b1600 below 1300 and b1700
                // otherwise. A full-form detail row such as 1150 goes to its own section total,
                // the FCode with value 1100.
                if (group == 16 || group == 17)
                    info.ParentCode = FCode.bNone;
                else if (simplified || code % 100 == 0)
                    info.ParentCode = code < 1300 ? FCode.b1600 : FCode.b1700;
                else
                    info.ParentCode = (FCode)(group * 100);
            }
            else if (code < 3000)
            {
                info.FirstLevel = FHierarchy.FinResults;
                // Simplified rows share one section; full rows below 2500 are section I, and 2500
                // and above are section II.
                info.SecondLevel = info.ThirdLevel = simplified ? FHierarchy.fSectionU : code < 2500 ? FHierarchy.fSectionI : FHierarchy.fSectionII;
                int parent;
                // In the simplified form every row rolls into r2400 except 2400 itself, which gets
                // rNone. In the full form the parent comes from ResultParents: 2110 goes to 2100,
                // 2100 goes to 2200, and a code absent from the keys, such as 2500, gets rNone.
                if (simplified)
                    info.ParentCode = code == 2400 ? FCode.rNone : FCode.r2400;
                else
                    info.ParentCode = ResultParents.TryGetValue(code, out parent) ? (FCode)parent : FCode.rNone;
            }
            else
            {
                // Codes 3000 and above all fall in one section and never have a parent.
                info.FirstLevel = FHierarchy.Addict;
                info.SecondLevel = info.ThirdLevel = FHierarchy.addctSetctionI;
                info.ParentCode = FCode.aNone;
            }
            return info;
        }
    }
}
