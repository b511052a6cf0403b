/*
 * List page of financial analyses shown in a grid, with nested commands to add, delete, open and
 * import them; the add, delete and open commands are given both to the grid and to the page's
 * command bindings. Adding runs a creation wizard, then stores the counterparty objects and region
 * read from MasterScriptingContext, opens the new card and records it as the active analysis in
 * Home. After the main window renders, the page waits until its state has a data source and, if
 * that list is empty, starts the add command itself. Column widths come from percentages in the
 * base columns, and mouse-wheel input scrolls the enclosing ScrollViewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Views;

namespace GALRIRIX.ZALTARIX.UI
{
	public partial class PFinAnalysisList : PFinAnalysises
	{
		/// <summary>
		/// Built once, on the first read of GridConfig.
		/// </summary>
		private ConfigGrid _GridConfig;

		/// <summary>
		/// Filled lazily by the ScrollViewer property and stays null until a parent ScrollViewer is
		/// found.
		/// </summary>
		ScrollViewer _ScrollViewer;

		#region Команды карточек

		/// <summary>
		/// Добавить
		/// </summary>
		public static CmdAddFinAnalysis CmdAddFin = new CmdAddFinAnalysis();

		/// <summary>
		/// Удалить
		/// </summary>
		public static CmdDeleteFinAnalysis CmdDelFin = new CmdDeleteFinAnalysis();

		/// <summary>
		/// Открыть
		/// </summary>
		public static CmdViewFinAnalysis CmdViewFin = new CmdViewFinAnalysis();

		/// <summary>
		/// Импорт
		/// </summary>
		public static CmdImportFinAnalysis CmdImportFA = new CmdImportFinAnalysis();

		#endregion Команды карточек


		/// <summary>
		/// кнопка Добавить
		/// </summary>
		public class CmdAddFinAnalysis : CmdAdd
		{
			public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
			{
				// Enabled whenever the sender resolves to an SFinAnalysisList state; no selection
				// is needed to add.
				SFinAnalysisList state = MyState<SFinAnalysisList>(sender);

				e.CanExecute = state != null;
			}

			public override void Executed(object sender, ExecutedRoutedEventArgs e)
			{
				var dialog = new SCreateFA();
				var wizard = new SCreateFAWizard(dialog);

				// CreatedId stays Guid.Empty when the wizard creates nothing, and that skips every
				// follow-up step below.
				CreatedId = StandardFunctions.CreateObjectWizard<CFinAnalysis>(
							"Создание финансово-хозяйственного состояния",
							wizard,
							dialog,
							Home.Instance.FinAnalizFacade, new Size(1050, 600));

				if (CreatedId != Guid.Empty)
				{
					// Reads the shared counterparty context as it stands after the wizard; the
					// card page resets it to an empty model on Loaded.
					var result = Interopt.Services.Master.MasterScriptingContext.Counterparty;
					// MaxJsonLength is raised to Int32.MaxValue so a large object list is not cut
					// off by the serializer's default length limit.
					JavaScriptSerializer serializer = new JavaScriptSerializer()
					{
						MaxJsonLength = Int32.MaxValue
					};
					string events = serializer.Serialize(result.AmaObjects);

					if (!String.IsNullOrEmpty(events))
					{
						_log.Info("Сохраняю объекты км в базу");
						// The new analysis is saved a second time, now carrying the objects JSON,
						// after the wizard has already created it.
						dialog.ObjectForEdit.MassObjectsJson = events;
						Home.Instance.FinAnalizFacade.Save(dialog.ObjectForEdit);
					}

					if (!String.IsNullOrEmpty(result.Region))
					{
						try
						{
							_log.Info("Сохраняю адрес предприятия в базу");
							// The region code is converted to a name and stored as the only field
							// of a new debtor address; any failure here is logged, and navigation
							// below still runs.
							var regionName = RegionsHelper.GetNameRegionByCode(result.Region);

							dialog.ObjectForEdit.Deptor.RegAddress = new CAddress() { Region = regionName };
							Home.Instance.PartyFacade.Save(dialog.ObjectForEdit.Deptor);
						}
						catch (Exception exception)
						{
							_log.ErrorFormat("Ошибка при сохранении адреса: {0}", exception.Message);
						}
					}

					// делаем активным наше окно
					MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FinAnalizCard, new FinAnalysisArgs(CreatedId));
					// Context has to be set before Execute, because GoPage takes its target card
					// and FinAnalysisArgs from it.
					MainCommands.GoPage.Execute(null, null);
					Home.Instance.ActiveFinAnalysisId = CreatedId;
					// Refresh runs after navigation, so it applies to whichever page is now
					// current.
					NavigationCommands.Refresh.Execute(null, null);
				}
			}
		}

		public class CmdDeleteFinAnalysis : CmdDelete
		{
			public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
			{
				SFinAnalysisList state = MyState<SFinAnalysisList>(sender);

				// Requires a state with at least one selected row.
				e.CanExecute = state != null && state.SelectedItems != null && state.SelectedItems.Count > 0;
			}

			public override void Executed(object sender, ExecutedRoutedEventArgs e)
			{
				SFinAnalysisList state = MyState<SFinAnalysisList>(sender);

				if (Alert.YesNo(null, "При выполнении этой операции будут удалены все внесенные показатели финансового анализа по выбранной процедуре." +
													Environment.NewLine + "Вы действительно хотите удалить данные финансового анализа?"))
				{
					// Every selected item must be a CFinAnalysis or the foreach cast throws; the
					// object passed to Delete is fetched again by Id through GetById rather than
					// taken from the grid row.
					foreach (CFinAnalysis FinAn in state.SelectedItems)
					{
							Home.Instance.FinAnalizFacade.Delete(Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(FinAn.Id));
					}

					// Refresh runs only after a Yes answer; answering No changes nothing.
					NavigationCommands.Refresh.Execute(null, null);
				}
			}
		}

		public class CmdViewFinAnalysis : CmdProps
		{
			public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
			{
				SFinAnalysisList state = MyState<SFinAnalysisList>(sender);

				e.CanExecute = state != null;
			}

			public override void Executed(object sender, ExecutedRoutedEventArgs e)
			{
				SFinAnalysisList state = MyState<SFinAnalysisList>(sender);

				// Only the first selected row is opened, even when several rows are selected.
				if (state == null || state.SelectedItems == null || state.SelectedItems.Count == 0)
					return;

					CFinAnalysis item = state.SelectedItems[0] as CFinAnalysis;

				if (item == null)
					return;

					// The active analysis id is recorded before GoPage runs.
					Home.Instance.ActiveFinAnalysisId = item.Id;

					MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FinAnalizCard, new FinAnalysisArgs(item.Id));
					MainCommands.GoPage.Execute(null, null);
			}
		}

		public class CmdImportFinAnalysis : MainCommand
		{
			/// <summary>
			/// Конструктор
			/// </summary>
			public CmdImportFinAnalysis()
				: base("Импортировать баланс", "CmdImportFinAnalysis", typeof(PFinAnalysisList)) { }

			public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
			{
				// Always enabled; whether there is anything to import is left to the wizard pages.
				e.CanExecute = true;
			}

			/// <summary>
			/// The sequence is lazy, but its flag is fixed when GetPages is called, so the process
			/// page is included only if the loader already held analyses at that moment.
			/// </summary>
			private IEnumerable<VWizardPageWrapper> GetPages(bool HasFinAnalysis)
			{
				yield return new VWizardPageWrapper(new VAMAImportFinAnaliz(), false);
				if (HasFinAnalysis)
					yield return new VWizardPageWrapper(new VAMAImportProcess("Импортирование данных"), true, true);
			}

			private Boolean HasFinAnalysis(SFinAnalysisLoad import)
			{
				try
				{
					// Any exception while reading FinAnalysis, for example a null list, is logged
					// and counted as having no analyses.
					if (import != null && import.FinAnalysis.Count > 0)
						return true;
					else
						return false;
				}
				catch (Exception exc)
				{
					_log.Error(exc);
					return false;
				}
			}
			public override void Executed(object sender, ExecutedRoutedEventArgs e)
			{
				// The loader is disposed when the wizard closes, whatever the result.
				using (SFinAnalysisLoad import = new SFinAnalysisLoad())
				{
					// The list refreshes only when Start returns true; any other result leaves it
					// as it was.
					if (WizardStarter.Start(
					"Импорт объектов из программы «Помощник арбитражного управляющего»",
					GetPages(HasFinAnalysis(import)),
					 import, "Закрыть") == true)
					{
						NavigationCommands.Refresh.Execute(null, null);
					}
				}
			}
		}

		protected override ConfigGrid GridConfig
		{
			get
			{
				if (_GridConfig == null)
				{
					// The configuration is named after this class, PFinAnalysisList.
					_GridConfig = new ConfigGrid(GetColumns(), GetGroups()) { Name = typeof(PFinAnalysisList).Name};
				}
				return _GridConfig;
			}
		}

		private readonly ILog _log = LogManager.GetLogger(typeof(PFinAnalysisList));

		#region Конструктор

		public PFinAnalysisList()
		{
			InitializeComponent();

			// The grid runs the page's commands on its own state (its buttons, Insert, Enter, Delete).
			_grid.AddCommand = CmdAddFin;
			_grid.DelCommand = CmdDelFin;
			_grid.PropsCommand = CmdViewFin;
			this.Init(_grid);

			this.CommandBindings.Add(CmdAddFin.Binding);
			this.CommandBindings.Add(CmdDelFin.Binding);
			this.CommandBindings.Add(CmdViewFin.Binding);
			this.CommandBindings.Add(CmdImportFA.Binding);

			// Reading GridConfig here builds the configuration before the page subscribes to its
			// resize event.
			GridConfig.OnResizeColumns += OnResizeColumns;

			_grid.PreviewMouseWheel += OnPreviewMouseWheel;
			// The handler is attached to the application's main window rather than to this page.
			Application.Current.MainWindow.ContentRendered += MainWindow_ContentRendered;
		}

		#endregion Конструктор
		#region Вспомогательные функции

		public override void OnBasePageLoaded(object sender, RoutedEventArgs e)
		{
			base.SetWindowTitle("F•Анализ — Финансовый анализ предприятия");
		}

		protected override SBaseState CreateState()
		{
			return new SFinAnalysisList();
		}

		private IEnumerable<ColumnInfo> GetColumns()
		{
			return new[]
			{
				nameColumn,
				periodColumn,
				projectColumn
			};
		}

		private IEnumerable<GroupInfo> GetGroups()
		{
			return new GroupInfo[0];
		}
		#endregion Вспомогательные функции

		#region Скролл-жесты
		private ScrollViewer ScrollViewer
		{
			// Walks up from _grid on first use and caches the result; because ?? keeps only
			// non-null values, a failed search is repeated on the next call.
			get { return _ScrollViewer ?? (_ScrollViewer = WPFParentFinder.TryFindParent<ScrollViewer>(_grid)); }
		}

		private void ScrollToVerticalOffset(double offset)
		{
			if (ScrollViewer == null)
				return;

			try
			{
				// Invoke runs the scroll on the viewer's dispatcher and waits for it; any
				// exception is logged rather than passed back to the wheel handler.
				this.ScrollViewer.Dispatcher.Invoke(new Action(
					() => ScrollViewer.ScrollToVerticalOffset(offset)),
					DispatcherPriority.Normal);
			}
			catch (Exception ex)
			{
				_log.Error(ex);
			}
		}

		private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (ScrollViewer == null)
				return;
			// Delta is positive when the wheel turns up, so an offset of 300 with Delta 120
			// scrolls to 180; e.Handled is not set, so the event keeps routing.
			ScrollToVerticalOffset(ScrollViewer.VerticalOffset - e.Delta);
		}
		#endregion

        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                SFinAnalysisList state = DataContext as SFinAnalysisList;
                // Until DataSource is assigned, the check is posted again to the dispatcher.
                if (state.DataSource == null)
                {
                    Dispatcher.BeginInvoke(new Action(() => MainWindow_ContentRendered(sender, e)), DispatcherPriority.ApplicationIdle);
                    return;
                }
                // An empty list starts the add wizard automatically, and if it creates an analysis
                // the page navigates to the new card.
                if (state.DataSource.Count == 0)
                {
                    // A fresh command instance is used, so its CreatedId reflects only this run.
                    var cmd = new PFinAnalysisList.CmdAddFinAnalysis();
                    cmd.Executed(null, null);
                    if (cmd.CreatedId != Guid.Empty)
                    {
                        // делаем активным наше окно
                        MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FinAnalizCard, new FinAnalysisArgs(cmd.CreatedId));
                        // Unlike the nested command, this passes the page as the sender.
                        MainCommands.GoPage.Execute(this, null);
                        Home.Instance.ActiveFinAnalysisId = cmd.CreatedId;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

		private void OnResizeColumns(double gridWidth, ColumnCollection columns)
		{
			try
			{
				// Deferred to ContextIdle, so the widths are applied after pending layout work
				// rather than inside the resize callback.
				Action action = delegate
				{
					// A null column list or a width of zero or less leaves every width unchanged.
					if (columns == null || gridWidth <= 0.0)
						return;

					// ширина  Ширина периода фин анализа
					var column1 = columns.FirstOrDefault(col => col.FieldName == periodColumn.Name);
					SetWidthOfColumn(column1, periodColumn, gridWidth);

					// ширина компании
					var column2 = columns.FirstOrDefault(col => col.FieldName == projectColumn.Name);
					SetWidthOfColumn(column2, projectColumn, gridWidth);

					// ширина наименования нд
					var column3 = columns.FirstOrDefault(col => col.FieldName == nameColumn.Name);
					SetWidthOfColumn(column3, nameColumn, gridWidth);
				};

				Dispatcher.BeginInvoke(action, DispatcherPriority.ContextIdle);
			}
			catch (Exception exc)
			{
				_log.Error(exc);
			}
		}

		private static double GetWidthByPercent(double parentWidth, int columnPercent)
		{
			// Gives a percent of the parent width: for 1000 and 40 the result is 1000 / 100 * 40 =
			// 400. The division is done in double, so small percents are not truncated.
			return parentWidth / 100 * columnPercent;
		}

		private static void SetWidthOfColumn(Column column, ColumnInfo columnInfo, double gridWidth)
		{
			// A column that is not present in the grid is skipped.
			if (column == null)
				return;

			column.Width = GetWidthByPercent(gridWidth, columnInfo.Width);
		}

		public override string SearchPlaceholder
		{
			get { return "Поиск финанализа"; }
		}

		public override IList<UIAction> Actions
		{
			get
			{
				if (_actions == null)
					InitActions();

				// Returns a new list on every read, so callers can change it without altering the
				// cached _actions.
				var res = new List<UIAction>();
				res.AddRange(_actions);
				return res;
			}
		} 

		private void InitActions()
		{
			_actions = new List<UIAction>();
			_actions.Add(new UIAddAction("Новый финанализ", CmdAddFin, "Создать новый финансовый анализ"));
			_actions.Add(new UIAction("Удалить финанализ", CmdDelFin, "ImgDel", "Удалить выбранный финансовый анализ"));
			_actions.Add(new UIAction("Импортировать финанализ из ПАУ", CmdImportFA, "ImgImport", "Должна быть установлена " +
																									"программа «Помощник арбитражного управляющего» не ниже версии 3.8"));
			foreach (var action in _actions)
			{
				// Each action targets the grid, so its command is routed from _grid.
				action.CommandTarget = _grid;
			}
		}
	}
}
