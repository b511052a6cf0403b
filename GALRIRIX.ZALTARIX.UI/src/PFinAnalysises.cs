/*
 * Base for the financial-analysis grid pages over SFinAnalysisList, holding three shared static
 * column descriptions; the list page sizes its columns as percentages, and the numbers 40, 20 and
 * 40 add up to 100.
 */
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    public class PFinAnalysises : BaseGridPage<SFinAnalysisList>
    {
        #region Конструктор
        public PFinAnalysises() {}
        #endregion Конструктор

        #region "Колонки таблицы"
        protected static ColumnInfo nameColumn = new ColumnInfo("Name", "Наименование", 40);
        protected static ColumnInfo periodColumn = new ColumnInfo("Period", "Период", 20);
        protected static ColumnInfo projectColumn = new ColumnInfo("CompanyName", "Предприятие", 40);
        #endregion "Колонки таблицы"
    }
}
