/*
 * Maps numeric line codes to Russian labels in two tables, one for the full form and one for the
 * simplified form. The static constructor fills both tables before any member is first used. The
 * lookups return an empty string for a code the table lacks. FullAccounts and SimplyAccounts turn
 * a table's keys into a comma-separated list. The simplified table holds a subset of the full
 * table's codes, often under broader labels.
 */
using System.Collections.Generic;
using System.Linq;

namespace GALRIRIX.ReportGeneration.Domain {
    public static class NamesOfBalances {
        /// <summary>
        /// Assigned only by FillNamesOfFull; each call replaces the dictionary with a new one.
        /// </summary>
        public static IDictionary<int, string> NamesOfFull { get; private set; }

        public static IDictionary<int, string> NamesOfSimplified { get; private set; }

        /// <summary>
        /// Rebuilt from the dictionary on every read, not cached.
        /// </summary>
        public static string FullAccounts {
            get { return GetAccounts(NamesOfFull); }
        }

        public static string SimplyAccounts {
            get { return GetAccounts(NamesOfSimplified); }
        }

        /// <summary>
        /// Appends each key followed by a comma, so the result ends with a comma: keys 1110 and
        /// 1120 give "1110,1120,". Keys come in the dictionary's enumeration order and the values
        /// are ignored. An empty dictionary gives an empty string.
        /// </summary>
        public static string GetAccounts(IDictionary<int, string> namesDictionary) {
            var result = string.Empty;
            namesDictionary.ToList().ForEach(name => result += name.Key + ",");
            return result;
        }

        /// <summary>
        /// This method is public, so it can run again after the static constructor. Each run swaps
        /// in a fresh dictionary, which drops any entries other code added to the old one. Add
        /// throws ArgumentException on a repeated key, so each code may appear once. Equal labels
        /// under different codes, such as 1410 and 1510, are allowed.
        /// </summary>
        public static void FillNamesOfFull() {
            NamesOfFull = new Dictionary<int, string>();
            NamesOfFull.Add(1110, "Нематериальные активы");
            NamesOfFull.Add(1120, "Результаты исследований и разработок");
            NamesOfFull.Add(1130, "Нематериальные поисковые активы");
            NamesOfFull.Add(1140, "Материальные поисковые активы");
            NamesOfFull.Add(1150, "Основные средства");
            NamesOfFull.Add(1160, "Доходные вложения в материальные ценности");
            NamesOfFull.Add(1170, "Финансовые вложения");
            NamesOfFull.Add(1180, "Отложенные налоговые активы");
            NamesOfFull.Add(1190, "Прочие внеоборотные активы");
            NamesOfFull.Add(1100, "Итого по разделу I");

            NamesOfFull.Add(1210, "Запасы");
            NamesOfFull.Add(1220, "Налог на добавленную стоимость по приобретенным ценностям");
            NamesOfFull.Add(1230, "Дебиторская задолженность");
            NamesOfFull.Add(1240, "Финансовые вложения (за исключением денежных эквивалентов)");
            NamesOfFull.Add(1250, "Денежные средства и денежные эквиваленты");
            NamesOfFull.Add(1260, "Прочие оборотные активы");
            NamesOfFull.Add(1200, "Итого по разделу II");

            // 1600 and 1700 share the same label, so only the code tells these two totals apart.
            NamesOfFull.Add(1600, "ВСЕГО");

            NamesOfFull.Add(1310, "Уставный капитал (складочный капитал, уставный фонд, вклады товарищей)");
            NamesOfFull.Add(1320, "Собственные акции, выкупленные у акционеров");
            NamesOfFull.Add(1340, "Переоценка внеоборотных активов");
            NamesOfFull.Add(1350, "Добавочный капитал (без переоценки)");
            NamesOfFull.Add(1360, "Резервный капитал");
            NamesOfFull.Add(1370, "Нераспределенная прибыль (непокрытый убыток)");
            NamesOfFull.Add(1300, "Итого по разделу III");

            NamesOfFull.Add(1410, "Заемные средства");
            NamesOfFull.Add(1420, "Отложенные налоговые обязательства");
            NamesOfFull.Add(1430, "Оценочные обязательства");
            NamesOfFull.Add(1450, "Прочие обязательства");
            NamesOfFull.Add(1400, "Итого по разделу IV");

            NamesOfFull.Add(1510, "Заемные средства");
            NamesOfFull.Add(1520, "Кредиторская задолженность");
            NamesOfFull.Add(1530, "Доходы будущих периодов");
            NamesOfFull.Add(1540, "Оценочные обязательства");
            NamesOfFull.Add(1550, "Прочие обязательства");
            NamesOfFull.Add(1500, "Итого по разделу V");

            NamesOfFull.Add(1700, "ВСЕГО");

            // From 2110 on, the codes label revenue, cost, profit and tax lines, yet they share
            // this dictionary with the asset and liability lines.
            NamesOfFull.Add(2110, "Выручка");
            NamesOfFull.Add(2120, "Себестоимость продаж");
            NamesOfFull.Add(2100, "Валовая прибыль (убыток)");

            NamesOfFull.Add(2210, "Комерческие расходы");
            NamesOfFull.Add(2220, "Управленческие расходы");
            NamesOfFull.Add(2200, "Прибыль (убыток) от продаж");

            NamesOfFull.Add(2310, "Доходы от участия в других организациях");
            NamesOfFull.Add(2320, "Проценты к получению");
            NamesOfFull.Add(2330, "Проценты к уплате");
            NamesOfFull.Add(2340, "Прочие доходы");
            NamesOfFull.Add(2350, "Прочие расходы");
            NamesOfFull.Add(2300, "Прибыль (убыток) до налогообложения");

            NamesOfFull.Add(2410, "Текущий налог на прибыль");
            NamesOfFull.Add(2421, "в т.ч. постоянные налоговые обязательства (активы)");
            NamesOfFull.Add(2430, "Изменение отложенных налоговых обязательств");
            NamesOfFull.Add(2450, "Изменение отложенных налоговых активов");
            NamesOfFull.Add(2460, "Прочее");
            NamesOfFull.Add(2400, "Чистая прибыль (убыток)");

            NamesOfFull.Add(2510, "Результат от переоценки внеоборотных активов, не включаемый в чистую прибыль (убыток) периода");
            NamesOfFull.Add(2520, "Результат от прочих операций, не включаемый в чистую прибыль (убыток) периода");
            NamesOfFull.Add(2500, "Совокупный финансовый результат периода");

            NamesOfFull.Add(2900, "Базовая прибыль (убыток) на акцию");
            NamesOfFull.Add(2910, "Разводненная прибыль (убыток) на акцию");

            // 3001 falls outside both numbering blocks and labels VAT, excise and similar
            // mandatory payments.
            NamesOfFull.Add(3001, "НДС, акцизы и другие аналогичные обязательные платежи");
        }

