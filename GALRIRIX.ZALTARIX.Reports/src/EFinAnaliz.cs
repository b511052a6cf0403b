/*
 * Builds the financial-analysis report tree. The root element, given a CtxFinAnalysis context,
 * loads the analysis periods and adds one period element per period and a per-factor HTML table
 * element. It then feeds the same periods to СFinAnalyzer and adds elements for its structure,
 * indicator and chapter-table results. Elements fill their attributes in _Eval through Mapper,
 * from constructor arguments or the context object, and many append EFactorValue children, which
 * format one number as currency, percent or fixed-point. EFactors and ETables render HTML strings
 * that break the periods into rows of six.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.ReportLib;
using GALRIRIX.BLL;
using GALRIRIX.ReportLib.OfficeAddin;
using Attribute = GALRIRIX.ReportLib.Attribute;


namespace GALRIRIX.ZALTARIX.Reports
{
    /// <summary>
    /// Root element of the financial-analysis report; children are appended in a fixed order: one
    /// EPeriod per period, EFactors, the four structure sections, EAnalizFactors and then ETables.
    /// </summary>
    [Action("Финансовый анализ", "FinAnaliz")]
    public class EFinAnaliz : Element
    {
        /// <summary>Имя типа элемента</summary>
        public static string REG_NAME = "FinAnaliz";

        /// <summary>
        /// Конструктор
        /// </summary> 
        public EFinAnaliz() :
            base(REG_NAME, ElementKind.Standard, "Финанализ")
        {
        }

        /// <summary>Выполняет формирование элемента и его дочерних элементов</summary>
        /// <param name="context">Контекст выполнения (объект, инициировавший формирование отчета)</param> 
        protected override void _Eval(object context)
        {
            // Any other context type leaves the element empty, with no children.
            if (context is CtxFinAnalysis)
            {
                FinFinAnalysis(((CtxFinAnalysis)context).FinAnalysis);                
            }
        }
        private void FinFinAnalysis(CFinAnalysis fin)
        {
            // A context without an analysis produces no children, and the period facade is not
            // called.
            if (fin == null)
                return;

            // Periods are loaded once and shared by the per-period elements, the factor tables and
            // the analyzer, so these sections show the same set in the order the facade returns.
            IList<CPeriod> arr = Home.Instance.PeriodFacade.GetByFinAnalysis(fin);
            foreach (CPeriod period in arr)
                AppendChild(new EPeriod(period));
            AppendChild(new EFactors(arr));

            // The analyzer is built from the same period list; each of its results feeds one of
            // the sections appended below.
            СFinAnalyzer analizData = new GALRIRIX.BLL.СFinAnalyzer(arr);

            AppendChild(new EPayablesStructure(analizData.GetPayablesAnaliz()));
            AppendChild(new EProductionStructure(analizData.GetProductionAnaliz()));
            AppendChild(new EFinancialStructure(analizData.GetFinancialAnaliz()));
            AppendChild(new EProfitStructure(analizData.GetProfitAnaliz()));
            AppendChild(new EAnalizFactors(analizData.GetAnalizFactors()));
            // The chapter tables take the analyzer's Periods property rather than the list loaded
            // above.
            AppendChild(new ETables(analizData.Periods));
        }
    }

    /// <summary>
    /// Renders, for each complex factor of CPeriod, one attribute named after the factor's property
    /// whose value is an HTML table of that factor across all periods.
    /// </summary>
    [Action("Таблицы с данными", "EFactors")]
    public class EFactors : Element
    {
        private readonly IList<CPeriod> _periods;
        public EFactors(IList<CPeriod> periods)
            : base("Factors", ElementKind.Standard, "Таблицы с коэффициентами")
        {
            _periods = periods;
        }

        protected override void _Eval(object context)
        {
            // Each factor gets its own attribute, created on demand by AddAttribute and filled
            // with the table markup.
            foreach (var factor in CPeriod.ComplexFactors)
                Mapper.Eval(AddAttribute(factor.Property), CreateTable(factor));
        }

        /// <summary>
        /// Splits the periods into blocks of six, and each block becomes a date row and a value row
        /// inside one table. Example: eight periods give a block of six (two rows) and then a block
        /// of two (two more rows).
        /// </summary>
        private string CreateTable(ComplexFactorInfo factor)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            str.AppendLine("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" border=\"1\">");
            List<KeyValuePair<DateTime, decimal>> feedCol = new List<KeyValuePair<DateTime, decimal>>();
            int i = 0;
            foreach (var period in _periods)
            {
                decimal value = period.ComplexFactor(factor.Property);
                feedCol.Add(new KeyValuePair<DateTime,decimal>(period.Date, value));
                // The counter is pre-incremented, so a block is flushed right after the 6th, 12th
                // and later multiples of six have been added.
                if (++i % 6 == 0)
                {
                    AddFeedTable(str, feedCol);                    
                    feedCol = new List<KeyValuePair<DateTime,decimal>>();
                }
            }
            // Writes the remaining partial block; when the period count is a multiple of six, or
            // zero, the list is empty and AddFeedTable writes nothing, so zero periods give a
            // table with no rows.
            AddFeedTable(str, feedCol);
            str.AppendLine("</table>");

            return str.ToString();
        }


        /// <summary>
        /// Формирует таблицу коэффициентов
        /// </summary>
        private static void AddFeedTable(System.Text.StringBuilder builder, List<KeyValuePair<DateTime, decimal>> temp)
        {
            // Empty blocks are skipped so the trailing flush adds no empty header row.
            if (temp.Count == 0)
                return;
            
            builder.AppendLine("<tr>");
            builder.AppendLine("<td width=\"100\" align=\"center\" bgcolor=\"#E8E8E8\">периоды</td>");
            var cnt = 6 - temp.Count;
            foreach (var item in temp)
                builder.AppendLine(string.Format("<td lign=\"center\" bgcolor=\"#E8E8E8\">{0}</td>", item.Key.ToShortDateString()));
            if (temp.Count > 5)
                for (int i = 0; i < cnt; i++)
                    builder.AppendLine("<td lign=\"center\" bgcolor=\"#E8E8E8\"/>");

            builder.AppendLine("</tr>\n<tr>");

            builder.AppendLine("<td width=\"100\" align=\"center\">значения</td>");
            foreach (var item in temp)
                builder.AppendLine(string.Format("<td lign=\"center\">{0}</td>", (item.Value == GALRIRIX.BLL.CPeriod.INFINITY ? "-" : item.Value.ToString("F"))));
            if (temp.Count > 5)
                for (int i = 0; i < cnt; i++)
                    builder.AppendLine("<td lign=\"center\"/>");

            builder.AppendLine("</tr>");
        }

        /// <summary>
        /// Creates an empty attribute with the given name and returns it by searching the element's
        /// attribute list; List.Find yields the first match, or null if none is found.
        /// </summary>
        private IAttribute AddAttribute(string name)
        {
            CreateAttribute(name, "");
            return GetAttributes().Cast<IAttribute>().ToList().Find(a => a.Name == name);
        }
    }

    /// <summary>
    /// One element per analysis period: a date attribute plus an EFactorValue child for every
    /// complex factor.
    /// </summary>
    [Action("Период финанализа", "Period")]
    public class EPeriod : Element
    {
        private readonly CPeriod _period = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        public EPeriod(CPeriod period)
            : base("Period", ElementKind.Standard, "Период финанализа")
        {
            _period = period;
        }

        protected override void _Eval(object context)
        {
            // A null period yields an element with no attributes or children.
            if (_period == null)
                return;

            Mapper.Eval(AddAttribute("Дата"), _period.ShortDate);
            
            // Each child carries the period's unit and the factor's type, so EFactorValue can
            // choose between currency, percent and fixed formatting.
            foreach (var factor in CPeriod.ComplexFactors)
                AppendChild(new EFactorValue(factor.Property, _period.Unit, factor.FactorType, _period.ComplexFactor(factor.Property)));
        }
        private IAttribute AddAttribute(string name)
        {
            CreateAttribute(name, "");
            return GetAttributes().Cast<IAttribute>().ToList().Find(a => a.Name == name);
        }
    }
    /// <summary>
    /// Formats one number into attributes: orig_value according to the factor type and, for
    /// currency only, two extra attributes giving the value in thousands and in millions.
    /// </summary>
    public class EFactorValue : Element
    {
        private FactorUnits _unit;
        private FactorType _ftype;
        private decimal _fvalue;
        /// <summary>
        /// Passed to Mapper.EvalCurrency; the four-argument constructor sets it to false.
        /// </summary>
        private bool _islongformat;

        public EFactorValue(string name, FactorUnits unit, FactorType ftype, decimal value, bool longformat)
            : base(name, ElementKind.Standard, "значение показателя")
        {
            _unit = unit;
            _ftype = ftype;
            _fvalue = value;
            _islongformat = longformat;
        }

        /// <summary>
        /// Shorter overload used by EPeriod, with long format off.
        /// </summary>
        public EFactorValue(string name, FactorUnits unit, FactorType ftype, decimal value)
            :this(name, unit, ftype, value, false)
        {
        }

        protected override void _Eval(object context)
        {
            // The "P" format multiplies by 100, so a stored 0.125 shows as 12.50 percent, with
            // sign placement set by culture; types other than Currency and Percents use "F".
            switch (_ftype)
            {
                case FactorType.Currency:
                    Mapper.EvalCurrency(AddAttribute("orig_value"), _fvalue, _islongformat);
                    break;
                case FactorType.Percents:
                    Mapper.Eval(AddAttribute("orig_value"), _fvalue.ToString("P"));
                    break;
                default:
                    Mapper.Eval(AddAttribute("orig_value"), _fvalue.ToString("F"));
                    break;
            }

            // Currency values are also published in both scales, under attribute names taken from
            // the FactorUnits members. Example: unit Thousands and value 2500 give Thousands =
            // 2500 and Millions = 2.5; unit Millions and value 3 give Thousands = 3000 and
            // Millions = 3.
            if (_ftype == FactorType.Currency)
            {
                Mapper.EvalCurrency(AddAttribute(FactorUnits.Thousands.ToString()), 
                    _unit == FactorUnits.Thousands ? _fvalue : _fvalue * new decimal(1000), _islongformat);
                Mapper.EvalCurrency(AddAttribute(FactorUnits.Millions.ToString()), 
                    _unit == FactorUnits.Millions ? _fvalue : _fvalue / new decimal(1000), _islongformat);
            }
        }

        /// <summary>
        /// Same create-then-find lookup as in EFactors; the first attribute with the name is
        /// returned.
        /// </summary>
        private IAttribute AddAttribute(string name)
        {
            CreateAttribute(name, "");
            return GetAttributes().Cast<IAttribute>().ToList().Find(a => a.Name == name);
        }
    }
    /// <summary>
    /// This and the next three section elements share one shape: each wraps a list from
    /// СFinAnalyzer and appends one EAnalizStructure per item, differing only in element name and
    /// caption.
    /// </summary>
    public class EPayablesStructure : Element
    {
        private List<AnalizStructure> _list;

        public EPayablesStructure(List<AnalizStructure> list)
            : base("PayablesStructure", ElementKind.Standard, "Структура дебиторской задолженности")
        {
            _list = list;
        }

        protected override void _Eval(object context)
        {
            // A null list, like an empty one, leaves the section without children.
            if (_list != null)
                foreach (var item in _list)
                    AppendChild(new EAnalizStructure(item));
        }
    }
    public class EProductionStructure : Element
    {
        private List<AnalizStructure> _list;

        public EProductionStructure(List<AnalizStructure> list)
            : base("ProductionAnaliz", ElementKind.Standard, "Затраты на производство")
        {
            _list = list;
        }

        protected override void _Eval(object context)
        {
            // Same null handling as the payables section.
            if (_list != null)
                foreach (var item in _list)
                    AppendChild(new EAnalizStructure(item));
        }
    }
    public class EFinancialStructure : Element
    {
        private List<AnalizStructure> _list;

        public EFinancialStructure(List<AnalizStructure> list)
            : base("FinancialAnaliz", ElementKind.Standard, "Финансовые результаты")
        {
            _list = list;
        }

        protected override void _Eval(object context)
        {
            // Same null handling as the payables section.
            if (_list != null)
                foreach (var item in _list)
                    AppendChild(new EAnalizStructure(item));
        }
    }
    public class EProfitStructure : Element
    {
        private List<AnalizStructure> _list;

        public EProfitStructure(List<AnalizStructure> list)
            : base("ProfitAnaliz", ElementKind.Standard, "Прибыль предприятия")
        {
            _list = list;
        }

        protected override void _Eval(object context)
        {
            // Same null handling as the payables section.
            if (_list != null)
                foreach (var item in _list)
                    AppendChild(new EAnalizStructure(item));
        }
    }
    /// <summary>
    /// Эелемент отчета для отображения обобщенного показателя
    /// </summary>
    public class EAnalizStructure : Element
    {
        /// <summary>
        /// Attributes declared by name and written in _Eval; the sums themselves go into
        /// EFactorValue children instead.
        /// </summary>
        [ElementAttribute("code", "")]
        internal Attribute _code;
        [ElementAttribute("perc_begin", "")]
        internal Attribute _perc_begin;
        [ElementAttribute("perc_end", "")]
        internal Attribute _perc_end;
        [ElementAttribute("perc_deviation", "")]
        internal Attribute _perc_deviation;
        private AnalizStructure _data;

        public EAnalizStructure(AnalizStructure data)
            : base("AnalizStructure", ElementKind.Standard, "Данные показателя")
        {
            _data = data;
        }

        protected override void _Eval(object context)
        {
            // Null data leaves the code and percentage attributes unwritten and adds no children.
            if (_data != null)
            {                
                // The code shown is the subtracted factor's short code when one is set, otherwise
                // the factor's own short code.
                if (_data.FactorSubtract == null)
                    Mapper.Eval(_code, _data.FactorInfo.ShortCode.ToString());
                else
                    Mapper.Eval(_code, _data.FactorSubtract.ShortCode.ToString());
                    
                // Sums are rendered as long-format currency in the first period's unit, so
                // sum_begin, sum_end and deviation share one scale; each is followed by its
                // percentage attribute.
                AppendChild(new EFactorValue("sum_begin",
                    _data.FirstPeriod.Unit, FactorType.Currency, _data.BeginData.Sum, true));
                // Percentages are written through EvalCurrencyShort, not through a percent format
                // string.
                Mapper.EvalCurrencyShort(_perc_begin, _data.BeginData.Percent);
                
                AppendChild(new EFactorValue("sum_end",
                    _data.FirstPeriod.Unit, FactorType.Currency, _data.EndData.Sum, true));
                Mapper.EvalCurrencyShort(_perc_end, _data.EndData.Percent);
                
                AppendChild(new EFactorValue("deviation",
                    _data.FirstPeriod.Unit, FactorType.Currency, _data.Deviation.Sum, true));
                Mapper.EvalCurrencyShort(_perc_deviation, _data.Deviation.Percent);
            }
        }
    }
    /// <summary>
    /// Headline-indicator section: one EComplexFactor child per complex factor, the first and last
    /// period dates, the unit label and three conclusion texts from the context.
    /// </summary>
    public class EAnalizFactors : Element
    {
        [ElementAttribute("date_begin", "")]
        internal Attribute _date_begin;
        [ElementAttribute("date_end", "")]
        internal Attribute _date_end;
        [ElementAttribute("unit", "")]
        internal Attribute _unit;

        [ElementAttribute("output1", "")]
        internal Attribute _output1;
        [ElementAttribute("output2", "")]
        internal Attribute _output2;
        [ElementAttribute("output3", "")]
        internal Attribute _output3;
        
        private AnalizFactors _analizFactors;

        public EAnalizFactors(AnalizFactors analizfactors)
            : base("AnalizFactors", ElementKind.Standard, "Основные показатели предприятия")
        {
            _analizFactors = analizfactors;
        }

        protected override void _Eval(object context)
        {
            if (_analizFactors != null)
            {
                // Children take the first period's unit, which is the same unit the unit attribute
                // reports below.
                foreach (var item in _analizFactors.ComplexFactors)
                    AppendChild(new EComplexFactor(item, _analizFactors.FirstPeriod.Unit));
                
                // Dates span the analysis result's first to last period.
                Mapper.Eval(_date_begin, _analizFactors.FirstPeriod.ShortDate);
                Mapper.Eval(_date_end, _analizFactors.LastPeriod.ShortDate);
                Mapper.Eval(_unit, _analizFactors.FirstPeriod.UnitString);

                // Conclusion texts are written only from a CtxFinAnalysis context; with any other
                // context output1 to output3 are not written here.
                if(context is CtxFinAnalysis)
                {
                    CtxFinAnalysis ctx = context as CtxFinAnalysis;
                    Mapper.Eval(_output1, ctx.FAOutputs.FinAnalysisOutput1);
                    Mapper.Eval(_output2, ctx.FAOutputs.FinAnalysisOutput2);
                    Mapper.Eval(_output3, ctx.FAOutputs.FinAnalysisOutput3);
                }
            }
        }
    }
    /// <summary>
    /// Эелемент отчета для отображения обобщенного показателя
    /// </summary>
    public class EComplexFactor : Element
    {
        [ElementAttribute("code", "")]
        internal Attribute _code;
        private ComplexFactorData _data;
        private FactorUnits _unit;

        public EComplexFactor(ComplexFactorData data, FactorUnits unit)
            : base("ComplexFactor", ElementKind.Standard, "Данные показателя")
        {
            _data = data;
            _unit = unit;
        }

        protected override void _Eval(object context)
        {
            if (_data != null)
            {
                // The code attribute is the factor's property name, the same key used for the
                // graph and the conclusion lookup below.
                Mapper.Eval(_code, _data.Factor.Property);

                // Graph and summary attributes are added only with a CtxFinAnalysis context, since
                // both need its factor values, document location and outputs.
                if (context is CtxFinAnalysis)
                {
                    CtxFinAnalysis ctx = context as CtxFinAnalysis;
                    // GetGraph receives the context's factor values, the factor key and a path
                    // joined by Path.Combine from the document directory and file name; its result
                    // becomes the graph attribute.
                    Mapper.Eval(AddAttribute("graph"),
                        Home.Instance.FinAnalizFacade.GetGraph(ctx.FactorValues, _data.Factor.Property, System.IO.Path.Combine(ctx.DocDirName, ctx.DocFileName)));

                    // The outputs indexer is keyed by the factor's property; a null entry makes
                    // the summary the placeholder text.
                    ВыводПоКоэффициенту output = ctx.FAOutputs[_data.Factor.Property];
                    Mapper.Eval(AddAttribute("summary"), 
                        output != null ? output.ВыводВыбранный : "Вывод ...");
                }

                // Begin, end and difference use the factor's own type, so percents and plain
                // numbers are formatted by that type, in the unit passed down by EAnalizFactors.
                AppendChild(new EFactorValue("value_begin",
                    _unit, _data.Factor.FactorType, _data.ValueBegin, true));
                AppendChild(new EFactorValue("value_end",
                    _unit, _data.Factor.FactorType, _data.ValueEnd, true));
                AppendChild(new EFactorValue("difference",
                    _unit, _data.Factor.FactorType, _data.Difference, true));
            }
        }
        private IAttribute AddAttribute(string name)
        {
            CreateAttribute(name, "");
            return GetAttributes().Cast<IAttribute>().ToList().Find(a => a.Name == name);
        }
    }

    /// <summary>
    /// Builds HTML tables of balance-sheet lines; each of the four attributes receives the markup
    /// EvalAssets produces for its code.
    /// </summary>
    public class ETables : Element
    {
        [ElementAttribute("tf27", "")]
        internal Attribute _tf27;
        [ElementAttribute("tf28", "")]
        internal Attribute _tf28;
        [ElementAttribute("tf29", "")]
        internal Attribute _tf29;
        [ElementAttribute("tf33", "")]
        internal Attribute _tf33;

        /// <summary>
        /// Periods define the table columns; GetFormatedRows reads one cell per period from them.
        /// </summary>
        IList<CPeriod> _periods;
        public ETables(IList<CPeriod> periods)
            : base ("Tables", ElementKind.Standard, "Таблицы для 7 главы")
        {
            _periods = periods;
        }

        protected override void _Eval(object context)
        {
            Mapper.Eval(_tf27, EvalAssets("tf27"));
            Mapper.Eval(_tf28, EvalAssets("tf28"));
            Mapper.Eval(_tf29, EvalAssets("tf29"));
            Mapper.Eval(_tf33, EvalAssets("tf33"));
        }

        /// <summary>
        /// Returns one outer table whose rows are FillSubTable blocks: a caption cell beside a
        /// nested table of date rows interleaved with value rows. A code matching no case returns
        /// an empty string.
        /// </summary>
        private string EvalAssets(string code)
        {
            string tagOpen = "<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">";
            string tagClose = "</table>";
            System.Text.StringBuilder retStr = new System.Text.StringBuilder();
            // Initialized so the variable is assigned on every path; each case replaces it with
            // its date rows.
            string[] arrData = new string[0];
            switch(code.ToLower())
            {
                case "tf27":
                    // Date rows are built once per case and reused for every line, so all
                    // sub-tables share one column layout.
                    arrData = GetFormatedRows("date_pick", "Периоды");
                    // This style block is written only into tf27's markup; it removes borders of
                    // nested tables, draws a grey top rule on inner cells and none on firstrow
                    // cells, which FillSubTable gives the first date row.
                    string style = "<style type=\"text/css\">TABLE.inner{border:none; border-collapse: collapse;border-top-color:white;}TD.inner {border:none; border-top:solid 1.0pt;border-top-color:grey;} TD.firstrow{border:none;}</style>";
                    retStr.Append(style);

                    retStr.Append("<br><br><b>Активы</b><br>");
                    retStr.Append(tagOpen);
                    // Asset lines show value and share of total assets: fracBasename "b1600"
                    // divides by Factor1600, and the b1600 line itself is shown at 100 percent.
                    retStr.Append(FillSubTable("<b>1. Внеоборотные активы</b>", arrData, GetFormatedRows("b1100", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Нематериальные активы", arrData, GetFormatedRows("b1110", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Основные средства", arrData, GetFormatedRows("b1150", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Дох. вложения в мат. ценности", arrData, GetFormatedRows("b1160", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Долгоср. фин. вложения", arrData, GetFormatedRows("b1170", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Отложенные налоговые активы", arrData, GetFormatedRows("b1180", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Прочие внеоборотн. активы", arrData, GetFormatedRows("b1190", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("<b>2. Оборотные активы</b>", arrData, GetFormatedRows("b1200", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Запасы", arrData, GetFormatedRows("b1210", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("НДС", arrData, GetFormatedRows("b1220", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Дебиторская задолженность", arrData, GetFormatedRows("b1230", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Краткоср. фин. вложения", arrData, GetFormatedRows("b1240", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Денежные средства", arrData, GetFormatedRows("b1250", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("Прочие оборотные активы", arrData, GetFormatedRows("b1260", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(FillSubTable("<b>Совокупные активы</b>", arrData, GetFormatedRows("b1600", "Значение <br>(уд. вес, %)", true, "b1600")));
                    retStr.Append(tagClose);
                    break;
                case "tf28":
                    arrData = GetFormatedRows("date_pick", "Отчётный период");
                    retStr.Append(tagOpen);
                    // tf28 rows show plain values with no share; the borrowed-capital line uses
                    // the computed key TF28_loan_capital.
                    retStr.Append(FillSubTable("Собственный капитал", arrData, GetFormatedRows("b1300")));
                    retStr.Append(FillSubTable("Заемный капитал", arrData, GetFormatedRows("TF28_loan_capital")));
                    retStr.Append(FillSubTable("ВСЕГО", arrData, GetFormatedRows("b1700", "Значение")));
                    retStr.Append(tagClose);
                    break;
                case "tf29":

                    arrData = GetFormatedRows("date_pick", "Период");
                    retStr.Append("<br><br><b>Пассивы</b><br>");
                    retStr.Append(tagOpen);
                    // tf29 lines are plain values, each key parsed into a factor code by
                    // GetFormatedRows.
                    retStr.Append(FillSubTable("<b>Капитал и резервы</b>", arrData, GetFormatedRows("b1300")));
                    retStr.Append(FillSubTable("Уставный капитал", arrData, GetFormatedRows("b1310")));
                    retStr.Append(FillSubTable("Собственные акции, выкупленные у акционеров", arrData, GetFormatedRows("b1320")));
                    retStr.Append(FillSubTable("Добавочный капитал", arrData, GetFormatedRows("b1340")));
                    retStr.Append(FillSubTable("Резервный капитал", arrData, GetFormatedRows("b1360")));
                    retStr.Append(FillSubTable("Нераспр. прибыль (непокрытый убыток)", arrData, GetFormatedRows("b1370")));
                    retStr.Append(FillSubTable("<b>Долгосрочные обязательства</b>", arrData, GetFormatedRows("b1400")));
                    retStr.Append(FillSubTable("<b>Краткосрочные обязательства</b>", arrData, GetFormatedRows("b1500")));
                    retStr.Append(FillSubTable("Кредиторская задолженность", arrData, GetFormatedRows("b1520")));
                    retStr.Append(FillSubTable("Прочее (займы и кредиты)", arrData, GetFormatedRows("b1510")));
                    retStr.Append(FillSubTable("<b>Совокупные пассивы</b>", arrData, GetFormatedRows("b1700")));
                    retStr.Append(tagClose);

                    break;
                case "tf33":
                    arrData = GetFormatedRows("date_pick", "Баланс. стоим. на");
                    retStr.Append("<br><br><b>Пассивы</b><br>");
                    retStr.Append(tagOpen);
                    // tf33 shares use the default base "vsego", the sum of Factor1150 and
                    // Factor1160, and the vsego line shows that sum at 100 percent.
                    retStr.Append(FillSubTable("<b>Основные средства</b>", arrData, GetFormatedRows("b1150", "Значение <br>(уд. вес, %)", true)));
                    retStr.Append(FillSubTable("<b>Доходные вложения в материальные ценности</b>", arrData, GetFormatedRows("b1160", "Значение <br>(уд. вес, %)", true)));
                    retStr.Append(FillSubTable("<b>ВСЕГО</b>", arrData, GetFormatedRows("vsego", "Значение <br>(уд. вес, %)", true)));
                    retStr.Append(tagClose);

                    break;
                case "tf36":
                    arrData = GetFormatedRows("date_pick", "Период");
                    retStr.Append(tagOpen);
                    retStr.Append(FillSubTable("Долгосрочные займы и кредиты", arrData, GetFormatedRows("b1410")));
                    retStr.Append(FillSubTable("Прочие долгосрочные обязательства", arrData, GetFormatedRows("b1450")));
                    retStr.Append(FillSubTable("Краткосрочные займы и кредиты", arrData, GetFormatedRows("b1510")));
                    retStr.Append(FillSubTable("Кредиторская задолженность", arrData, GetFormatedRows("b1520")));
                    retStr.Append(FillSubTable("Доходы будущих периодов", arrData, GetFormatedRows("b1530")));
                    retStr.Append(FillSubTable("Резервы предстоящих периодов", arrData, GetFormatedRows("b1540")));
                    retStr.Append(FillSubTable("Прочие краткосрочные обязательства", arrData, GetFormatedRows("b1550")));
                    retStr.Append(FillSubTable("<b>ВСЕГО</b>", arrData, GetFormatedRows("TF36_VSEGO")));
                    retStr.Append(tagClose);
                    break;
            }

            return retStr.ToString();
        }

        /// <summary>
        /// Produces one HTML row per block of six periods, each starting with a caption cell. With
        /// "date_pick" the cells are dates; otherwise each is a value for the key, optionally
        /// followed by its share of a base. Both kinds use the same blocking, so date and value
        /// rows built from the same periods pair up one to one in FillSubTable.
        /// </summary>
        private string[] GetFormatedRows(string fieldName1, string caption = "Значение", bool fmtFraction = false, string fracBasename = "vsego")
        {
            List<string> lst = new List<string>();
            string strRow = "<tr><td class=inner width=100 align=center>" + caption + "</td>";
            decimal value;
            value = default(decimal);
            
            int i = 0;
            foreach (GALRIRIX.BLL.CPeriod item in _periods)
            {
                i++;
                // isEndl marks the 6th, 12th and later multiples of six, after which the current
                // row is closed and a new one started.
                bool isEndl = i % 6 == 0;

                string endlStr = "</tr>\n";
                if (fieldName1 == "date_pick")
                {
                    // Dates use the fixed dd.MM.yy pattern, independent of the period's short-date
                    // property.
                    strRow += "<td class=inner width=100 align=center>" + item.Date.ToString("dd.MM.yy") + "</td>";

                    if (isEndl)
                        strRow += endlStr;
                }
                else
                {
                    if (fieldName1 == "TF27_deb_zadolzh")
                        value = item[FCode.Factor1230] + item[FCode.Factor1240];
                    else if (fieldName1 == "TF28_loan_capital")
                        value = item[FCode.Factor1400] + item[FCode.Factor1500];
                    else if (fieldName1 == "TF37_VSEGO")
                    {
                        value = item[FCode.Factor1520];
                        if (value > GALRIRIX.BLL.CPeriod.INFINITY) value = GALRIRIX.BLL.CPeriod.INFINITY;
                    }
                    else if(fieldName1 == "TF36_VSEGO")
                    {
                        value = item[FCode.Factor1410] + item[FCode.Factor1450] + item[FCode.Factor1510] +
                            item[FCode.Factor1520] + item[FCode.Factor1530] + item[FCode.Factor1540] +
                            item[FCode.Factor1430] + item[FCode.Factor1550];
                        if (value > GALRIRIX.BLL.CPeriod.INFINITY) value = GALRIRIX.BLL.CPeriod.INFINITY;
                    }
                    else
                    {
                        // Total keys read nothing here: with fmtFraction their value is replaced
                        // by the base below, otherwise it stays zero.
                        if (fieldName1 == "vsego" || fieldName1 == "b1600")
                            value = default(decimal);
                        else
                            value = item[(FCode)int.Parse(fieldName1.Replace("b", ""))];

                        // Values above CPeriod.INFINITY are capped to it so PackValue prints a
                        // dash, then rounded to two decimals.
                        if (value > GALRIRIX.BLL.CPeriod.INFINITY) value = GALRIRIX.BLL.CPeriod.INFINITY;
                        value = Math.Round(value, 2);
                    }
                        
                    if (fmtFraction)
                    {
                        decimal basevalue;
                        basevalue = default(decimal);
                        // The base is the sum of Factor1150 and Factor1160 for "vsego", Factor1600
                        // for "b1600", and zero for any other name.
                        if (fracBasename == "vsego")
                            basevalue = item[FCode.Factor1150] + item[FCode.Factor1160];
                        else if (fracBasename == "b1600")
                            basevalue = item[FCode.Factor1600];

                        // A zero base makes the share INFINITY, printed as a dash. Example: value
                        // 250 with base 1000 gives 100 * 250 / 1000 = 25.00.
                        decimal percent = basevalue == decimal.Zero ? GALRIRIX.BLL.CPeriod.INFINITY : 100 * value / basevalue;
                        if (percent > GALRIRIX.BLL.CPeriod.INFINITY) percent = GALRIRIX.BLL.CPeriod.INFINITY;
                        percent = Math.Round(percent, 2);
                        // Total rows show the base itself at 100 percent, overriding the computed
                        // share and the zero value set above.
                        if (fieldName1 == "vsego" || fieldName1 == "b1600")
                        {
                            percent = 100;
                            value = basevalue;
                        }

                        strRow += PackValue(value, isEndl, percent);
                    }
                    else
                        strRow += PackValue(value, isEndl, -1m);
                }

                // After the 6th cell the closed row is stored, and a new row begins with the
                // caption cell again.
                if (isEndl)
                {
                    lst.Add(strRow);
                    strRow = string.Format("<tr ><td class=inner width=100 align=center>{0}</td>", caption);
                }
            }

            // A partial last row is closed and stored; when full rows precede it, a filler cell
            // spans the missing columns. Example: eight periods give a row of six, then a row of
            // two with colspan=4. Zero periods produce no rows at all.
            if (i % 6 != 0)
            {
                if (lst.Count > 0)
                    strRow += string.Format("<td class=inner colspan={0}>&nbsp;</td>", 6 - i % 6);
                strRow += "</tr>\n";
                lst.Add(strRow);
            }
            return lst.ToArray();
        }

        /// <summary>
        /// Renders one cell: the value rounded to two decimals, or a dash when it equals INFINITY,
        /// then the share in parentheses when percent is zero or more, e.g. 250 and 25 give
        /// 250.00(25.00) under a point-decimal culture; isEndl also closes the row.
        /// </summary>
        private string PackValue(decimal value, bool isEndl = false, decimal percent = -1m)
        {
            decimal calcValue = Math.Round(value, 2);
            string ret = string.Format("<td class=inner width=100 align=center>{0}",
                calcValue == GALRIRIX.BLL.CPeriod.INFINITY ? "-" : calcValue.ToString("F"));
            if (percent >= decimal.Zero)
                ret += string.Format("({0})", percent == GALRIRIX.BLL.CPeriod.INFINITY ? "-" : percent.ToString("F"));
            ret += "</td>";

            if (isEndl)
                ret += "</tr>\n";

            return ret;
        }

        /// <summary>
        /// Interleaves rows: date row k is followed by value row k, so arr needs at least as many
        /// entries as periods or indexing throws.
        /// </summary>
        private string FillSubTable(string caption, string[] periods, string[] arr)
        {
            System.Text.StringBuilder retStr = new System.Text.StringBuilder();
            int i = 0;
            retStr.Append("<tr>");
            retStr.Append("<td>");
            retStr.Append(caption);
            retStr.Append("</td><td valign=center align=center><table border=1 rules=rows class=inner>");
            foreach (string str in periods)
            {
                // In the first date row every class=inner becomes class=firstrow, so under the
                // tf27 style that row gets no top rule.
                retStr.Append(i == 0 ? str.Replace("class=inner", "class=firstrow") : str);
                retStr.Append(arr[i++]);
            }
            retStr.Append("</table></td></tr>");

            return retStr.ToString();
        }
    }
}
