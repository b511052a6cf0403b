/*
 * Holds the page state for one financial analysis: its periods, the chosen coefficient, a status
 * list for every coefficient, a chart series, a cell table and the editable conclusion text.
 * Assigning Periods runs PeriodsUpdated, which builds FactorValueOutputs and
 * FirstPeriod/LastPeriod from the first and last periods. Assigning Factor clears the cached
 * output variant and runs FactorChanged, which rebuilds the table and series and raises change
 * notifications for the bound properties. FactorChanged reads FinAnalysis and FactorValueOutputs,
 * so both constructors set Periods and the analysis before Factor. Conclusion edits go through
 * Output, which writes the deserialized FAOutputs cache back into FinAnalysis.Outputs and saves
 * the analysis through the facade.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using mathview;
using mathview.Expressions;
using mathview.Parsers;
using mathview.Parsers.LaTeX;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Состояние вывода экспресс-анализа
    /// </summary>
    public class SFactorState : SBaseState
    {
        #region Константы и поля
        /// <summary>
        /// Status strings written into each FactorValueOutput by PeriodsUpdated; FactorChanged
        /// compares against GoodStatus to choose the chart line colour, so any other status,
        /// including BadStatus, gives red.
        /// </summary>
        private const string GoodStatus = "норма"; // статус коэффициента
        private const string BadStatus = "плохо"; // статус коэффициента
        /// <summary>
        /// Set by the parameterized constructor or by LoadData; most getters read it without a null
        /// check, so it must be set before they are read.
        /// </summary>
        private CFinAnalysis _finAnalysis; // Объект финансового анализа
        private IList<CPeriod> _periods;
        /// <summary>
        /// Created on the first read of FactorValueOutputsView from the list as it is at that
        /// moment, then reused.
        /// </summary>
        private ListCollectionView _FactorValueOutputsView; // Отображение результата факторов
        private ComplexFactorInfo _factor;
        /// <summary>
        /// One point per distinct period date, filled by FactorChanged for the current coefficient.
        /// </summary>
        private Dictionary<DateTime, double> _DataSeries; //Данные для области графика
        /// <summary>
        /// Deserialized FinAnalysis.Outputs, filled lazily by FAOutputs; the Output setter changes
        /// entries in this object in place and then serializes it back.
        /// </summary>
        private FinAnalysisOutputs _faOutputs;

        /// <summary>
        /// Пользовательский вариант вывода коэффициента
        /// </summary>
        public static readonly KeyValuePair<ФормаГрафика, ТекстВывода> YourOutput =
            new KeyValuePair<ФормаГрафика, ТекстВывода>((ФормаГрафика)(-1), new ТекстВывода { Short = "свой вариант (без шаблона)" });

        /// <summary>
        /// Null means no cached choice, so the next read matches the saved template against the
        /// known variants again; the Factor setter clears it for this reason.
        /// </summary>
        private KeyValuePair<ФормаГрафика, ТекстВывода>? _SelectedOutputVariant; // Варианты и тексты вывода

        /// <summary>
        /// Rebuilt as a whole by UpdateDataValues: header row or rows, one row per dependency, then
        /// the coefficient row.
        /// </summary>
        private List<List<FactorCell>> _DataValues; // Значения для таблицы на странице CFactorView
        /// <summary>
        /// Filled once by GetMaxWidth and then returned unchanged.
        /// </summary>
        private double? _MaxWidthCell; // Максимальная ширина ячеек на странице CFactorView
        #endregion

        #region Свойства
        /// <summary>
        /// Общие данные для всего фин. анализа
        /// </summary>
        public CFinAnalysis FinAnalysis { get { return _finAnalysis; } }

        /// <summary>
        /// Проверка полного баланса
        /// </summary>
        public bool IsFullBalance { get { return FinAnalysis.Deptor.BalanceOption.IsFullBalance; } }

        /// <summary>
        /// Видимость области рентабельности
        /// </summary>
        public bool BreakEvenVisibility
        {
            get
            {
                // An express (not full) balance never shows the break-even area, so
                // RecoveryOrLossFactorSolvencyVisibility is true in that case.
                if (!FinAnalysis.Deptor.BalanceOption.IsFullBalance)
                {
                    return false;
                }
                // Each read constructs a new object and reads its
                // UseRecoveryOrLossFactorSolvencyModel flag; with a full balance, break-even is
                // shown only when that flag is false.
                return new GALRIRIX.BLL.Main.RecoveryOrLossFactorSolvency.RecoveryOrLossFactorSolvency()
                    .UseRecoveryOrLossFactorSolvencyModel == false;
            }
        }

        /// <summary>
        /// Видимость области платежнеспособности
        /// </summary>
        public bool RecoveryOrLossFactorSolvencyVisibility
        {
            get
            {
                // Always the opposite of BreakEvenVisibility, so exactly one of the two areas is
                // visible.
                return !BreakEvenVisibility;
            }
        }

        /// <summary>
        /// Проверка метода расчета экспресс-анализа
        /// </summary>
        public bool IsExpressAnalyzeSelected { get { return !IsFullBalance; } }

        /// <summary>
        /// Список периодов для анализа по остальным коэффициентам
        /// </summary>
        public IList<CPeriod> Periods
        {
            get { return _periods; }
            // PeriodsUpdated calls First and Last on the new list, so the value must be a non-null
            // list with at least one period.
            set { _periods = value; PeriodsUpdated(); }
        }

        /// <summary>
        /// Список выводов для каждого фактора
        /// </summary>
        public ListCollectionView FactorValueOutputsView
        {
            // Built only when the field is still null; later reads return the same view.
            get { return _FactorValueOutputsView ?? (_FactorValueOutputsView = GetFactorValueOutputsView()); }
        }

        private ListCollectionView GetFactorValueOutputsView()
        {
            // The view wraps a copy made by ToList and groups entries by the Factor.Group property
            // path.
            return new ListCollectionView(FactorValueOutputs.ToList())
            {
                GroupDescriptions = { new PropertyGroupDescription("Factor.Group") }
            };
        }

        /// <summary>
        /// Список выводов для каждого фактора
        /// </summary>
        public IList<FactorValueOutput> FactorValueOutputs { get; set; }

        /// <summary>
        /// Коэффициенты, имеющие тип 'Р'
        /// </summary>
        public IList<FactorValueOutput> PExpressValues
        {
            // Each read filters FactorValueOutputs again and returns a new list, keeping entries
            // whose Factor.Property appears in PFactors; FExpressValues and DExpressValues work
            // the same way with their own code lists.
            get { return FactorValueOutputs.Where(f => PFactors.Contains(f.Factor.Property)).ToList(); }
        }

        /// <summary>
        /// Флаг показа коэффициентов, имеющих тип 'Р'
        /// </summary>
        public bool PExpressValuesShow
        {
            // True when at least one coefficient of this group exists among the outputs; each read
            // rebuilds the filtered list to count it.
            get { return (PExpressValues.Count > 0); }
        }

        /// <summary>
        /// Коэффициенты, имеющие тип 'Ф'
        /// </summary>
        public IList<FactorValueOutput> FExpressValues
        {
            get { return FactorValueOutputs.Where(f => FFactors.Contains(f.Factor.Property)).ToList(); }
        }

        /// <summary>
        /// Флаг показа коэффициентов, имеющих тип 'Ф'
        /// </summary>
        public bool FExpressValuesShow
        {
            get { return (FExpressValues.Count > 0); }
        }

        /// <summary>
        /// Коэффициенты, имеющие тип 'Д'
        /// </summary>
        public IList<FactorValueOutput> DExpressValues
        {
            get { return FactorValueOutputs.Where(f => DFactors.Contains(f.Factor.Property)).ToList(); }
        }

        /// <summary>
        /// Флаг показа коэффициентов, имеющих тип 'Д'
        /// </summary>
        public bool DExpressValuesShow
        {
            get { return (DExpressValues.Count > 0); }
        }

        /// <summary>
        /// Флаг показа коэффициентов, имеющих тип 'Р', 'Ф' или 'Д'
        /// </summary>
        public bool IsExpressValuesShow
        {
            // True when any of the three groups has an entry.
            get { return (PExpressValuesShow || DExpressValuesShow || FExpressValuesShow); }
        }

        /// <summary>
        /// Список коэффициентов, имеющих тип 'Р'
        /// </summary>
        private IList<string> PFactors
        {
            get
            {
                // A new list is built on each read; the codes are compared with
                // ComplexFactorInfo.Property, so they must match those codes exactly.
                return new List<string>
                {
                    "КАбЛ",
                    "КТЛ",
                    "ПООДеА",
                    "СПпТО"
                };
            }
        }

        /// <summary>
        /// Список коэффициентов, имеющих тип 'Ф'
        /// </summary>
        private IList<string> FFactors
        {
            get
            {
                return new List<string>
                {
                    "КА",
                    "КОСОС",
                    "ДПКЗвП",
                    "ПОДЗкСА"
                };
            }
        }

        /// <summary>
        /// Список коэффициентов, имеющих тип 'Д'
        /// </summary>
        private IList<string> DFactors
        {
            get
            {
                return new List<string>
                {
                    "РА",
                    "НЧП"
                };
            }
        }

        /// <summary>
        /// Фактор, информацию по которому нужно отображать
        /// </summary>
        public ComplexFactorInfo Factor
        {
            get { return _factor; }
            // The cached variant is cleared before FactorChanged so the previous coefficient's
            // choice is not reused; the next read of SelectedOutputVariant matches against the new
            // coefficient's saved template.
            set { _factor = value; _SelectedOutputVariant = null; FactorChanged(); }
        }

        /// <summary>
        /// Интерпретация фактора
        /// </summary>
        public FactorValueOutput FactorValue
        {
            // Looks for the entry whose Factor equals the current one under ==, returning null
            // when none does, while FactorChanged matches entries by Property instead.
            get { return FactorValueOutputs.FirstOrDefault(f => f.Factor == _factor); }
            // A null value is ignored; any other value goes through the Factor setter and so
            // triggers the full FactorChanged refresh.
            set { if (value != null) Factor = value.Factor; }
        }

        /// <summary>
        /// Данные для графика
        /// </summary>
        public Dictionary<DateTime, double> DataSeries
        {
            get { return _DataSeries; }
            set { _DataSeries = value; }
        }

        /// <summary>
        /// Цвет линии графика
        /// </summary>
        public string GraphColor { get; private set; }

        /// <summary>
        /// ЕИ
        /// </summary>
        public FactorUnits Unit { get; private set; }

        /// <summary>
        /// ЕИ
        /// </summary>
        public string UnitStr { get { return Formatters.FormatEnum(Unit); } }

        /// <summary>
        /// Тип интервала на графике
        /// </summary>
        public string IntervalType
        {
            // A yearly analysis uses a yearly chart axis; any other step uses months, and Interval
            // then gives 3, one tick per quarter.
            get { return FinAnalysis.Step == FinAnalysisSteps.Year ? "Years" : "Months"; }
        }

        /// <summary>
        /// Разбиение интервала на графике
        /// </summary>
        public int Interval
        {
            // Paired with IntervalType: Year gives one-year steps, any other step gives
            // three-month steps.
            get { return FinAnalysis.Step == FinAnalysisSteps.Year ? 1 : 3; }
        }

        /// <summary>
        /// ЕИ в формате фин. анализа
        /// </summary>
        public string FactorUnit
        {
            get { return FinAnalysis.FactorUnit.GetDescription(); }
        }

        /// <summary>
        /// Выводы фин. анализа
        /// </summary>
        private FinAnalysisOutputs FAOutputs
        {
            get
            {
                // With no analysis or no saved output text there is nothing to deserialize, so
                // callers treat null as the absence of saved conclusions.
                if (FinAnalysis == null || string.IsNullOrEmpty(FinAnalysis.Outputs))
                {
                    return null;
                }
                // Deserialized once; the Output setter serializes this same object back into
                // FinAnalysis.Outputs, which keeps the cache and the stored string in step.
                if (_faOutputs == null)
                {
                    _faOutputs = FinAnalysisOutputs_Serializer.DeSerialize(FinAnalysis.Outputs);
                }
                return _faOutputs;
            }
        }

        /// <summary>
        /// ЕИ для заголовка таблицы
        /// </summary>
        public string Units
        {
            get
            {
                // Only FactorUnits.RUR gives plain roubles; a null unit or any other value gives
                // thousands, so RUR gives "руб." and every other case gives "тыс. руб.".
                return FinAnalysis?.FactorUnit == null
                           ? "тыс. руб."
                           : FinAnalysis?.FactorUnit == FactorUnits.RUR
                               ? "руб."
                               : "тыс. руб.";
            }
        }

        /// <summary>
        /// ЕИ для заголовка таблицы
        /// </summary>
        public string UnitsShort
        {
            get
            {
                // Same choice as Units, in the short form that GetFactorCell appends to money
                // values.
                return FinAnalysis?.FactorUnit == null
                           ? "т.р."
                           : FinAnalysis?.FactorUnit == FactorUnits.RUR
                               ? "р."
                               : "т.р.";
            }
        }

        /// <summary>
        /// Проверка, стоит ли заголовок про деньги или нет
        /// </summary>
        public Visibility ShowMoney
        {
            get
            {
                // The money header is shown only when the current coefficient's type is Money; a
                // null Factor collapses it.
                return Factor?.FactorType == FactorType.Money ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Возможные варианты вывода для текущего коэффициента
        /// </summary>
        public IEnumerable<KeyValuePair<ФормаГрафика, ТекстВывода>> OutputsVariants
        {
            get
            {
                // No coefficient means no list at all; otherwise GetOutputsVariants builds it.
                if (Factor == null)
                {
                    return null;
                }
                return GetOutputsVariants();
            }
        }

        /// <summary>
        /// Возможные варианты вывода для текущего коэффициента
        /// </summary>
        public IEnumerable<KeyValuePair<ФормаГрафика, ТекстВывода>> GetOutputsVariants()
        {
            // Templates exist only for coefficients listed in the interpretation dictionary; for
            // others the loop is skipped.
            if (ИнтерпретацияКоэффициентов.ИнтерпретацияПоКоду.ContainsKey(Factor.Property))
            {
                foreach (KeyValuePair<ФормаГрафика, ТекстВывода> output in ИнтерпретацияКоэффициентов.ИнтерпретацияПоКоду[Factor.Property].Outputs)
                {
                    yield return output;
                }
            }
            // The custom variant is always yielded last, so the list has at least one entry even
            // when the dictionary has none for this coefficient.
            yield return YourOutput;
        }

        /// <summary>
        /// Выбранный пользователем вариант вывода
        /// </summary>
        public KeyValuePair<ФормаГрафика, ТекстВывода>? SelectedOutputVariant
        {
            get { return GetSelectedOutputVariant(); }
            set { SetSelectedOutputVariant(value); }
        }

        /// <summary>
        /// Выбранный пользователем вариант вывода
        /// </summary>
        private KeyValuePair<ФормаГрафика, ТекстВывода>? GetSelectedOutputVariant()
        {
            // With no saved conclusions there is no template to match, so the custom variant is
            // reported.
            if (FAOutputs == null)
            {
                return YourOutput;
            }
            // The saved conclusion entry for this coefficient; it may be null, and then the match
            // in the next statement finds nothing.
            ВыводПоКоэффициенту etalon = FAOutputs[Factor.Property];
            // The selection is cached on first read by matching the saved template against the
            // known variants; without a dictionary entry nothing is matched.
            KeyValuePair<ФормаГрафика, ТекстВывода>? current = _SelectedOutputVariant ??
                                                               (ИнтерпретацияКоэффициентов.ИнтерпретацияПоКоду.ContainsKey(Factor.Property)
                                                                ? (_SelectedOutputVariant =
                                                                ИнтерпретацияКоэффициентов.ИнтерпретацияПоКоду[Factor.Property].Outputs.FirstOrDefault(
                                                                    output =>
                                                                    etalon != null &&
                                                                    output.Value.Full ==
                                                                    etalon.OutputReportTemplate))
                                                                : null);
            // When nothing matched, FirstOrDefault gives a default pair whose Value is null; that
            // pair is cached and rejected here, so the custom variant is returned. A variant whose
            // Full text is empty is rejected the same way.
            if (current != null
                && current.Value.Value != null
                && !string.IsNullOrEmpty(current.Value.Value.Full))
            {
                return current;
            }
            return YourOutput;
        }

        /// <summary>
        /// Выбранный пользователем вариант вывода
        /// </summary>
        public void SetSelectedOutputVariant(KeyValuePair<ФормаГрафика, ТекстВывода>? current)
        {
            // Choosing no variant or the custom one (key -1) only drops the cached choice and
            // leaves the saved text as it is; the getter then derives the selection again from the
            // saved template.
            if (current == null || current.Value.Key == (ФормаГрафика)(-1))
            {
                _SelectedOutputVariant = null;
                OnPropertyChanged("SelectedOutputVariant");
                return;
            }
            // No cached choice, or a cached one without text, means the current conclusion is the
            // user's own text, so overwriting it needs confirmation.
            if (current != null
                && (!_SelectedOutputVariant.HasValue
                    || (_SelectedOutputVariant.Value.Value == null
                        || string.IsNullOrEmpty(_SelectedOutputVariant.Value.Value.Full))))
            {
                // The template replaces the saved text only when Alert.YesNo returns true.
                if (
                    Alert.YesNo(
                        Application.Current.MainWindow,
                        "Данное действие приведет к замене вашего варианта вывода.\nВы уверены, что хотите это сделать?"))
                {
                    // Assigning Output stores the template and its filled text and saves the
                    // analysis before the choice is cached and announced.
                    Output = current.Value.Value.Full;
                    _SelectedOutputVariant =
                        new KeyValuePair<ФормаГрафика, ТекстВывода>(current.Value.Key, current.Value.Value);
                    OnPropertyChanged("SelectedOutputVariant");
                }
                else
                {
                    // On refusal the choice is cleared later, at ContextIdle priority, after the
                    // dispatcher has handled the current input and binding work; the change
                    // notification then makes the bound control read the getter again.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                        new Action(
                            () =>
                            {
                                _SelectedOutputVariant = null;
                                OnPropertyChanged("SelectedOutputVariant");
                            }));
                }
            }
            else if (current != null)
            {
                // Switching from one template variant to another replaces the text without asking,
                // because no custom text is lost.
                Output = current.Value.Value.Full;
                _SelectedOutputVariant =
                    new KeyValuePair<ФормаГрафика, ТекстВывода>(current.Value.Key, current.Value.Value);
                OnPropertyChanged("SelectedOutputVariant");
            }
        }

        /// <summary>
        /// Получить вывод
        /// </summary>
        private string GetOutput()
        {
            // Without saved conclusions the conclusion text is empty.
            if (FAOutputs == null)
            {
                return string.Empty;
            }
            ВыводПоКоэффициенту faOutput = FAOutputs[Factor.Property];
            // With a template variant selected, the text is rebuilt from the stored template.
            // DateTemplate becomes the last period's short date, and ValueTemplate becomes the
            // coefficient's last value in "F" format, e.g. 1.5 gives "1.50" where the culture uses
            // two decimals.
            if (faOutput != null && SelectedOutputVariant != null && SelectedOutputVariant.Value.Key != (ФормаГрафика)(-1))
            {
                return
                    faOutput.OutputReportTemplate.Replace(ИнтерпретацияКоэффициентов.DateTemplate,
                                                          LastPeriod.Date.ToShortDateString()).Replace(
                                                              ИнтерпретацияКоэффициентов.ValueTemplate,
                                                              LastPeriod.ComplexFactor(Factor.Property).ToString("F"));
            }
            // For the custom variant the text the user chose wins, and the recommended text is the
            // fallback; a missing entry gives an empty string.
            return faOutput != null ? (faOutput.ВыводВыбранный ?? faOutput.ВыводРекомендуемый) : string.Empty;
        }

        /// <summary>
        /// Вывод для фактора
        /// </summary>
        public string Output
        {
            get { return GetOutput(); }
            set
            {
                // With no saved conclusions or no entry for this coefficient the value is dropped
                // and nothing is saved, which matches IsOutputEnabled being false.
                if (FAOutputs == null || FAOutputs[Factor.Property] == null)
                {
                    return;
                }
                // The unfilled template is stored so GetSelectedOutputVariant can match it against
                // the variants' Full texts and GetOutput can fill it again.
                FAOutputs[Factor.Property].OutputReportTemplate = value;
                // The filled copy uses the same date and value substitution as GetOutput, taken
                // from LastPeriod.
                FAOutputs[Factor.Property].ВыводВыбранный = value.Replace(ИнтерпретацияКоэффициентов.DateTemplate, LastPeriod.Date.ToShortDateString()).Replace(ИнтерпретацияКоэффициентов.ValueTemplate, LastPeriod.ComplexFactor(Factor.Property).ToString("F"));
                // The whole cached outputs object is serialized back and the entire analysis is
                // saved on every assignment.
                FinAnalysis.Outputs = FinAnalysisOutputs_Serializer.Serialize(FAOutputs);
                GALRIRIX.BLL.Home.Instance.FinAnalizFacade.Save(FinAnalysis);
                OnPropertyChanged("Output");
            }
        }

        /// <summary>
        /// Проверка активности текстбокса для вывода
        /// </summary>
        public bool IsOutputEnabled
        {
            // Uses the same condition as the Output setter's guard, so the text box is enabled
            // only when an edit can be stored.
            get { return FAOutputs != null && FAOutputs[Factor.Property] != null; }
        }

        /// <summary>
        /// Мои параметры перехода
        /// </summary>
        public FactorArgs MyArgs
        {
            // Null when the navigation arguments are missing or of another type; LoadData then
            // loads nothing.
            get { return Arguments is FactorArgs ? (FactorArgs)Arguments : null; }
        }

        /// <summary>
        /// формат оси Y
        /// </summary>
        public string YFormat
        {
            get
            {
                // Two decimals by default, and types not listed in the switch keep it.
                string format = "0.00";
                if (Factor != null)
                {
                    switch (Factor.FactorType)
                    {
                        case FactorType.Days:
                            // Day counts are shown as whole numbers.
                            format = "0";
                            break;

                        case FactorType.Percent:
                        case FactorType.Number:
                        case FactorType.Circulation:
                            format = "0.00";
                            break;

                        case FactorType.Money:
                            // Uses Unit, which is the first period's unit, not
                            // FinAnalysis.FactorUnit; roubles get two decimals and any other unit
                            // three, e.g. 12.3456 shows as 12.346.
                            format = Unit == FactorUnits.RUR ? "0.00" : "0.000";
                            break;
                    }
                }
                return format;
            }
        }

        /// <summary>
        /// Заголовок для координаты Y
        /// </summary>
        public string YHeader
        {
            get
            {
                // Number and any type not listed leave the Y axis without a title.
                string header = "";
                if (Factor != null)
                {
                    switch (Factor.FactorType)
                    {
                        case FactorType.Percent:
                            header = "Проценты, %";
                            break;

                        case FactorType.Days:
                            header = "Дни";
                            break;

                        case FactorType.Circulation:
                            header = "Обороты";
                            break;

                        case FactorType.Money:
                            // For money the title is the formatted Unit enum value from UnitStr.
                            header = UnitStr;
                            break;

                        case FactorType.Number:
                            header = "";
                            break;
                    }
                }
                return header;
            }
        }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public SFactorState()
        {

        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="periods">Периоды</param>
        public SFactorState(IList<CPeriod> periods, CFinAnalysis fin)
        {
            // Periods is set first so PeriodsUpdated fills FactorValueOutputs, and the analysis is
            // set before Factor because FactorChanged reads FinAnalysis.
            Periods = periods;
            _finAnalysis = fin;
            // The first known coefficient is selected, which runs FactorChanged.
            Factor = CPeriod.Factors.First();
            // Unit comes from the first period; First throws on an empty list.
            Unit = Periods.First().Unit;
        }
        #endregion

        /// <summary>
        /// Ключ для выбора нужной строки из значений показателей с сайта
        /// </summary>
        /// <param name="periodDate">Дата периода</param>
        private string GetKey(DateTime periodDate)
        {
            // A quarterly analysis keys by year alone, so any date in 2020 gives "2020"; other
            // steps use the full short date string.
            if (FinAnalysis.Step == FinAnalysisSteps.Quarter)
                return periodDate.Year.ToString();

            return periodDate.ToShortDateString();
        }

        /// <summary>
        /// Значения для таблицы на странице CFactorView
        /// </summary>
        public List<List<FactorCell>> DataValues
        {
            get { return _DataValues; }
            set { _DataValues = value; }
        }

        /// <summary>
        /// Максимальная ширина ячеек на странице CFactorView
        /// </summary>
        private double GetMaxWidth()
        {
            // The width is measured once, from the longest header text registered by the time of
            // the first call; later, longer headers do not change the cached number.
            if (!_MaxWidthCell.HasValue)
            {
                // Graphics.FromHwnd with a zero handle measures against the screen, and the using
                // block disposes the Graphics object after the one measurement.
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    _MaxWidthCell = graphics.MeasureString(_maxWidthContent, new Font("Verdana", 15)).Width;
                }
            }
            return _MaxWidthCell.Value;
        }

        /// <summary>
        /// Текущее максимальное содержимое для расчета ширины ячейки
        /// </summary>
        private string _maxWidthContent = string.Empty;

        /// <summary>
        /// Проверка содержимого для соответствия максимальной ширине ячейки
        /// </summary>
        private void CheckContent(FCellType type, string content)
        {
            // Only row and column headers are counted; value, footer and link cells never change
            // the width.
            if (type == FCellType.RowHeader || type == FCellType.ColumnHeader)
            {
                // Compared by character count, not rendered width, and a tie keeps the earlier
                // string; e.g. "31.12.2020" replaces "2020".
                if (content.Length > _maxWidthContent.Length)
                {
                    _maxWidthContent = content;
                }
            }
        }

        /// <summary>
        /// Формирование новой ячейки для показателя
        /// </summary>
        /// <param name="type">Тип ячейки</param>
        /// <param name="content">Содержимое ячейки</param>
        /// <param name="colSpan">Кол-во объединений колонок</param>
        private FactorCell GetFactorCell(FCellType type, string content, int colSpan = 1, object tag = null)
        {
            // The content is registered before the cell is created, and the cell receives
            // GetMaxWidth itself rather than a number, so the width is measured on the first call.
            CheckContent(type, content);
            return new FactorCell(type, content, GetMaxWidth, colSpan) { Tag = tag };
        }

        /// <summary>
        /// Формирование новой ячейки для показателя
        /// </summary>
        /// <param name="type">Тип ячейки</param>
        /// <param name="content">Содержимое ячейки</param>
        /// <param name="factorType">Тип показателя</param>
        private FactorCell GetFactorCell(FCellType type, string content, FactorType factorType)
        {
            // Money values get the short unit, e.g. "1 234" becomes "1 234 т.р." unless the
            // analysis unit is RUR, in which case the suffix is "р.".
            if (factorType == FactorType.Money)
            {
                content = string.Format("{0} {1}", content, UnitsShort);
            }
            CheckContent(type, content);
            return new FactorCell(type, content, GetMaxWidth, 1) { Tag = null };
        }

        /// <summary>
        /// Получить строку заголовков x с датами
        /// </summary>
        private IEnumerable<FactorCell> GetPeriodYearHeader(IList<CPeriod> periods)
        {
            // An empty corner cell over the row-header column, then one column header per period
            // date, in list order.
            yield return GetFactorCell(FCellType.RowHeader, string.Empty);
            foreach (FactorCell factorCell in periods.Select(period => GetFactorCell(FCellType.ColumnHeader, period.Date.ToShortDateString())))
            {
                yield return factorCell;
            }
        }

        /// <summary>
        /// Получить строку заголовков x
        /// </summary>
        private IEnumerable<List<FactorCell>> GetPeriodHeader(IList<CPeriod> periods, bool isQuarterStep)
        {
            // A non-quarterly analysis needs only one header row of dates.
            if (!isQuarterStep)
            {
                List<FactorCell> yearRow = GetPeriodYearHeader(periods).ToList();
                yield return yearRow;
                yield break;
            }

            // Quarterly header, first row: one year cell per year, spanning as many columns as
            // that year has periods. E.g. four quarters of 2020 and one of 2021 give "2020"
            // spanning 4 and "2021" spanning 1. GroupBy keeps the order in which years first
            // appear.
            List<FactorCell> periodRow = new List<FactorCell> { GetFactorCell(FCellType.RowHeader, string.Empty) };

            periodRow.AddRange(periods.GroupBy(period => period.Date.Year).Select(group =>
                                            GetFactorCell(FCellType.ColumnHeader, group.Key.ToString(), group.Count())));

            // Second row: one quarter label per period, shortened by the Replace; these cells are
            // Default type, so they do not affect the width.
            List<FactorCell> monthRow = new List<FactorCell> { GetFactorCell(FCellType.RowHeader, string.Empty) };
            monthRow.AddRange(periods.Select(period =>
                                             GetFactorCell(FCellType.Default,
                                                           period.QuarterDateWithoutYear.Replace("квартал", "кв."))));

            yield return periodRow;

            yield return monthRow;
        }

        /// <summary>
        /// Получить ячейку зависимости
        /// </summary>
        private IEnumerable<FactorCell> GetDependenciesRow(FactorValueDependence fvDependence)
        {
            // A dependency with a Tag becomes a Link cell that carries the Tag; without one the
            // name is a plain Footer cell.
            yield return
                GetFactorCell(fvDependence.Tag == null ? FCellType.Footer : FCellType.Link, fvDependence.Name, 1, fvDependence.Tag);
            // One value cell per dependency value, with the unit suffix added when the
            // dependency's type is Money.
            foreach (FactorCell factorCell in fvDependence.Values.Select(d => GetFactorCell(FCellType.Default, d.Value.GetFormattedNumber(), fvDependence.FactorType)))
            {
                yield return factorCell;
            }
        }

        /// <summary>
        /// Получить тело таблицы
        /// </summary>
        private IEnumerable<List<FactorCell>> GetDependenciesBody(IEnumerable<FactorValueDependence> dependencies)
        {
            // One fully built row per dependency, in the order the dependencies are given.
            foreach (FactorValueDependence fvDependence in dependencies)
            {
                yield return GetDependenciesRow(fvDependence).ToList();
            }
        }

        /// <summary>
        /// Получить последнюю строку таблицы
        /// </summary>
        private IEnumerable<FactorCell> GetPeriodsBody(IList<CPeriod> periods, ComplexFactorInfo cfi)
        {
            // Last table row: the coefficient name followed by its value in each shown period,
            // with the unit suffix for money coefficients.
            yield return GetFactorCell(FCellType.RowHeader, cfi.Name);
            foreach (FactorCell factorCell in periods.Select(period => GetFactorCell(FCellType.Footer, period.ComplexFactor(cfi.Property).GetFormattedNumber(), cfi.FactorType)))
            {
                yield return factorCell;
            }
        }

        /// <summary>
        /// Периоды, выбранные по текущему фильтру
        /// </summary>
        private IEnumerable<CPeriod> GetPeriodsByOption()
        {
            // The range check includes both the start and the end date. When Periods is empty the
            // filter lambda never runs, so a null CurrentTableDataOption is never dereferenced.
            return Periods == null
                       ? new CPeriod[] { }
                       : Periods.Where(period => period.Date >= CurrentTableDataOption.StartDate && period.Date <= CurrentTableDataOption.EndDate);
        }

        /// <summary>
        /// Текущий выбор по отображению данных
        /// </summary>
        public TableDataOption CurrentTableDataOption
        {
            get
            {
                // With no options there is no current choice; callers then get null.
                if (TableDataOptions == null || TableDataOptions.Count() == 0)
                {
                    return null;
                }
                // The first option is the default and is cached on first read.
                return _CurrentTableDataOption ?? (_CurrentTableDataOption = TableDataOptions.First());
            }
            set
            {
                // Choosing another option rebuilds the table at once and notifies both the choice
                // and DataValues.
                _CurrentTableDataOption = value;
                UpdateDataValues();
                OnPropertyChanged("CurrentTableDataOption", "DataValues");
            }
        }

        /// <summary>
        /// Текущий выбор по отображению данных
        /// </summary>
        private TableDataOption _CurrentTableDataOption;

        /// <summary>
        /// Кол-во периодов для одного выбора
        /// </summary>
        private const int PeriodsToShow = 3;

        /// <summary>
        /// Проверка достаточности периодов для формирования выбора
        /// </summary>
        private bool IsEnoughPeriods(ICollection<CPeriod> periods, CPeriod newPeriod)
        {
            // Yearly analyses close a chunk when it already holds PeriodsToShow periods.
            if (FinAnalysis.Step == FinAnalysisSteps.Year)
            {
                return periods.Count == PeriodsToShow;
            }
            // An empty chunk never closes, so each chunk holds at least one period.
            if (periods.Count == 0)
            {
                return false;
            }
            // Quarterly analyses close a chunk when the incoming period starts a new year,
            // compared with the chunk's first period.
            return periods.First().Date.Year != newPeriod.Date.Year;
        }

        /// <summary>
        /// Выборы по отображению данных
        /// </summary>
        public IEnumerable<TableDataOption> TableDataOptions
        {
            get
            {
                // Without periods an empty sequence is returned and nothing is cached.
                if (Periods == null)
                {
                    return new TableDataOption[] { };
                }
                if (_TableDataOptions == null)
                {
                    // Built once: periods are grouped into contiguous chunks in list order, and
                    // each chunk becomes one option. E.g. yearly 2016–2020 give "2016, 2017, 2018"
                    // and "2019, 2020"; quarterly data for 2019 and 2020 gives "2019" and "2020".
                    _TableDataOptions = new List<TableDataOption>();
                    IList<CPeriod> periods = new List<CPeriod>();
                    foreach (CPeriod period in Periods)
                    {
                        if (IsEnoughPeriods(periods, period))
                        {
                            // TableDataOption copies the periods into its own list, so clearing
                            // the working list on the next line does not empty the option just
                            // added.
                            _TableDataOptions.Add(new TableDataOption(periods, FinAnalysis.Step));
                            periods.Clear();
                        }

                        periods.Add(period);
                    }
                    // The last, possibly shorter, chunk is added after the loop.
                    if(periods.Count > 0)
                        _TableDataOptions.Add(new TableDataOption(periods, FinAnalysis.Step));
                }
                return _TableDataOptions;
            }
        }

        /// <summary>
        /// Выборы по отображению данных
        /// </summary>
        private IList<TableDataOption> _TableDataOptions;

        /// <summary>
        /// Обновить данные для таблицы
        /// </summary>
        private void UpdateDataValues()
        {
            // The table is rebuilt from scratch for the periods of the current option and the
            // current Factor, which must not be null.
            DataValues = new List<List<FactorCell>>();

            IList<CPeriod> periods = GetPeriodsByOption().ToList();

            // Quarterly analyses get two header rows (years, then quarters); other steps get one
            // row of dates.
            DataValues.AddRange(GetPeriodHeader(periods, FinAnalysisSteps.Quarter == FinAnalysis.Step));
            // Dependency rows come from the coefficient itself and differ between full and express
            // balance.
            DataValues.AddRange(GetDependenciesBody(GetDependencies(Factor, periods, FinAnalysis.Deptor.BalanceOption.IsFullBalance)));
            DataValues.Add(GetPeriodsBody(periods, Factor).ToList());
        }

        /// <summary>
        /// Последний период по порядку из отображения
        /// </summary>
        private CPeriod LastPeriod
        {
            // Set by PeriodsUpdated to the list's last period; GetOutput, the Output setter and
            // CurrentFactorValue read values from it.
            get { return _LastPeriod; }
            set
            {
                _LastPeriod = value;
                OnPropertyChanged("LastPeriod");
            }
        }

        /// <summary>
        /// Последний период по порядку из отображения
        /// </summary>
        private CPeriod _LastPeriod;

        /// <summary>
        /// Первый период по порядку из отображения
        /// </summary>
        private CPeriod FirstPeriod
        {
            // Set by PeriodsUpdated to the list's first period; used with LastPeriod to judge each
            // coefficient's trend.
            get { return _FirstPeriod; }
            set
            {
                _FirstPeriod = value;
                OnPropertyChanged("FirstPeriod");
            }
        }

        /// <summary>
        /// Первый период по порядку из отображения
        /// </summary>
        private CPeriod _FirstPeriod;

        /// <summary>
        /// Изменение фактора
        /// </summary>
        public void FactorChanged()
        {
            // Nothing is refreshed until both a coefficient and periods exist.
            if (Factor != null && Periods != null)
            {
                while (FinAnalysis.Deptor.BalanceOption == null) { }
                UpdateDataValues();

                // A new dictionary is built for the chart; when two periods share a date, only the
                // first one's value is kept.
                DataSeries = new Dictionary<DateTime, double>();
                foreach (CPeriod item in Periods)
                {
                    if (!DataSeries.ContainsKey(item.Date))
                    {
                        DataSeries.Add(item.Date, (double)item.ComplexFactor(Factor.Property));
                    }
                }

                // The status entry is found by code; a missing entry or any status other than
                // GoodStatus makes the line red.
                FactorValueOutput currentFactorValue = FactorValueOutputs.FirstOrDefault(f => f.Factor.Property == Factor.Property);
                GraphColor = currentFactorValue != null && currentFactorValue.Status == GoodStatus ? "Green" : "Red";

                // Value span of the coefficient over all periods, used to pad the Y range.
                double min = (double)Periods.Min(p => p.ComplexFactor(Factor.Property));
                double max = (double)Periods.Max(p => p.ComplexFactor(Factor.Property));

                if (min != max)
                {
                    // Padding uses the already-lowered min when raising max; e.g. min 10, max 20
                    // gives min 9 and then max 20 + (20 − 9) × 0.1 = 21.1.
                    min -= (max - min) * 0.1;
                    max += (max - min) * 0.1;
                }
                else
                {
                    // For equal values each bound moves 10% away from the value, e.g. 5 gives 4.5
                    // and 5.5, and −5 gives −5.5 and −4.5.
                    min *= min < 0 ? 1.1 : 0.9;
                    max *= max < 0 ? 0.9 : 1.1;
                }
                // All values zero cannot be scaled away from zero, so a fixed range of −100 to 100
                // is used.
                if (min == 0 && max == 0)
                {
                    min = -100;
                    max = 100;
                }

                // Each bound property is announced separately so the bindings re-read their
                // getters.
                OnPropertyChanged("Factor");
                OnPropertyChanged("DataSeries");
                OnPropertyChanged("DataValues");
                OnPropertyChanged("ValueRange");
                OnPropertyChanged("YFormat");
                OnPropertyChanged("YHeader");
                OnPropertyChanged("Output");
                OnPropertyChanged("IsOutputEnabled");
                OnPropertyChanged("FactorValueOutputs");
                OnPropertyChanged("GraphColor");
                OnPropertyChanged("Expression");
                OnPropertyChanged("Description");
                OnPropertyChanged("FormulaDescription");
                OnPropertyChanged("OutputsVariants");
                OnPropertyChanged("SelectedOutputVariant");
                OnPropertyChanged("FactorValueOutputsView");
                OnPropertyChanged("CurrentFactorValue");
                OnPropertyChanged("Dependencies");
                OnPropertyChanged("TableDataOptions");
                OnPropertyChanged("CurrentTableDataOption");
                OnPropertyChanged("FactorUnit");
                OnPropertyChanged("UnitsShort");
                OnPropertyChanged("ShowMoney");
                OnPropertyChanged("LastPeriod");
                // One call can announce several names at once.
                OnPropertyChanged("Costs", "VariableCosts", "FixedCosts", "Revenue");

                // Marks the entry for the current coefficient, matched by code, and clears the
                // mark on all others.
                foreach (FactorValueOutput factorValueOutput in FactorValueOutputs)
                {
                    factorValueOutput.IsCurrent = Factor.Property == factorValueOutput.Factor.Property;
                }
            }
        }
        #region Overrides of SBaseState

        /// <summary>
        /// Загрузить данные
        /// </summary>
        protected override void LoadData()
        {
            // Without FactorArgs navigation arguments the state stays empty.
            if (MyArgs == null)
            {
                return;
            }

            // The analysis is stored before Periods and Factor are assigned, because FactorChanged
            // reads it.
            _finAnalysis = GALRIRIX.BLL.Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(MyArgs.FinAnalysisId);
            if (_finAnalysis == null)
            {
                // A missing analysis stops loading with an exception that names the requested id.
                throw new ObjectNotFoundException(string.Format("FinAnalysis with id: '{0}' not found",MyArgs.FinAnalysisId));
            }

            // Assigning Periods runs PeriodsUpdated, which builds the status list before the
            // coefficient is chosen.
            Periods = GALRIRIX.BLL.Home.Instance.PeriodFacade.GetByFinAnalysis(_finAnalysis);

            // The coefficient passed in the arguments becomes current, which runs FactorChanged.
            Factor = MyArgs.Factor;

            // First throws when the analysis has no periods.
            Unit = Periods.First().Unit;
        }
        #endregion

        /// <summary>
        /// Содержит ли список периодов периоды с пустыми фактор значениями
        /// </summary>
        public bool ExistsEmptyFactorValues
        {
            // Drives the visibility of the MessageState warning that asks for balance data.
            get { return _ExistsEmptyFactorValues; }
            private set
            {
                _ExistsEmptyFactorValues = value;
                OnPropertyChanged("ExistsEmptyFactorValues");
            }
        }

        /// <summary>
        /// Содержит ли список периодов периоды с пустыми фактор значениями
        /// </summary>
        private bool _ExistsEmptyFactorValues = true;

        /// <summary>
        /// Метод вызывается при изменении списка периодов
        /// </summary>
        private void PeriodsUpdated()
        {
            // A new list replaces the old one; the cached FactorValueOutputsView is not rebuilt
            // here.
            FactorValueOutputs = new List<FactorValueOutput>();
            // First and Last throw on an empty list, so Periods must hold at least one period.
            FirstPeriod = Periods.First();
            LastPeriod = Periods.Last();
            foreach (ComplexFactorInfo cfi in CPeriod.Factors)
            {
                decimal factorFirst = FirstPeriod.ComplexFactor(cfi.Property);
                decimal factorLast = LastPeriod.ComplexFactor(cfi.Property);
                // A coefficient counts as empty only when both its first and last values equal the
                // CPeriod.EMPTY marker.
                bool emptyFactors = factorFirst == CPeriod.EMPTY && factorLast == CPeriod.EMPTY;
                if (!emptyFactors)
                {
                    // The flag starts true and is only ever cleared here, as soon as any
                    // coefficient has a non-empty first or last value.
                    ExistsEmptyFactorValues = false; // выявлено значение коэффициента не равное "EMPTY"
                }

                // The graph form is chosen from the first and last values of the coefficient; a
                // null result counts as good below.
                ФормаГрафика? formGraphic = ИнтерпретацияКоэффициентов.ФормаГрафикаКоэффициента(cfi.Property, factorFirst, factorLast);
                // A null graph form, as well as a form whose last value is in the norm range or, for
                // a single norm, at or above it, counts as the good status.
                bool isGood = formGraphic == null
                              || formGraphic == ФормаГрафика.FMin_SGood
                              || formGraphic == ФормаГрафика.FGood_SGood
                              || formGraphic == ФормаГрафика.FMore_SGood
                              || formGraphic == ФормаГрафика.FMin_SMax2
                              || formGraphic == ФормаГрафика.FMax_SMax2;

                // The shown value is the last period's value. A bad, non-empty status gets the
                // second colour, and all others are black. Empty coefficients are shown in bold.
                FactorValueOutputs.Add(new FactorValueOutput
                                         {
                                             Factor = cfi,
                                             FactorValue = Periods.Last().ComplexFactor(cfi.Property),
                                             Status = isGood ? GoodStatus : BadStatus,
                                             Foreground = (isGood || emptyFactors) ? "Black" : "#CB6071",
                                             FontWeight = emptyFactors ? "Bold" : "Normal"
                                         });
            }
            // Announces the new list, the group flags and the values that depend on LastPeriod.
            OnPropertyChanged("FactorValueOutputs");
            OnPropertyChanged("PExpressValuesShow");
            OnPropertyChanged("FExpressValuesShow");
            OnPropertyChanged("DExpressValuesShow");
            OnPropertyChanged("IsExpressValuesShow");
            OnPropertyChanged("CurrentFactorValue");
            OnPropertyChanged("LastPeriod");
            OnPropertyChanged("BreakEvenState");
            OnPropertyChanged("DeliberateBankruptcyState");
        }

        /// <summary>
        /// Текущее значение фактора
        /// </summary>
        public decimal CurrentFactorValue
        {
            get 
            {
                // Before any periods are loaded the value is 0; afterwards it is the last period's
                // value for the current coefficient.
                if(LastPeriod == null)
                    return 0;
                return LastPeriod.ComplexFactor(Factor.Property);
                }
        }

        /// <summary>
        /// Date of the last period, or DateTime.MinValue before PeriodsUpdated has run.
        /// </summary>
        public DateTime CurrentFactorDate
        {
            get
            {
                if (LastPeriod == null)
                    return DateTime.MinValue;
                return LastPeriod.Date;
            }
        }

        /// <summary>
        /// Сообщение
        /// </summary>
        public SMessage MessageState
        {
            get
            {
                // One message object is created once, but its visibility and quarterly flag are
                // updated on every read from the current state.
                if (_MessageState == null)
                {
                    _MessageState = new SMessage("Внимание!", "Заполните (или импортируйте) исходные данные баланса для расчёта экспресс-анализа и формирования документа Финансового анализа");
                }
                _MessageState.Visibility = ExistsEmptyFactorValues ? Visibility.Visible : Visibility.Collapsed;
                _MessageState.IsFinAnalizeStepQuarter = FinAnalysis.Step == FinAnalysisSteps.Quarter;
                return _MessageState;
            }
        }
        /// <summary>
        /// Сообщение
        /// </summary>
        private SMessage _MessageState;


        /// <summary>
        /// Парсер латеха для формул
        /// </summary>
        private static readonly LaTeXStringParser LatexParser = new LaTeXStringParser { DefaultEncoding = Encoding.Default };

        /// <summary>
        /// Выражение для формулы фактора
        /// </summary>
        public ExpressionBase Expression
        {
            get { return GetExpression(); }
        }

        /// <summary>
        /// Выражение для формулы фактора
        /// </summary>
        private ExpressionBase GetExpression()
        {
            // A new expression is parsed from the coefficient's LaTeX formula on each read; the
            // formula differs between full and express balance.
            if (Factor == null)
            {
                return null;
            }
            return LatexParser.Parse(Factor.Formula(FinAnalysis.Deptor.BalanceOption.IsFullBalance));
        }

        /// <summary>
        /// Описание для формулы фактора
        /// </summary>
        public string Description
        {
            get
            {
                if (Factor == null)
                {
                    return string.Empty;
                }
                // The description text also depends on whether the balance is full or express.
                return Factor.Description(FinAnalysis.Deptor.BalanceOption.IsFullBalance);
            }
        }

        /// <summary>
        /// Описание для формул, используемых в факторе
        /// </summary>
        public string FormulaDescription
        {
            get
            {
                // Unlike Description, this also returns an empty string when the analysis is not
                // loaded yet.
                if (Factor == null || FinAnalysis == null)
                {
                    return string.Empty;
                }
                return Factor.FormulaDescription(FinAnalysis.Deptor.BalanceOption.IsFullBalance);
            }
        }

        /// <summary>
        /// Зависимости
        /// </summary>
        private IEnumerable<FactorValueDependence> GetDependencies(ComplexFactorInfo factor,
                                                                   IEnumerable<CPeriod> periods, bool IsFullBalance)
        {
            // The parameter, not the property of the same name, decides between full and express
            // balance dependencies.
            return factor.Dependencies(periods, IsFullBalance);
        }

        #region Implementation of IActionContainer

        /// <summary>
        /// Действия, которые видны на кнопках разделов в дереве разделов выбранного исследования
        /// </summary>
        public IEnumerable<UIAction> DynamicActions
        {
            // Assigning the list notifies the binding; reads return it unchanged.
            get { return _DynamicActions; }
            set
            {
                _DynamicActions = value;
                OnPropertyChanged("DynamicActions");
            }
        }
        /// <summary>
        /// Действия, которые видны на кнопках разделов в дереве разделов выбранного исследования
        /// </summary>
        private IEnumerable<UIAction> _DynamicActions;

        #endregion

        /// <summary>
        /// Состояние анализа рентабельности
        /// </summary>
        public SBreakEven BreakEvenState
        {
            // Created on first read; when there are no periods the factory returns null, and
            // because ?? treats null as not created, the next read tries again. The other three
            // analysis states are cached the same way.
            get { return _BreakEvenState ?? (_BreakEvenState = GetBreakEvenState()); }
        }
        /// <summary>
        /// Состояние анализа рентабельности
        /// </summary>
        private SBreakEven _BreakEvenState;

        /// <summary>
        /// Состояние анализа восстановления (утраты) платежеспособности
        /// </summary>
        public SRecoveryOrLossFactorSolvency RecoveryOrLossFactorSolvencyState
        {
            get { return _recoveryOrLossFactorSolvencyState ?? (_recoveryOrLossFactorSolvencyState = GetRecoveryOrLossFactorSolvencyState()); }
        }

        /// <summary>
        /// Состояние анализа восстановления (утраты) платежеспособности
        /// </summary>
        private SRecoveryOrLossFactorSolvency _recoveryOrLossFactorSolvencyState;

        /// <summary>
        /// Состояние анализа рентабельности
        /// </summary>
        private SBreakEven GetBreakEvenState()
        {
            if (Periods == null || Periods.Count == 0)
            {
                return null;
            }
            // The break-even state gets the periods with the same step, axis interval, interval
            // type and short unit as this page's chart.
            return new SBreakEven(Periods, FinAnalysis.Step, Interval, IntervalType, UnitsShort);
        }

        /// <summary>
        /// Состояние анализа восстановления (утраты) платежеспособности
        /// </summary>
        private SRecoveryOrLossFactorSolvency GetRecoveryOrLossFactorSolvencyState()
        {
            if (Periods == null || Periods.Count == 0)
            {
                return null;
            }
            // Same inputs as the break-even state apart from the short unit.
            return new SRecoveryOrLossFactorSolvency(Periods, FinAnalysis.Step, Interval, IntervalType);
        }

        /// <summary>
        /// Состояние определения преднамеренного банкротства
        /// </summary>
        public SDeliberateBankruptcy DeliberateBankruptcyState
        {
            get { return _SDeliberateBankruptcy ?? (_SDeliberateBankruptcy = GetDeliberateBankruptcyState()); }
        }

        /// <summary>
        /// Состояние определения преднамеренного банкротства
        /// </summary>
        private SDeliberateBankruptcy _SDeliberateBankruptcy;

        /// <summary>
        /// Состояние определения преднамеренного банкротства
        /// </summary>
        private SDeliberateBankruptcy GetDeliberateBankruptcyState()
        {
            if (Periods == null || Periods.Count == 0)
            {
                return null;
            }
            // Gets only the periods and the chart interval settings; the analysis step is not
            // passed.
            return new SDeliberateBankruptcy(Periods, Interval, IntervalType);
        }

        /// <summary>
        /// Состояние деления на состав (нетто)
        /// </summary>
        public SMeatOfCompany MeatOfCompanyState
        {
            get { return _MeatOfCompanyState ?? (_MeatOfCompanyState = GetMeatOfCompanyState()); }
        }

        /// <summary>
        /// Состояние деления на состав (нетто)
        /// </summary>
        private SMeatOfCompany _MeatOfCompanyState;

        /// <summary>
        /// Состояние деления на состав (нетто)
        /// </summary>
        private SMeatOfCompany GetMeatOfCompanyState()
        {
            if (Periods == null || Periods.Count == 0)
            {
                return null;
            }
            // Gets only the periods.
            return new SMeatOfCompany(Periods);
        }

        /// <summary>
        /// Настройки вывода для определенного периода
        /// </summary>
        public class TableDataOption
        {
            /// <summary>
            /// Текущий этап для разделения на кварталы или года
            /// </summary>
            private FinAnalysisSteps _step;
            /// <summary>
            /// Периоды для выбора (данная опция)
            /// </summary>
            private List<CPeriod> _periods = new List<CPeriod>();

            /// <summary>
            /// Конструктор настройки
            /// </summary>
            /// <param name="periods">Периоды для выбора (данная опция)</param>
            /// <param name="step">Текущий этап для разделения на кварталы или года</param>
            public TableDataOption(IEnumerable<CPeriod> periods, FinAnalysisSteps step)
            {
                // The periods are copied, so the caller may clear or reuse its list; the range is
                // the first and last of the given periods, and First throws when none are given.
                _periods.AddRange(periods);
                StartDate = periods.First().Date;
                EndDate = periods.Last().Date;
                _step = step;
            }

            /// <summary>
            /// Отображаемое название опции
            /// </summary>
            public string Name
            {
                get
                {
                    // Yearly options are named by listing their years, e.g. "2016, 2017, 2018";
                    // other steps use the start year alone, e.g. "2019".
                    if (FinAnalysisSteps.Year == _step)
                    {
                        return string.Join(", ", _periods.Select(period => period.Date.Year.ToString()).ToArray());
                    }
                    return string.Format("{0}", StartDate.Year);
                }
            }
            /// <summary>
            /// Начальная дата для выбора
            /// </summary>
            public DateTime StartDate { get; set; }
            /// <summary>
            /// Конечная дата для выбора
            /// </summary>
            public DateTime EndDate { get; set; }
        }
    }
}