        /// <summary>
        /// Reuses full-form codes with broader labels: here 1110 covers intangible, financial and
        /// other non-current assets, and 2120 is expenses on ordinary activities rather than cost
        /// of sales.
        /// </summary>
        private static void FillNamesOfSimplified() {
            NamesOfSimplified = new Dictionary<int, string>();
            NamesOfSimplified.Add(1150, "Материальные внеоборотные активы");
            NamesOfSimplified.Add(1110, "Нематериальные, финансовые и другие внеоборотные активы");
            
            NamesOfSimplified.Add(1210, "Запасы");
            NamesOfSimplified.Add(1250, "Денежные средства и денежные эквиваленты");
            NamesOfSimplified.Add(1230, "Финансовые и другие оборотные активы");

            NamesOfSimplified.Add(1600, "ВСЕГО");

            NamesOfSimplified.Add(1300, "Капитал и резервы");

            NamesOfSimplified.Add(1410, "Долгосрочные заемные средства");
            NamesOfSimplified.Add(1450, "Другие долгосрочные обязательства");

            NamesOfSimplified.Add(1510, "Краткосрочные заемные средства");
            NamesOfSimplified.Add(1520, "Кредиторская задолженность");
            NamesOfSimplified.Add(1550, "Другие краткосрочные обязательства");

            NamesOfSimplified.Add(1700, "ВСЕГО");

            NamesOfSimplified.Add(2110, "Выручка");
            NamesOfSimplified.Add(2120, "Расходы по обычной деятельности");
            NamesOfSimplified.Add(2330, "Проценты к уплате");
            NamesOfSimplified.Add(2340, "Прочие доходы");
            NamesOfSimplified.Add(2350, "Прочие расходы");
            NamesOfSimplified.Add(2410, "Налоги на прибыль (доходы)");
            NamesOfSimplified.Add(2400, "Чистая прибыль (убыток)");

            NamesOfSimplified.Add(3001, "НДС, акцизы и другие аналогичные обязательные платежи");
        }


        private static void InitializeNames() {
            FillNamesOfFull();
            FillNamesOfSimplified();
        }

        /// <summary>
        /// The runtime runs this once, before the first access to any static member, so both tables
        /// exist by the time a lookup or an accounts list is read.
        /// </summary>
        static NamesOfBalances() {
            InitializeNames();
        }

        /// <summary>
        /// Returns an empty string for an unknown code instead of throwing. 1330 is in neither
        /// table, so both public lookups return an empty string for it.
        /// </summary>
        private static string GetNameByCode(IDictionary<int, string> names, int code) {
            if (!names.ContainsKey(code)) {
                return string.Empty;
            }
            return names[code];
        }

        /// <summary>
        /// 1150 yields the tangible non-current assets label here, while GetNameForFull(1150)
        /// yields the fixed assets label.
        /// </summary>
        public static string GetNameForSimplified(int code) {
            return GetNameByCode(NamesOfSimplified, code);
        }

        public static string GetNameForFull(int code) {
            return GetNameByCode(NamesOfFull, code);
        }
    }
}
