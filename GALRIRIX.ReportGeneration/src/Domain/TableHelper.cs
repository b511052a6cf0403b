using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GALRIRIX.ReportGeneration.Domain
{
    static class TableHelper
    {
        /// <summary>
        /// These are the RTF bold on and off control words around the {0} placeholder.
        /// </summary>
        public const String BoldFormat = @"\b{0}\b0";

        private static String GetFormattedName(String format, string name)
        {
            // A null or empty format returns the name unchanged. Otherwise the format may use
            // braces only for the {0} placeholder, or String.Format throws.
            if (!String.IsNullOrEmpty(format))
            {
                return String.Format(format, name);
            }

            return name;
        }

        public static KeyValuePair<int, string> GetCodeAndNameOfFullPair(int code, String format="")
        {
            return new KeyValuePair<int, string>(code, GetFormattedName(format, NamesOfBalances.GetNameForFull(code)));
        }

        public static KeyValuePair<int, string> GetCodeAndNameOfSimplifiedPair(int code, String format="")
        {
            return new KeyValuePair<int, string>(code, GetFormattedName(format, NamesOfBalances.GetNameForSimplified(code)));
        }
    }

    /// <summary>
    /// Построить таблицу БУХБАЛАНС - АКТИВ
    /// </summary>
    public class AssetsTable : IJsonTableSource
    {
        private static AssetsTable _Instance = null;

        /// <summary>
        /// Объект, хранящий состояние и т.д.
        /// </summary>
        public static AssetsTable Instance
        {
            get
            {
                // The instance is created on first access and reused afterwards.
                return _Instance ?? (_Instance = new AssetsTable());
            }
        }

        /// <summary>
        /// поле, которое хранит код 16.00 баланса( a agregated row, a balnce product.
        /// It is sum of non-current and current assets)
        /// </summary>
        private static int balanceCode = 1600;
        /// <summary>
        /// поле, которое хранит код 11.00 ( a agregate row - итоги по 1110, 1120, ... , 1190)
        /// </summary>
        private static int totalNonCurrent = 1100;
        /// <summary>
        /// поле, которое хранит код 12.00 ( a agregate row - итоги по 1210, 1220, ... ,  1260)
        /// </summary>
        private static int totalCurrent = 1200;

        /// <summary>
        /// коды и название - Бухгалтерский баланс (код формы по ОКУД - 0710001) - АКТИВ
        /// </summary>
        private KeyValuePair<int, string>[] codesOfFull = new KeyValuePair<int, string>[]
        {
            new KeyValuePair<int, string>(totalNonCurrent, @"\bВнеоборотные активы\b0"),
            TableHelper.GetCodeAndNameOfFullPair(1110), 
            TableHelper.GetCodeAndNameOfFullPair(1120), 
            TableHelper.GetCodeAndNameOfFullPair(1130), 
            TableHelper.GetCodeAndNameOfFullPair(1140), 
            TableHelper.GetCodeAndNameOfFullPair(1150), 
            new KeyValuePair<int, string>(1160, @"Доходные вложения в материальные ценности"),
            TableHelper.GetCodeAndNameOfFullPair(1170),
            TableHelper.GetCodeAndNameOfFullPair(1180),
            TableHelper.GetCodeAndNameOfFullPair(1190), 

            new KeyValuePair<int, string>(totalCurrent, @"\bОборотные активы\b0"),
            TableHelper.GetCodeAndNameOfFullPair(1210),
            TableHelper.GetCodeAndNameOfFullPair(1220),
            TableHelper.GetCodeAndNameOfFullPair(1230),
            TableHelper.GetCodeAndNameOfFullPair(1240), 
            TableHelper.GetCodeAndNameOfFullPair(1250), 
            TableHelper.GetCodeAndNameOfFullPair(1260),
            
            TableHelper.GetCodeAndNameOfFullPair(balanceCode, @"\b{0}\b0")
        };


        /// <summary>
        /// коды  и название - Упрошненный Баланс - АКТИВ
        /// </summary>
        private KeyValuePair<int, string>[] codesOfSimplified = new KeyValuePair<int, string>[]
        {
            TableHelper.GetCodeAndNameOfSimplifiedPair(1150),
            TableHelper.GetCodeAndNameOfSimplifiedPair(1110),
            TableHelper.GetCodeAndNameOfSimplifiedPair(1210),
            TableHelper.GetCodeAndNameOfSimplifiedPair(1250),
            TableHelper.GetCodeAndNameOfSimplifiedPair(1230),
            //баланс итого
            TableHelper.GetCodeAndNameOfSimplifiedPair(balanceCode),
        };

        /// <summary>
        /// Возвращаем соотв. название, если IsSimplifieg == false, вернем codesOfFull, иначе codesOfSimplified
        /// </summary>
        /// <param name="IsSimplified"></param>
        /// <returns></returns>
        private KeyValuePair<int, string>[] GetCodes(Boolean IsSimplified)
        {
            // The returned array fixes the row order: each section total comes before its detail
            // rows, and the balance total 1600 comes last. IsSimplified picks the code set, while
            // props.TypeTable picks the layout.
            if (!IsSimplified)
            {
                return codesOfFull;
            }

            return codesOfSimplified;
        }

        /// <summary>
        /// Построить таблицу по сводному бух.баланcу (т.е. по balances) и вернуть построенную таблицу.
        /// Итоговые коды (1600, 1100, 1200) не учитываются при подсчете суммы для удельного веса.
        /// На основании входных параметров balances, props и IsSimplified формируется и возвращается табличка
        /// </summary>
        /// <param name="balances">данные для формировния таблички</param>
        /// <param name="props">передаваемые пользователем параметры, которые будут управлять процессом построения таблички и ее внешним видом</param>
        /// <param name="IsSimplified">флаг - признак - полный или упрощенный бух.баланс (если стоит - упрощ.)</param>
        /// <returns></returns>
        public JsonTable ToJsonTable(IList<PrimaryBalanse> balances, TableOfBalance props, Boolean IsSimplified)
        {                        
            // These total codes are kept out of the denominator so that details are not counted
            // twice. With only 1110 = 100, 1150 = 300 and 1600 = 400 present, the denominator is
            // 400. That gives shares of 25.00 and 75.00, and the 1600 row reads 100.00.
            int[] codesSumm = { balanceCode, totalNonCurrent, totalCurrent };

            var valueType = props.TypeTable;
            //здесь в зависимости  от признака IsSimplified определяем
            //какие коды будем искать в балансе, ну и далее
            //отрабатывает оператор switch
            {
                switch (valueType)
                {
                    case TypeTable.Simplified:
                        // This is the grid layout, and the empty total name means no total row is
                        // appended.
                        return TableHelpers.BuildTable(TableHelpers.CalculateWeight(
                            new[] { GetCodes(IsSimplified) },
                            balances, codesSumm, ""), props);

                    case TypeTable.Detailed:
                        // This is the nested layout, with one small table of dates and values per
                        // row.
                        return TableHelpers.BuildTable(TableHelpers.CalculateWeight(
                            new[] { GetCodes(IsSimplified) },
                            balances, codesSumm, ""), new List<String>{ "Дата", "Значение (уд. вес, %)" });
                }

                // Any other TypeTable value yields no table.
                return null;
            }
        }





    }

    public class SourcesCapitalTable : IJsonTableSource
    {
        private static SourcesCapitalTable _instance;

        public static SourcesCapitalTable Instance
        {
            get
            {
                return _instance ?? (_instance = new SourcesCapitalTable());
            }
        }

        public JsonTable ToJsonTable(IList<PrimaryBalanse> primaryBalances, TableOfBalance props, Boolean IsSimplified)
        {
            // Капитал и резервы (1300)
            // Долгосрочные обязательства (1400)
            // Краткосрочные обязательства (1500)

            // Строки баланса 1400 и 1500 для заемного капитала

            var result = new Dictionary<String, IDictionary<DateTime, decimal>>();

            // First throws when no balance carries code 1300, because codes without data are left
            // out of the dictionary.
            var capitalOwned = TableHelpers.GetBalancesByCodes<decimal>(
                new[] { new KeyValuePair<int, string>(1300, String.Empty) },
                primaryBalances)
                .First().Value;

            var creditedBalances = TableHelpers.GetBalancesByCodes<decimal>(
                new[] { new KeyValuePair<int, string>(1400, String.Empty), new KeyValuePair<int, string>(1500, String.Empty) },
                primaryBalances);

            // ElementAt(1) needs both 1400 and 1500 to be present. The two are only added
            // together, so their order in the dictionary does not matter.
            var capitalCredited = TableHelpers.SumPeriods(new[] { creditedBalances.ElementAt(0).Value, creditedBalances.ElementAt(1).Value });

            var total = TableHelpers.GetBalancesByCodes<decimal>(
                new[] { new KeyValuePair<int, string>(1700, String.Empty) },
                primaryBalances)
                .First().Value;

            result.Add("Собственный капитал", capitalOwned);
            result.Add("Заемный капитал", capitalCredited);
            result.Add("ВСЕГО", total);


            var valueType = props.TypeTable;
            switch (valueType)
            {
                case TypeTable.Simplified:
                    // This shows amounts only, without shares, and negative values get the
                    // non-breaking hyphen.
                    return TableHelpers.BuildTable(result.Select(b => new TableHelpers.BuildTableData<decimal>(b.Key, b.Value)).ToList(), props);

                case TypeTable.Detailed:
                    // T is decimal here, so each inner cell is right-aligned with two decimals.
                    return TableHelpers.BuildTable(result.Select(b => new TableHelpers.BuildTableData<decimal>(b.Key, b.Value)).ToList(),
                        new List<String> { "Отчётная дата", "Значение" });
            }

            return null;
        }

    }

    public class FixedAssetsTable : IJsonTableSource
    {
        private static FixedAssetsTable _instance;
        public static FixedAssetsTable Instance
        {
            get
            {
                return _instance ?? (_instance = new FixedAssetsTable());
            }
        }


        public JsonTable ToJsonTable(IList<PrimaryBalanse> primaryBalances, TableOfBalance props, Boolean IsSimplified)
        {
            switch (props.TypeTable)
            {
                case TypeTable.Simplified:
                    // No codes are ignored here. Each row's share is taken from the sum of all
                    // three codes per date, and the bold ВСЕГО row shows that sum with shares
                    // adding up to about 100.
                    return TableHelpers.BuildTable(
                        TableHelpers.CalculateWeight(new [] {
                            codes
                        }, primaryBalances, null, @"\bВСЕГО\b0"),
                        props
                    );

                case TypeTable.Detailed:
                    return TableHelpers.BuildTable(
                        TableHelpers.CalculateWeight(new[] {
                            codes
                        }, primaryBalances, null, @"\bВСЕГО\b0"),
                        new List<String>{"Баланс. стоим. на", "Значение (уд. вес, %)"}
                    );
            }

            return null;
        }


        /// <summary>
        /// Rows appear in this order. Pairs from GetCodeAndNameOfFullPair wrap the looked-up name
        /// in the bold format.
        /// </summary>
        private KeyValuePair<int, string>[] codes = new KeyValuePair<int, string>[]
        {
            new KeyValuePair<int, string>(1150, @"\bОсновные средства\b0"), TableHelper.GetCodeAndNameOfFullPair(1160, @"\b{0}\b0"),
            TableHelper.GetCodeAndNameOfFullPair(1120, @"\b{0}\b0")
        };
    }
}
