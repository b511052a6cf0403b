/*
 * Base for page states bound to WPF views; it raises PropertyChanged for its notifying properties.
 * LoadData(Arguments) drives loading. It stores the arguments, and PrepLoadData decides whether
 * the page is blocked. LoadFilter and then LoadData run only when the page is not blocked. The
 * elapsed time is logged, and TextStatus is rebuilt from the filter text. Subclasses supply the
 * work by overriding PrepLoadData, LoadFilter, LoadData, GetProjectFilterTxt and GetDataFilterTxt.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using log4net;
using System.Diagnostics;

namespace GALRIRIX.UIBase
{
	public abstract class SBaseState : IState, INotifyPropertyChanged
	{
		/// <summary>
		/// Names passed to OnPropertyChanged; each must match its property's name for bindings to
		/// refresh.
		/// </summary>
		public const string ETITLE = "Title";
		public const string EOBJECT = "ObjectForEdit";
		public const string ETEXTSTATUS = "TextStatus";
		public const string EDATAFILTER = "DataFilter";

		/// <summary>
		/// Starts with an empty handler so OnPropertyChanged can raise the event without a null
		/// check.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = (s, e) => { };

		public virtual Arguments Arguments { get; set; }

		private string _title;
		public virtual string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
				OnPropertyChanged(ETITLE);
			}
		}

		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		private string _textStatus = string.Empty;
		public virtual string TextStatus
		{
			get
			{
				return _textStatus;
			}
			set
			{
				_textStatus = value;
				OnPropertyChanged(ETEXTSTATUS);
			}
		}

		public Guid ContextId { get; set; }

		public TypePageBlocking TypePageBlocking { get; protected set; }

		/// <summary>
		/// Any TypePageBlocking value other than None counts as blocked.
		/// </summary>
		public bool IsBlocked
		{
			get { return TypePageBlocking != TypePageBlocking.None; }
		}

		private object _dataFilter;

		public virtual object DataFilter
		{
			get
			{
				return _dataFilter;
			}
			// Only subclasses can replace the filter, and each replacement raises the DataFilter
			// change notice.
			protected set
			{
				_dataFilter = value;
				OnPropertyChanged(EDATAFILTER);
			}
		}

		/// <summary>
		/// Built from GetDataFilterTxt with its first character in upper case; it raises no change
		/// notice of its own.
		/// </summary>
		public virtual string DataFilterTxt
		{
			get
			{
				return UpperFirstSymbol(GetDataFilterTxt());
			}
		}

		/// <summary>
		/// True only when two things hold. The filter must have no IsEmpty property or one that
		/// returns true. The arguments must not be a DependProcListArgs with a non-empty ProjectId.
		/// Example: a null filter with CardArgs gives true; DependProcListArgs with a project id
		/// gives false.
		/// </summary>
		public virtual bool IsDataFilterEmpty
		{
			get
			{
				// Found by reflection, so any filter type takes part by exposing an IsEmpty
				// property, which must be bool for the cast below.
				PropertyInfo propEmpty = DataFilter != null ? DataFilter.GetType().GetProperty("IsEmpty") : null;
				DependProcListArgs dependArgs = Arguments as DependProcListArgs;
				return (propEmpty == null || (bool)propEmpty.GetValue(DataFilter, null)) &&
					(dependArgs == null || dependArgs.ProjectId == Guid.Empty);
			}
		}

		/// <summary>
		/// Return a value other than None to stop LoadFilter and LoadData from running.
		/// </summary>
		protected virtual TypePageBlocking PrepLoadData()
		{
			return TypePageBlocking.None;
		}

		protected virtual void LoadData()
		{
		}

		protected virtual void LoadFilter()
		{
		}

		/// <summary>
		/// Загрузить данные в списки
		/// </summary>
		public void LoadData(Arguments args)
		{
			// Stored first so that PrepLoadData and the load overrides can read the new arguments.
			Arguments = args;
			Stopwatch sw = new Stopwatch();
			sw.Start();
			{
				// Reassigned on every load, so a page blocked earlier is unblocked when
				// PrepLoadData returns None.
				this.TypePageBlocking = PrepLoadData();
				if (IsBlocked)
				{
					_log.DebugFormat("Page is blocked");
				}
				else
				{
					LoadFilter();
					LoadData();
				}
			}
			sw.Stop();
			_log.DebugFormat("Load data: '{0}'", sw.Elapsed.ToString());
			// Runs on blocked loads too, so the status always matches the current filter text.
			SetDefaultTextStatus();
		}

		/// <summary>
		/// Raises one event per name in the given order; with no names it raises nothing.
		/// </summary>
		public void OnPropertyChanged(params string[] names)
		{
			foreach (string name in names)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		protected void SetDefaultTextStatus()
		{
			// An empty filter text clears the status; otherwise the text, for example "Project A",
			// is placed inside the guillemets of the status message.
			TextStatus = string.IsNullOrEmpty(DataFilterTxt) ? string.Empty : string.Format("Применен фильтр «{0}»", DataFilterTxt);
		}

		protected virtual string GetProjectFilterTxt()
		{
			return string.Empty;
		}

		/// <summary>
		/// Joins the project and data filter texts with ", " and drops whichever is empty. Example:
		/// "project X" and "open" give "project X, open"; "" and "open" give "open".
		/// </summary>
		protected virtual string GetDataFilterTxt()
		{
			string projFilterTxt = GetProjectFilterTxt();
			string dataFilterTxt = DataFilter == null ? string.Empty : DataFilter.ToString();
			if (string.IsNullOrEmpty(projFilterTxt))
			{
				return dataFilterTxt;
			}
			if (string.IsNullOrEmpty(dataFilterTxt))
			{
				return projFilterTxt;
			}
			return string.Format("{0}, {1}", projFilterTxt, dataFilterTxt);
		}

		/// <summary>
		/// Changes only the first character, using the current culture; null and empty strings are
		/// returned unchanged.
		/// </summary>
		private string UpperFirstSymbol(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			else if (text.Length == 1)
			{
				return text.ToUpper();
			}
			else 
			{
				return string.Format("{0}{1}", text.Substring(0, 1).ToUpper(), text.Substring(1));
			}
		}

		private static ILog _log = LogManager.GetLogger(typeof(SBaseState));
	}
}
