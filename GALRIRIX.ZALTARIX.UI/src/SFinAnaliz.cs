/*
 * Backs the financial-analysis card and the WPF bindings around it. SFinAnaliz loads an analysis
 * and its periods through Home.Instance facades, regenerates conclusions, merges them with the
 * ones stored earlier and saves the result before exposing titles, dates and conclusion texts. The
 * stored conclusions are a serialized string on ObjectForEdit.Outputs. The Outputs property
 * deserializes that string lazily into a cached object, and each FOutput setter writes the whole
 * object back and saves at once. LoadData picks the new-analysis or existing-analysis path, then
 * raises change notifications so bindings reread the computed properties.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Data;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// One row of factor values for display; only IsCurrent raises PropertyChanged, so other
	/// properties changed after binding are not pushed to the view.
	/// </summary>
	public class FactorValueOutput : INotifyPropertyChanged
	{
		#region Variables

		private bool _isCurrent;

		#endregion Variables

		#region Properties

		public ComplexFactorInfo Factor { get; set; }

		public decimal FactorValue { get; set; }
		public string FactorValueString
		{
			get
			{
				// A value equal to CPeriod.EMPTY or CPeriod.INFINITY shows as a dash; any other
				// value uses the "F" fixed-point format with the culture's default decimal count.
				if (!FactorValueIsEmpty(this.FactorValue))
				{
					return FactorValue.ToString("F");
				}
				else
				{
					return "—";
				}
			}
		}
		public string Status { get; set; }

		public string Foreground { get; set; }

		public bool IsCurrent
		{
			get
			{
				return _isCurrent;
			}
			set
			{
				_isCurrent = value;
				OnPropertyChanged("IsCurrent");
			}
		}
		public string FontWeight { get; set; }
		private bool FactorValueIsEmpty(decimal factorValue)
		{
			return factorValue == CPeriod.EMPTY || factorValue == CPeriod.INFINITY;
		}
		#endregion Properties

		#region Methods

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		#endregion Methods

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Events
	}

	/// <summary>
	/// Стоимости показателя за квартал
	/// </summary>
	public class QuarterDataValue
	{
		/// <summary>
		/// Квартал
		/// </summary>
		public string Quarter { get; set; }

		/// <summary>
		/// Стоимость показателя
		/// </summary>
		public string Value { get; set; }

		/// <summary>
		/// Признак, что это квартальный шаг
		/// </summary>
		public bool IsQuarterStep { get; set; }
	}
	public class BoolToVisibilityConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Visible only when the bound value equals the converter parameter; otherwise Hidden,
			// which keeps the element's layout space.
			return value.Equals( parameter ) ? Visibility.Visible : Visibility.Hidden;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			return null;
		}

		#endregion IValueConverter Members
	}

    /// <summary>
    /// Cell whose text and width depend on its type. Link and row-header cells are 200 wide and
    /// have shortened text; other cells take the shared maximum width times their column span.
    /// </summary>
    public class FactorCell
    {
        private string _Content = string.Empty;
        public string Content
        {
            get
            {
                return PrepareContent(_Content);
            }
            set
            {
                _Content = value;
            }
        }

        public int ColSpan { get; set; }

        public FCellType Type { get; set; }

        public string ToolTip { get; set; }

        public object Tag { get; set; }

        public double Width
        {
            get
            {
                return GetWidth();
            }
        }

        /// <summary>
        /// Evaluated on every Width read, so widths follow the current maximum rather than the
        /// value at construction.
        /// </summary>
        private Func<double> GetMaxWidth { get; set; }

        public FactorCell(FCellType type, string content, Func<double> getMaxWidth, int colSpan = 1)
        {
            ColSpan = colSpan;
            this.Type = type;
            // ToolTip keeps the full text, while the Content getter returns the shortened form for
            // link and header cells.
            ToolTip = Content = content;
            GetMaxWidth = getMaxWidth;
        }

        private double GetWidth()
        {
            // For other cells, a maximum width of 80 and ColSpan 3 gives 240.
            if (this.Type == FCellType.Link || this.Type == FCellType.RowHeader)
                return 200;
            else
                return GetMaxWidth() * ColSpan;
        }

        /// <summary>
        /// A 35-character string becomes its first 30 characters plus "..." (33 in all); a string
        /// of exactly 30 is returned unchanged.
        /// </summary>
        string SafeSubstring(string str, int startPos, int length, string end)
        {
            return str.Length > length ? str.Substring(startPos, length) + end : str;
        }

        string PrepareContent(string content)
        {
            if (this.Type == FCellType.Link || this.Type == FCellType.RowHeader) return SafeSubstring(content, 0, 30, "...");
            else
                return content;
        }
    }
	/// <summary>
	/// Lets radio buttons share one enum property: each button passes its own value as parameter
	/// and is checked when the bound value equals it.
	/// </summary>
	public class RadioButtonConverter<T> : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			if ( value == null || parameter == null )
				return false;

			return ( value.Equals( parameter ) );
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Only the button becoming checked writes its parameter back; Binding.DoNothing from
			// the button being unchecked leaves the source unchanged.
			if ( !value.Equals( true ) )
				return Binding.DoNothing;

			return parameter;
		}
	}
	public class RadioButtonYesNoConverter : RadioButtonConverter<FYesNo>
	{
	}

	public class RadioButtonRecoveryProcedureConverter : RadioButtonConverter<FRecoveryProcedure>
	{

	}

	public class SFinAnaliz : SDialog<CFinAnalysis>
	{
		#region Fields

		/// <summary>
		/// Owner callback that sets the window caption; called at the end of a successful load.
		/// </summary>
		private readonly Action<string> _setWindowTitle;
		private SFactorState _factorState;
		/// <summary>
		/// Deserialized form of ObjectForEdit.Outputs; filled on first read of Outputs and replaced
		/// by RealoadObjectForEdit.
		/// </summary>
		private FinAnalysisOutputs _Outputs;

		public const string EPERIODS = "Periods";
		public const string EWRAPPEDPERIODS = "WrappedPeriods";
		#endregion Fields

		#region Constructor

		public SFinAnaliz(Action<string> setWindowTitle)
		{
			_setWindowTitle = setWindowTitle;
		}

		#endregion Constructor
		
		/// <summary>
		/// Refetches the analysis by the current Id and re-deserializes its outputs so the cache
		/// matches the fresh object; ObjectForEdit must already be set.
		/// </summary>
		public void RealoadObjectForEdit()
		{
			ObjectForEdit = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(ObjectForEdit.Id);
			_Outputs = DeserializeOutputs(ObjectForEdit.Outputs);
		}

		private FinAnalysisOutputs DeserializeOutputs(string outputs)
		{
			return FinAnalysisOutputs_Serializer.DeSerialize(outputs);
		}

		/// <summary>
		/// Null while no analysis is loaded; otherwise deserializes once and reuses that instance,
		/// so setters edit the same object that SaveOutputs serializes.
		/// </summary>
		private FinAnalysisOutputs Outputs
		{
			get
			{
				if (ObjectForEdit == null)
					return null;

				if (_Outputs == null)
					_Outputs = DeserializeOutputs(ObjectForEdit.Outputs);

				return _Outputs;
			}
		}

		/// <summary>
		/// Serializes the entire outputs object, not only the changed field, and saves the whole
		/// analysis on every call.
		/// </summary>
		private void SaveOutputs()
		{
			ObjectForEdit.Outputs = FinAnalysisOutputs_Serializer.Serialize(this.Outputs);
			Home.Instance.FinAnalizFacade.Save(ObjectForEdit);
		}

		#region Conclusions

		public string FOutput1
		{
			get
			{
				if (Outputs == null)
					return String.Empty;

				return Outputs.FinAnalysisOutput1;
			}
			set
			{
				// Outputs is used without a null check here, so a loaded analysis is required;
				// each assignment is saved before the view is notified.
				Outputs.FinAnalysisOutput1 = value;
				SaveOutputs();
				OnPropertyChanged("FOutput1");
			}
		}

        public Visibility NotVisibleForProcedureTypeKP
        {
			get
			{
				if (ObjectForEdit?.ProcedureType == ProcedureType.KP)
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
        }
		
		/// <summary>
		/// True only when AvailablePayment is FYesNo.Yes, and false when nothing is loaded.
		/// </summary>
		public bool CanOpenConstructorForFOutput2
		{
			get
			{
				if (Outputs == null)
					return false;

				return Outputs.AvailablePayment == FYesNo.Yes;
			}
		}

		public string FOutput2
		{
			get
			{
				if (Outputs == null)
					return String.Empty;

				return Outputs.FinAnalysisOutput2;
			}
			set
			{
				Outputs.FinAnalysisOutput2 = value;
				SaveOutputs();
				OnPropertyChanged("FOutput2");
			}
		}

		public string FOutput3
		{
			get
			{
				if (Outputs == null)
					return String.Empty;

				return Outputs.FinAnalysisOutput3;
			}
			set
			{
				Outputs.FinAnalysisOutput3 = value;
				SaveOutputs();
				OnPropertyChanged("FOutput3");
			}
		}

		#endregion Conclusions

		#region Factors

		/// <summary>
		/// Groups by the calendar year of each period's Date, in first-seen order; quarters from
		/// two different years form two groups keyed by those years.
		/// </summary>
		private IEnumerable<IGrouping<int, CPeriod>> GetGrouppedPeriodsByYear(IList<CPeriod> periods)
		{
			var groups = from period in periods
						 group period by period.Date.Year;

			return groups;
		}

		/// <summary>
		/// Quarterly analyses get periods grouped by year for nested display; other steps get the
		/// flat list. ObjectForEdit is checked first because IsFinAnalizeStepQuarter dereferences
		/// it.
		/// </summary>
		public IEnumerable WrappedPeriods
		{
			get
			{
				if (ObjectForEdit == null)
					return null;

				if (IsFinAnalizeStepQuarter)
				{
					return GetGrouppedPeriodsByYear(Periods);
				}
				else
				{
					return Periods;
				}
			}
		}

		public bool IsFinAnalizeStepQuarter
		{
			get
			{
				return ObjectForEdit.Step == FinAnalysisSteps.Quarter;
			}
		}
		/// <summary>
		/// Финанализ содержит период/периоды
		/// </summary>
		public virtual IList<CPeriod> Periods { get; protected set; }

		/// <summary>
		/// Готовность финанализа
		/// </summary>
		public virtual bool NotCreated
		{
			// Also true before a load, while Periods is still null; the period-based getters below
			// then return empty values.
			get { return Periods == null || Periods.Count == 0; }
		}
		/// <summary>
		/// Заголовок стартовой даты
		/// </summary>
		public virtual string FAStart
		{
			get
			{
				return GetPeriodTitle(StartDate);
			}
		}
		/// <summary>
		/// Заголовок конечной даты
		/// </summary>
		public virtual string FAEnd
		{
			get
			{
				return GetPeriodTitle(EndDate);
			}
		}

		/// <summary>
		/// Maps months 1–12 to quarters 1–4 by rounding month/3 up: month 5 gives 1.67, which
		/// becomes 2, and month 12 gives 4.
		/// </summary>
		private int GetQuarterByMonth(double month)
		{
			return (int)Math.Ceiling(month / 3);
		}

		private string GetQuarterFormattedDate(DateTime date)
		{
			return String.Format("{0} квартал {1}", GetQuarterByMonth(date.Month), date.Year);
		}

		/// <summary>
		/// Quarter-step analyses show the quarter number and year; others use the current culture's
		/// short date pattern.
		/// </summary>
		private string GetPeriodTitle(DateTime periodDate)
		{
			if (NotCreated)
				return String.Empty;

			if (ObjectForEdit?.Step == FinAnalysisSteps.Quarter)
			{
				return GetQuarterFormattedDate(periodDate);
			}

			return periodDate.ToShortDateString();
		}

		/// <summary>
		/// Дата начала финанализа
		/// </summary>
		public virtual DateTime StartDate
		{
			get
			{
				if (ObjectForEdit == null)
					return default(DateTime);

				return ObjectForEdit.StartDate;
			}
		}

		/// <summary>
		/// Дата окончания финанализа
		/// </summary>
		public virtual DateTime EndDate
		{
			get
			{
				if (ObjectForEdit == null)
					return default(DateTime);

				return ObjectForEdit.EndDate;
			}
		}


		/// <summary>
		/// дата окончания анализа
		/// </summary>
		private DateTime FDate
		{
			get
			{
				if (NotCreated)
					return DateTime.MinValue;

				// Uses the date of the last element in Periods as the analysis end.
				return Periods[Periods.Count - 1].Date;
			}
		}

		/// <summary>
		/// Шаг финанализа
		/// </summary>
		public virtual string FAStep
		{
			get
			{
				if (NotCreated)
					return string.Empty;

				var p = Periods[0];

				// The step is inferred from the first period's length: up to 300 days counts as a
				// quarter (for example 92), while 365 gives a year.
				if (p.Days <= 300)
				{
					return "квартал";
				}

				return "год";
			}
		}

		/// <summary>
		/// Заголовок стартовой даты
		/// </summary>
		public virtual string FASDate
		{
			get { return NotCreated ? String.Empty : Periods[0].Date.ToShortDateString(); }
		}
		/// <summary>
		/// Заголовок конечной даты
		/// </summary>
		public virtual string FAFDate
		{
			get { return NotCreated ? String.Empty : FDate.ToShortDateString(); }
		}
		/// <summary>
		/// Агрументы для вкладки
		/// </summary>
		public FinAnalysisArgs MyArgs
		{
			// Null when the tab was opened without arguments or with arguments of another type;
			// LoadData treats that as creating a new analysis.
			get { return this.Arguments != null ? Arguments as FinAnalysisArgs : null; }
		}

		/// <summary>
		/// Информация для формы создания
		/// </summary>
		public virtual SCreateFA SCreateFA { get; set; }

		/// <summary>
		/// состояние таблицы
		/// </summary>
		public virtual SFactorState FactorState
		{
			get { return _factorState; }
			set
			{
				_factorState = value;
				OnPropertyChanged("FactorState");
			}
		}

		#endregion Factors

		#region Loading
		/// <summary>
		///  Асинхронная загрузка информации
		/// </summary>
		protected override void LoadData()
		{
			// Without FinAnalysisArgs the form is in creation mode; with them, an existing
			// analysis is loaded and its conclusions are merged.
			if ( MyArgs == null )
				LoadDataForNewFinAnalysis();
			else
				LoadDataForFinAnalysis();


			// The getters derive from Periods and ObjectForEdit, which have just been replaced, so
			// each dependent property is announced to the bindings.
			OnPropertyChanged( EPERIODS );
			OnPropertyChanged( "NotCreated" );
			OnPropertyChanged( "Created" );
			OnPropertyChanged( "FAStart" );
			OnPropertyChanged( "FAEnd" );
			OnPropertyChanged( "FAStep" );
			OnPropertyChanged( "SCreateFA" );
			OnPropertyChanged( "FASDate" );
			OnPropertyChanged( "FAFDate" );
			OnPropertyChanged( "IsAllProjects" );
			OnPropertyChanged("FOutput1");
			OnPropertyChanged("FOutput2");
			OnPropertyChanged("FOutput3");
			OnPropertyChanged("CanOpenConstructorForFOutput2");
			OnPropertyChanged("NotVisibleForProcedureTypeKP");

			OnPropertyChanged(EWRAPPEDPERIODS);
		}

		private void LoadDataForFinAnalysis()
		{
			var fa = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(MyArgs.FinAnalysisId);
			// A missing analysis only shows a message; ObjectForEdit and Periods stay as they
			// were, and LoadData still raises its notifications.
			if (fa == null)
			{
				MessageBox.Show("Финанализ потерялся");
				return;
			}
			Title = fa.Name;
			Periods = Home.Instance.PeriodFacade.GetByFinAnalysis(fa);
			// Conclusions are regenerated from the freshly loaded periods on every open, so stored
			// choices are compared against current figures.
			var newConclusions = Home.Instance.FinAnalizFacade.GenerateOutputs(Periods);
			var invalidConclusions = new List<string>();
			if (!String.IsNullOrEmpty(fa.Outputs))
			{
				var oldConclusions = FinAnalysisOutputs_Serializer.DeSerialize(fa.Outputs);

				foreach (var currentConclusion in oldConclusions.Outputs)
				{
					// Only conclusions with a non-empty ВыводВыбранный are merged; the rest keep
					// the generated values. The newConclusions indexer expects every stored key to
					// be generated again.
					if (!String.IsNullOrEmpty(currentConclusion.Value.ВыводВыбранный))
					{
						// A conclusion is listed for the prompt when both its template and its
						// ВыводРекомендуемый differ from the regenerated ones; for now it keeps
						// the new values.
						if (currentConclusion.Value.OutputReportTemplate != newConclusions.Outputs[currentConclusion.Key].OutputReportTemplate
							&& currentConclusion.Value.ВыводРекомендуемый != newConclusions.Outputs[currentConclusion.Key].ВыводРекомендуемый)
						{
							invalidConclusions.Add(currentConclusion.Key);
							continue;
						}
						var newConclusion = newConclusions.Outputs[currentConclusion.Key];
						// With the same template, the selection is reset to the new
						// recommendation. With a different template (so the recommendation is
						// unchanged), the earlier template and selection are kept.
						if (newConclusion.OutputReportTemplate == currentConclusion.Value.OutputReportTemplate)
						{
							newConclusion.ВыводВыбранный = newConclusion.ВыводРекомендуемый;
						}
						else
						{
							newConclusion.OutputReportTemplate = currentConclusion.Value.OutputReportTemplate;
							newConclusion.ВыводВыбранный = currentConclusion.Value.ВыводВыбранный;
						}
					}
				}


				if (invalidConclusions.Count > 0)
				{
					var msg = new StringBuilder(" В связи с изменениями рекомендуется пересмотреть выводы для:\n \n");
					foreach (string conclusion in invalidConclusions)
					{
						string name = String.Empty;
						// Looks up each key's display name; names over 60 characters are cut to
						// 60, trimmed and suffixed with "...", so a 75-character name becomes at
						// most 63.
						CFactorInfo.FactorNames.TryGetValue(conclusion, out name);

						if (name.Length > 60)
						{
							name = name.Remove(60).Trim() + "...";
						}

						msg.Append("- " + name + "\n");
					}

					msg.Append("\n Заменить выбранные Вами ранее выводы рекомендованными нами?");

					// Answering no restores the earlier template and selection for each listed
					// conclusion; answering yes keeps the regenerated ones.
					if (!Alert.YesNo(null, msg.ToString()))
					{
						foreach (string conclusion in invalidConclusions)
						{
							newConclusions.Outputs[conclusion].OutputReportTemplate = oldConclusions.Outputs[conclusion].OutputReportTemplate;
							newConclusions.Outputs[conclusion].ВыводВыбранный = oldConclusions.Outputs[conclusion].ВыводВыбранный;
						}
					}
				}
				
				// A stored value that is not JSON is reported as fully recalculated; the merge
				// above still ran on its deserialized form.
				if (!FinAnalysisOutputs_Serializer.IsJson(fa.Outputs))
				{
					Alert.Info(null, "Все коэффициенты были пересчитаны и выводы заменены новыми");
				}
				// The free-text outputs and the three user choices carry over from the stored
				// outputs, whatever the answer was.
				CopyFinAnalysisOutputs(ref newConclusions, oldConclusions);
		  }

			// The merged outputs are saved even when none were stored before; ObjectForEdit is
			// assigned only after saving.
			fa.Outputs = FinAnalysisOutputs_Serializer.Serialize(newConclusions);
			Home.Instance.FinAnalizFacade.Save(fa);
			ObjectForEdit = fa;
			// Both the table state and the creation-form state are built from the same loaded
			// periods and analysis.
			FactorState = new SFactorState(Periods, fa);
			SCreateFA = new SCreateFA(fa);
			_setWindowTitle(string.Format("F•Анализ (Пробная бесплатная версия) — {0}", fa.Name));
		}

		/// <summary>
		/// Copies the three free-text outputs and the PayExpenses, AvailablePayment and
		/// RecoveryProcedure choices; per-factor conclusions stay as merged.
		/// </summary>
		private void CopyFinAnalysisOutputs(ref FinAnalysisOutputs newConclusions, FinAnalysisOutputs oldConclusions)
		{
			newConclusions.FinAnalysisOutput1 = oldConclusions.FinAnalysisOutput1;
			newConclusions.FinAnalysisOutput2 = oldConclusions.FinAnalysisOutput2;
			newConclusions.FinAnalysisOutput3 = oldConclusions.FinAnalysisOutput3;
			newConclusions.PayExpenses = oldConclusions.PayExpenses;
			newConclusions.AvailablePayment = oldConclusions.AvailablePayment;
			newConclusions.RecoveryProcedure = oldConclusions.RecoveryProcedure;
		}

		private void LoadDataForNewFinAnalysis()
		{
			// A fresh SCreateFA holds the form input; Periods stays unset, so NotCreated is true.
			this.SCreateFA = new SCreateFA();
			Title = "Создание финансово-хозяйственного состояния";
		}
		#endregion Loading
	}

	/// <summary>
	/// This converter converts FlowDocument element to XAML and back
	/// </summary>
	[ValueConversion( typeof( string ), typeof( FlowDocument ) )]
	public class FlowDocumentConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			FlowDocument flowDocument = new FlowDocument();

			// A null value yields an empty document; otherwise the string must parse to XAML whose
			// root is a FlowDocument, or the cast throws.
			if ( value != null )
			{
				flowDocument = (FlowDocument)XamlReader.Parse( (string)value );
			}

			return flowDocument;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Null becomes an empty string; otherwise the document is written back as XAML text.
			if ( value == null )
				return string.Empty;
			return XamlWriter.Save( (FlowDocument)value );
		}

		#endregion IValueConverter Members
	}
}
