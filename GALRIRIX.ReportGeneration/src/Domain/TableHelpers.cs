using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace GALRIRIX.ReportGeneration.Domain
{
    /// <summary>
    /// Вспомогательный класс для формирования описания таблиц
    /// </summary>
    public static class TableHelpers
    {
        /// <summary>
        /// Cells equal to exactly this value count as empty in ValueIsEmpty, the same as zero. The
        /// check compares doubles for exact equality.
        /// </summary>
        private const Double INFINITY = 999999.99D;

        /// <summary>
        /// Найти в КОЛЛЕКЦИИ КОДОВ, переданных в качестве параметра элемент с КОДОМ параметра code
        /// Как только найден, поиск прекращается и возвращается, если найден, то найденный элемент, а выходной параметр содержит порядковый номер найденного элемсента
        /// В случае, если ничего не найдено на выход возвращается NULL, а параметр pos равен -1
        /// </summary>
        /// <param name="codes">Коллекция ПАР код - название</param>
        /// <param name="code">Код баланса</param>
        /// <param name="pos">выходной параметр</param>
        /// <returns></returns>
        private static KeyValuePair<int,string>? FindCode(IEnumerable<KeyValuePair<int, string>> codes, int code, out int pos)
        {
            // pos counts from zero in enumeration order, so it indexes the slot array in
            // GetBalancesByCodes. The first matching code wins, and later duplicates are never
            // reached.
            pos = -1;
            foreach (var c in codes)
            {
                pos = pos + 1;
                if (c.Key == code)
                {
                    return c;
                }
            }

            // On no match, pos goes back to -1 even though the loop advanced it. Returning a
            // nullable pair keeps a real entry with key 0 distinct from "not found".
            pos = -1;
            return null;
        }

        /// <summary>
        /// На основании ПЕРИОДОВ и КОДОВ БАЛАНСОВ возвращает СЛОВАРЬ из баланасов по кодам
        /// Т.е. КЛЮЧ словаря - КОД, а ЗНАЧЕНИЕ -  ОБЪЕКТ, содержащий список ПЕРИОДОВ, в котором
        /// для КАЖДОЙ даты содержиться значение баланса
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="codes">КОДЫ балансов</param>
        /// <param name="primaryBalanses">ПЕРИОДЫ</param>
        /// <returns></returns>
        public static IDictionary<string, IDictionary<DateTime, T>> GetBalancesByCodes<T>(IEnumerable<KeyValuePair<int, string>> codes, IEnumerable<PrimaryBalanse> primaryBalanses)
        {
            // Slot i belongs to the i-th code. codes is enumerated again for each account and
            // again by ElementAt below, so it must yield the same order every time.
            IDictionary<DateTime,T>[] groupsOfBalances = new IDictionary<DateTime, T>[codes.Count()];

            Type type = typeof(T);
            Boolean typeIsString = typeof(String).IsAssignableFrom(type);
            Boolean typeIsValueCode = typeof(ValueAndCode).IsAssignableFrom(type);

            foreach (var balanse in primaryBalanses)
            {
                foreach (var account in balanse.Accounts)
                {
                    int position;
                    if (TableHelpers.FindCode(codes, account.Code, out position) != null && position >= 0)
                    {
                        if (groupsOfBalances[position] == null)
                        {
                            groupsOfBalances[position] = new Dictionary<DateTime, T>();
                        }
                        var date = Convert.ToDateTime(balanse.Date);
                        // If two balances share a date, only the first one's value for a code is
                        // kept.
                        if (!groupsOfBalances[position].ContainsKey(date))
                        {
                            if (typeIsValueCode)
                            {
                                // With T being ValueAndCode, Convert.ChangeType hands the object
                                // back unchanged, since it is already of the target type.
                                groupsOfBalances[position].Add(date, (T)Convert.ChangeType((new ValueAndCode(account.Code, account.Value)), typeof(T)));
                            }
                            else if (typeIsString)
                            {
                                // The value is formatted with two decimals in the current culture,
                                // e.g. 1234.5 becomes "1234.50".
                                groupsOfBalances[position].Add(date, (T)Convert.ChangeType(String.Format(@"{0:F2}", account.Value), typeof(T)));
                            }
                            else
                            {
                                groupsOfBalances[position].Add(date, (T)Convert.ChangeType(account.Value, typeof(T)));
                            }
                        }                        
                    }
                }
            }

            var result = new Dictionary<string,IDictionary<DateTime, T>>();
            // Codes with no matching account leave their slot null and get no entry, so the result
            // can have fewer entries than codes.
            for (int index = 0; index < groupsOfBalances.Length; index++)
            {
                if (groupsOfBalances[index] != null)
                {
                    var keyValuePair = codes.ElementAt(index);
                    // An empty name falls back to the code, e.g. (1300, "") is keyed "1300". Names
                    // must be unique across the codes that are found, or Add throws.
                    string accountName = String.IsNullOrEmpty(keyValuePair.Value) ? keyValuePair.Key.ToString() : keyValuePair.Value;
                    result.Add(accountName, groupsOfBalances[index]);
                }
            }

            return result;
        }

        /// <summary>
        /// КЛАСС, который содержит в себе код баланса и значение value
        /// </summary>
        public class ValueAndCode
        {
            public int Code { get ; set; }
            public decimal Value { get; set; }

            /// <summary>
            /// Конструктор класса с двумя параметрами: КОД и ЗНАЧЕНИЕ
            /// </summary>
            /// <param name="code">КОД</param>
            /// <param name="value">ЗНАЧЕНИЕ</param>
            public ValueAndCode(int code, decimal value)
            {
                Code = code;
                Value = value;
            }
        }

        /// <summary>
        /// Класс, который содержит в себе список дат по ключу
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public class BuildTableData<T>
        {
            /// <summary>
            /// Конструктор класса с двумя параметрами: ключ и список дат
            /// </summary>
            /// <param name="key">ключ</param>
            /// <param name="value">дата</param>
            public BuildTableData(string key, IDictionary<DateTime, T> value)
            {
                Key = key;
                Value = value;
            }

            public string Key { get; set; }
            public IDictionary<DateTime, T> Value { get; set; }
        }

        private static Boolean ValueIsEmpty(Double value)
        {
            return value == 0 || value == INFINITY;
        }

        /// <summary>
        /// This is true when every cell is zero or INFINITY, and a row with no cells also counts as
        /// empty. Cell values must convert to Double.
        /// </summary>
        private static Boolean IsEmptyRowOfTable<T>(IEnumerable<KeyValuePair<DateTime, T>> row)
        {
            return row.LongCount(cell => (ValueIsEmpty(Convert.ToDouble(cell.Value)))) == row.Count();
        }

        /// <summary>
        /// Создать таблицу из определенных данных
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data">данные для таблицы</param>
        /// <param name="nestHeader">тут храним шапку, которую будем вложен в таблицу </param>
        /// <param name="tableDirection">направление таблицы</param>
        /// <returns></returns>
        public static JsonTable BuildTable<T>(IList<TableHelpers.BuildTableData<T>> data, ICollection<string> nestHeader, String tableDirection = "horizontal")
        {
            
            //заполняем и возвращаем таблицу JsonTable
            //в которой хранится
            JsonTable table = new JsonTable();
            //шапка
            table.Header = data.Select(d => d.Key).ToList();
            //словарь
            table.Options = new Dictionary<string, object>();
            //и добавляем в него направление таблицы
            table.Options.Add("direction", tableDirection);
            //а также строки таблицы
            table.Rows = new List<object>();

            //если класс является (производным) типа числовым, то устанавливаем равным true
            Type type = typeof(T);
            // IsAssignableFrom also holds when T is object or an interface such as IConvertible,
            // so those count as numeric too; string does not. Numeric cells get the RTF
            // right-align prefix, e.g. "\qr 12.50".
            Boolean isNumeric = type.IsAssignableFrom(typeof(Single)) ||
                type.IsAssignableFrom(typeof(Decimal)) ||
                type.IsAssignableFrom(typeof(Double));

            //проитерируемся по всем строкам переданной table, с каждой строкой сделаем следующее
            //1) создаем новую табличку JsonTable, в которую впишем данные из строки
            //2) в ее шапке внедряем атрибут nestHeader
            foreach (var row in data)
            {
                JsonTable internalTable = new JsonTable();
                internalTable.Header = nestHeader;
                // Every inner table shares the outer Options dictionary and the same nestHeader
                // collection, so a change to either shows up in all of them.
                internalTable.Options = table.Options;
                // Each date gets one inner row holding the short date and the value, in the order
                // of the row's dictionary.
                internalTable.Rows = new List<object>();
                // добавим внутреннюю таблицу во внешнюю в качестве элемента в строке
                table.Rows.Add(internalTable);

                //далее берем данные и загружаем их в строки
                foreach (var column in row.Value)
                {
                    //добавляем в ВНУТРЕННЮЮ таблицу строки с датой и значением
                    internalTable.Rows.Add(new [] { column.Key.ToShortDateString(),  isNumeric ? String.Format(@"\qr {0:F2}", column.Value) : column.Value.ToString() });
                }
            }

            return table;
        }

        /// <summary>
        /// В зависимости от числа столбцов с данными и от параметров ЗАДАВАЕМЫХ в конструкторе возвращает таблицу с вертикальным либо горизонтальным направлением текста
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="body">данные для таблицы</param>
        /// <param name="props">параметры, устанавливаемые пользователем</param>
        /// <returns></returns>
        public static JsonTable BuildTable<T>(IList<TableHelpers.BuildTableData<T>> body, TableOfBalance props)
        {            
            // No rows means no table, and callers pass this null on.
            if (body.Count == 0) { return null; }

            // The empty first cell sits above the column of row names. The date headers come from
            // the first row only, so every row must hold the same dates in the same order, or
            // cells end up under the wrong date.
            var header = new List<string>();
            //добавляем это ДЛЯ ОBЕСПЕЧЕНИЯ возможности построение табличек как ГОРИЗОНТАЛЬНОЙ так и ВЕРТИКАЛЬНОЙ
            header.Add(string.Empty);
            //шапку с датами 
            header.AddRange(body.First().Value.Select(pair => pair.Key.ToShortDateString()));
            JsonTable result = new JsonTable();

            //указываем шапку таблицы
            result.Header = header;

            //указываем направление заголовка ТЕКС и ГОРИЗОНТАЛЬНО или ВЕРТИКАЛЬНО
            bool isVerticalTextFlows = props.TableTextOrientation.Value == TableTextOrientation.Vertical || (props.TableTextOrientation.Value == TableTextOrientation.Auto) && body.First().Value.Count > props.MaxCountPeriodsHorizontal;

            // Text runs vertically when forced, or in Auto mode when there are more dates than
            // MaxCountPeriodsHorizontal. With a limit of 4, five dates turn vertical and four stay
            // horizontal. Both orientation properties must have a value, since .Value is read.
            result.Options = new Dictionary<string, object>();
            //направление таблицы, выбранное пользователем
            result.Options.Add("TableOrientation", props.TableOrientation.Value);
            //направление текста: вертикальное, если выбрано "вертикальное" или в "автоматическом" режиме периодов больше допустимого
            result.Options.Add("TableTextOrientation", isVerticalTextFlows ? TableTextOrientation.Vertical : TableTextOrientation.Horizontal);

            result.Options.Add("TurnHeaderText", props.TurnHeaderText);

            var type = typeof(T);
            Boolean isNumeric = type.IsAssignableFrom(typeof(Single)) ||
                type.IsAssignableFrom(typeof(Decimal)) ||
                type.IsAssignableFrom(typeof(Double));

            result.Rows = new List<object>();
            //перебираем все данные в том числе и ключ(наименование счетов) и
            //значения данного объекта, причем преобразуем все значения в строку
            foreach (var row in body)
            {
                // Each row is the name followed by one right-aligned cell per date. The \qr prefix
                // is added whatever T is.
                var str = new List<string>();
                //добавляем наименование счетов в str
                str.Add(row.Key);
                //перебираем все значения данного объекта, и добавляем в str с указанием направления и формата данных
                str.AddRange(row.Value.Select(column => (("\\qr " + TableHelpers.PrepareValueToJsonTable(column.Value)))));
                result.Rows.Add(str);

            }

            return result;
        }

        
        /// <summary>
        /// Приводим значение к значению строкового типа с соотв. указанием направления и формата данных
        /// т.е. приводим значение Value в значение Str
        /// </summary>
        /// <param name="value">значение</param>
        /// <returns></returns>
        private static string PrepareValueToJsonTable(object value)
        {
            decimal dValue = 0.0M;
            // Parsing uses the current culture. Text that is not a plain number, such as an
            // already built cell, comes back unchanged. A null value throws at ToString.
            if (decimal.TryParse(value.ToString(), out dValue) )
            {
                if (dValue < decimal.Zero)
                {
                    // A negative amount is printed as its absolute value after \_, the RTF
                    // non-breaking hyphen, so the sign cannot be split from the digits. For
                    // example, -1234.5 gives "\_1234.50".
                    var temp = System.Math.Abs(dValue);
                    return String.Format(@"\_{0:F2}", temp);
                }
                return String.Format(@"{0:F2}", dValue);                   
            }
            return value.ToString();
        }

        /// <summary>
        /// Подсчитать удельный вес по коллекции кодов(счетов), сведениям периодов и коллекции игнорируемых кодов
        /// счетов(при подсчете суммы в формуле знаменателя)
        /// </summary>
        /// <param name="codesArray">массив коделей(счетов)</param>
        /// <param name="primaryBalances">сведения периодов</param>
        /// <param name="ignoredCodesTotalBalance">игнорируемые коды(кода) счетов( при подсчете формуле знаменателя)</param>
        /// <param name="totalColumnName">название итоговой строки (если пусто, итоговая строка не добавляется)</param>
        /// <returns></returns>
        public static IList<TableHelpers.BuildTableData<string>> CalculateWeight(IEnumerable<KeyValuePair<int, string>>[] codesArray, IEnumerable<PrimaryBalanse> primaryBalances, int[] ignoredCodesTotalBalance, string totalColumnName = "")
        {
            //перебираем массив кодов счетов, заполняем список по структуре CalculateBalance,
            //где в CalculateBalance заполняем ключ и значение
            //ключ - код(счета), строка
            //значение - словарь, состоящий из даты и ValueAndCode состоящий из кода и value
            var balances = new List<CalculateBalance>();
            // Each code set is read on its own and its rows are appended in order. All sets then
            // share one denominator per date.
            foreach (var codes in codesArray)
            {
                balances.AddRange(GetBalancesByCodes<ValueAndCode>(codes, primaryBalances).Select(c => new CalculateBalance()
                    {
                        key = c.Key,
                        value = c.Value
                    }));
            }
            //создаем словарь, в котором ключ - дата, а значение - decimal
            var sumOfTotal = new Dictionary<DateTime, decimal>();
            //перебираем список balances, который заполнили выше
            //и из этого списка балансов перебираем element
            foreach (var balance in balances)
            {
                //перебираем значения в balance
                foreach (var element in balance.value)
                {
                    //если словарь sumOfTotal уже ранее содержит дату, равную ключу в перебираемом значении element
                    if (sumOfTotal.ContainsKey(element.Key))
                    {
                        //если для ignoredCodesTotalBalance == null
                        //или для ignoredCodesTotalBalance не содержится код счету в перебираемом значении element
                        if (ignoredCodesTotalBalance == null || !ignoredCodesTotalBalance.Contains(element.Value.Code))
                        {
                           //тогда в элемент словаря с ключем, равным дате в перебираемом значении element
                           //добавялем значение в перебираемом перебираемом значении element
                            sumOfTotal[element.Key] += element.Value.Value;
                        }
                    }
                        //в противном случае, если sumOfTotal не содержит дату, равную ключу в перебираемом значении element
                    else
                    {
                        //если для ignoredCodesTotalBalance == null
                        //или для ignoredCodesTotalBalance не содержится код счету в перебираемом значении element
                        if (ignoredCodesTotalBalance == null || !ignoredCodesTotalBalance.Contains(element.Value.Code))
                        {
                            // создаем элемент в словаре, в котором ключ равен ключу перебираемого значения element
                            // и значение, равное возвращаемому параметру Value знаечния element
                            sumOfTotal.Add(element.Key, element.Value.Value);
                        }
                    }
                }
            }

            // sumOfTotal now holds, per date, the sum of every row whose code is not in
            // ignoredCodesTotalBalance. A null array ignores nothing. A date where every entry has
            // an ignored code gets no total at all.
            var result = new List<TableHelpers.BuildTableData<string>>();
            // Shares are added up after rounding, so three equal thirds give 99.99, not 100.00.
            // Rows with ignored codes add their share here too.
            var totalSummForCalcWeight = new Dictionary<DateTime, decimal>();
            // перебираем balances содержащий ключ-значение (т.е. код-счет и значение в перечислимом объекте 
            //состоящим из даты, кода и числового значения - DATA-CODE-Value)

            foreach (var balance in balances)
            {
                var newRow = new Dictionary<DateTime, string>();
                result.Add(new TableHelpers.BuildTableData<string>(balance.key, newRow));
                //перебираем элементы перечислимого объекта (состоящего из даты, кода и числового значения - DATA-CODE-Value)
                foreach (var element in balance.value)
                {
                    //для элента с указнной дарой 
                    decimal totalSumm;

                    // Dates without a total are skipped, so their cells are missing from the row.
                    totalSumm = new decimal();
                    //если такой параметр существует
                    if (sumOfTotal.TryGetValue(element.Key, out totalSumm))
                    {
                        decimal result1;

                        result1 = new decimal();
                        // A zero amount or a zero total leaves the share at 0. This avoids
                        // division by zero, and the share is printed as "-".
                        if (element.Value.Value != decimal.Zero && totalSumm != decimal.Zero)
                        {
                            //то производим расчет: элемент перебираемого элемента(деление к ключу словаря sumOfTotal равного дате перебираемого элемента) * 100
                            result1 = System.Math.Round(100 * element.Value.Value / totalSumm, 2);
                        }
                        //если totalSummForCalcWeight уже содержит дату перебираемого в данном цикле элемента
                        if (totalSummForCalcWeight.ContainsKey(element.Key))
                        {
                            //добавялем к сумме удельных весов результат деления - result1
                            totalSummForCalcWeight[element.Key] += result1;
                        }
                        else
                        {
                            totalSummForCalcWeight.Add(element.Key, result1);
                        }
                        // Both arguments are already strings, so F2 has no effect on them. An
                        // amount of 250 with a 25% share gives "250.00 \par \qr (25.00)", which
                        // puts the share in its own right-aligned paragraph under the amount. A
                        // zero share prints as "(-)".
                        newRow.Add(element.Key, String.Format(@"{0:F2} \par \qr ({1:F2})", PrepareValueToJsonTable(element.Value.Value), result1 == decimal.Zero ? "-" : PrepareValueToJsonTable(result1)));
                    }
                }
            }

            //а также добавялем и в формируемый объект result ключ равный totalColumnName, а значение - создаваемый нами объект, который содержит
            // в ключе date, а в значении строку, в которую добавл.значение
            if (!String.IsNullOrEmpty(totalColumnName) && result.Count > 0)
            {
                // The total row is added only when a name is given and at least one row exists.
                var totalRow = new Dictionary<DateTime, string>();
                result.Add(new TableHelpers.BuildTableData<string>(totalColumnName, totalRow));
                //и теперь в цикле проитерируем totalSummForCalcWeight, который заполнили в циклах выше
                //и добавим соотв. значения итоговых сумм из sumOfTotal
                foreach (var element in totalSummForCalcWeight)
                {
                    //где contySumm содержит итоговую сумму на дату
                    decimal contySumm;
                    if (sumOfTotal.TryGetValue(element.Key, out contySumm))
                    {
                        // The total row pairs the summed amount of non-ignored codes with the sum
                        // of the rounded shares.
                        totalRow.Add(element.Key, String.Format(@"{0:F2} \par \qr ({1:F2})", PrepareValueToJsonTable(contySumm), element.Value == decimal.Zero ? "-" : PrepareValueToJsonTable(element.Value)));
                    }
                }
            }
            //возвращаем полученный объект result 
            return result;
        }

        /// <summary>
        /// Values are added date by date, and a date present in only some inputs keeps a partial
        /// sum. For example, {d1: 10, d2: 5} plus {d1: 3} gives {d1: 13, d2: 5}. No inputs give an
        /// empty dictionary.
        /// </summary>
        public static IDictionary<DateTime, decimal> SumPeriods(IEnumerable<IDictionary<DateTime, decimal>> periodsToSum)
        {
            IDictionary<DateTime, decimal> result = new Dictionary<DateTime, decimal>();
            foreach (var periods in periodsToSum)
            {
                foreach (var period in periods)
                {
                    if (result.ContainsKey(period.Key))
                    {
                        result[period.Key] += period.Value;
                    }
                    else
                    {
                        result.Add(period.Key, period.Value);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Внутренний класс, который содержит в себе список ключ-значение, где в ключе код-счета, а в значении
        /// содержится перечислимый тип данных, который содержит в себе ДАТУ и ValueAndCode, который содержит кода и числовое значение
        /// </summary>
        private class CalculateBalance
        {
            public string key;
            public IDictionary<DateTime, TableHelpers.ValueAndCode> value;
        }

    }
}
