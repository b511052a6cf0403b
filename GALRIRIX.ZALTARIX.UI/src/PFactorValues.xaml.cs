/*
 * Shows the financial factor values of one analysis period in an Xceed data grid and lets the user
 * edit the "Value" column, saving each edit through the financial analysis facade. Page state
 * comes from SFactorValuesList; each time its DataSource changes, the grid is rebuilt on the
 * dispatcher. That rebuild builds a collection view from the saved grid config (groups, sorts,
 * search filter), re-adds columns with validation rules and puts the first row's Value cell into
 * edit. Edit events go to SaveValue, which maps the neighbouring-period columns to those periods'
 * factor values. Group expand state is saved to the grid config when the mouse leaves the grid and
 * restored when the search filter is cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.ValidationRules;
using Xceed.Wpf.DataGrid.Views;
using System.Reflection;
using Xceed.Wpf.Controls;
using System.Windows.Controls.Primitives;
using log4net;
using Invoker = GALRIRIX.UIBase.Invoker;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Interaction logic for PFactorValues.xaml
    /// </summary>
    public partial class PFactorValues : BasePage
    {
        /// <summary>
        /// One logger for all instances; errors swallowed in the scroll, filter, edit-start and
        /// bring-into-view handlers are written here.
        /// </summary>
        static ILog _log = LogManager.GetLogger(typeof(PFactorValues));

        //пункт меню
        public static CmdFVPrintFA CmdFVPrintFA = new CmdFVPrintFA();

        //колонки          
        internal static ColumnInfo VALID_COLUMN = new ColumnInfo("ValidStatus", "", 30, ColumnTypes.TemplateIcon, false);
        internal static ColumnInfo INFONAME_COLUMN = new ColumnInfo("InfoName", "Наименование показателя", 520, ColumnTypes.Text);
        internal static ColumnInfo SHORTCODE_COLUMN = new ColumnInfo("InfoShortCode", "Код", 60, ColumnTypes.Text);
        /// <summary>
        /// Value is the only column the user can edit, because OnEditBeginning cancels editing for
        /// every other field.
        /// </summary>
        internal static ColumnInfo VALUE_COLUMN = new ColumnInfo("Value", "Значение", 150, ColumnTypes.Numeric, false);       
        /// <summary>
        /// The Prev/Next columns show values of neighbouring periods; SaveValue resolves edits in
        /// them through Period.Prev or Period.Next, once or twice.
        /// </summary>
        internal static ColumnInfo PREVPREVVALUE_COLUMN = new ColumnInfo("PrevPrevValue", "PrevPrevValue", 150, ColumnTypes.Numeric, false);
        internal static ColumnInfo PREVVALUE_COLUMN = new ColumnInfo("PrevValue", "PrevValue", 150, ColumnTypes.Numeric, false);
        internal static ColumnInfo NEXTVALUE_COLUMN = new ColumnInfo("NextValue", "NextValue", 150, ColumnTypes.Numeric, false);
        internal static ColumnInfo NEXTNEXTVALUE_COLUMN = new ColumnInfo("NextNextValue", "NextNextValue", 150, ColumnTypes.Numeric, false);

        //группы
        internal static GroupInfo GROUPBYFIRSTLEVEL = new GroupInfo(new ColumnInfo("FirstLevel", "Первый уровень", 500, ColumnTypes.Text), -1);
        internal static GroupInfo GROUPBYSECONDLEVEL = new GroupInfo(new ColumnInfo("SecondLevel", "Второй уровень", 500, ColumnTypes.Text), -1);
        internal static GroupInfo GROUPBYTHIRDLEVEL = new GroupInfo(new ColumnInfo("ThirdLevel", "Третий уровень", 500, ColumnTypes.Text), -1);
        /// <summary>
        /// Two levels for UGroup and three for FGroup; both arrays share the same GroupInfo
        /// instances, and GetGroups chooses between them.
        /// </summary>
        internal static IEnumerable<GroupInfo> UGroup = new[] { GROUPBYFIRSTLEVEL, GROUPBYSECONDLEVEL };
        internal static IEnumerable<GroupInfo> FGroup = new[] { GROUPBYFIRSTLEVEL, GROUPBYSECONDLEVEL, GROUPBYTHIRDLEVEL };

        /// <summary>
        /// Snapshot of group expand states, taken only while the search filter is empty. It is
        /// compared on mouse leave to skip redundant saves and restored when the filter is cleared.
        /// </summary>
        Dictionary<string, System.Collections.IList> _stategroups;
        /// <summary>
        /// Built in SetViewSource; the Ctrl+A handler also reads it and treats null or empty as "no
        /// data".
        /// </summary>
        DataGridCollectionView _gridViewSource;

        public override bool ShowBackButton
        {
            get { return true; }
        }

        public override string BackButtonTooltip
        {
            get { return "Вернуться к финанализу"; }
        }

        ICommand _CommandToBackPage;
        public override ICommand CommandToBackPage
        {
            get
            {
                // Created on first access and cached, so every caller gets the same command
                // instance.
                return _CommandToBackPage = _CommandToBackPage ?? CreateCommandToBackPage();
            }
        }

        private ICommand CreateCommandToBackPage()
        {
            return new CmdToBackPage(this, "PFinAnaliz");
        }

        public override string SearchPlaceholder
        {
            get { return "Поиск показателя"; }
        }

        CmdGoIdPeriod _GoPrevPeriod;
        public CmdGoIdPeriod GoPrevPeriod
        {
            get
            {
                // Created once with GetIdPrevPeriod as its id source; LoadPrevNextCard also
                // assigns its ID from the state each time a state property changes.
                return _GoPrevPeriod = _GoPrevPeriod ?? new CmdGoIdPeriod(GetIdPrevPeriod);
            }
        }

        CmdGoIdPeriod _GoNextPeriod;
        public CmdGoIdPeriod GoNextPeriod
        {
            get
            {
                return _GoNextPeriod = _GoNextPeriod ?? new CmdGoIdPeriod(GetIdNextPeriod);
            }
        }

        /// <summary>
        /// Scans AllPeriods for the current period and returns the id of the element after it. For
        /// example, with periods A, B, C: B gives C's id, while C (the last) or a period not in the
        /// list gives Guid.Empty.
        /// </summary>
        private Guid GetIdNextPeriod()
        {
            for (int i = 0; i < MyState.AllPeriods.Count(); i++)
            {
                if (MyState.AllPeriods.ElementAt(i) == MyState.Period && i + 1 != MyState.AllPeriods.Count())
                {
                    return MyState.AllPeriods.ElementAt(i + 1).Id;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Mirror of GetIdNextPeriod: with A, B, C, B gives A's id, and A (the first) or an unknown
        /// period gives Guid.Empty.
        /// </summary>
        private Guid GetIdPrevPeriod()
        {
            for (int i = 0; i < MyState.AllPeriods.Count(); i++)
            {
                if (MyState.AllPeriods.ElementAt(i) == MyState.Period && i - 1 >= 0)
                {
                    return MyState.AllPeriods.ElementAt(i - 1).Id;
                }
            }
            return Guid.Empty;
        }

        internal static IList<GroupInfo> GetGroups(bool IsFullBalance)
        {
            // Returns a new list, so callers can add or remove groups without changing the shared
            // static arrays.
            return new List<GroupInfo>(IsFullBalance ? FGroup : UGroup);
        }

        static CmdFactorsSearch _cmdSearch = new CmdFactorsSearch();
        public static CmdBackToViewFinAnalysis CmdBackToViewFin = new CmdBackToViewFinAnalysis();

        public CmdFactorsSearch SearchCommand
        {
            get { return _cmdSearch; }
        }

        UIAction _actionPrevPeriod;
        public override UIAction ActionPrevCard { get { return _actionPrevPeriod; } }

        UIAction _actionNextPeriod;
        public override UIAction ActionNextCard { get { return _actionNextPeriod; } }

        ListCollectionView _ActionsListCards;
        public override ListCollectionView ActionsListCards { get { return _ActionsListCards; } }

        public override object CurrentActionCard
        {
            get {
                if (MyState == null || MyState.Period == null) { return null; }
                // A new wrapper is made on every read; it is null when there is no state or no
                // current period.
                return new PeriodWrapper(MyState.Period);
            }
        }

        /// <summary>
        /// Navigates to this same page for the chosen period through the shared GoPage command.
        /// Items that are not PeriodWrapper, or that have an empty id, are ignored.
        /// </summary>
        public override void ActionListCardChange(object item)
        {
            var period = item as PeriodWrapper;
            if (period != null && period.Id != Guid.Empty)
            {
                var args = new FValuesListArgs(period.Id);
                MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FactorValues, args);
                MainCommands.GoPage.Execute(null, null);
            }
        }

        /// <summary>
        /// The period list is sorted by date and grouped by year only for quarterly analyses.
        /// </summary>
        private void FillActions()
        {
            try
            {
                // Periods are ordered by ascending Date, each wrapped, and the list replaces any
                // earlier view.
                _ActionsListCards = new ListCollectionView(MyState.AllPeriods.OrderBy(period => period.Date).Select(period => new PeriodWrapper(period)).ToList());
                if (MyState != null && MyState.Period.FinAnalysis.Step == FinAnalysisSteps.Quarter)
                {
                    // Grouping goes by the wrapper's Date.Year property path, so quarterly periods
                    // appear under their year.
                    _ActionsListCards.GroupDescriptions.Add(new PropertyGroupDescription("Date.Year"));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected SFactorValuesList MyState
        {
            // Null when BaseState is not an SFactorValuesList; CreateState supplies that type.
            get { return BaseState as SFactorValuesList; }
        }

        private bool IsEmptyFilter
        {
            // True for both null and "" search text; while a search is active, group states are
            // neither captured nor saved.
            get { return string.IsNullOrEmpty(MyState.Filter.SearchText); }
        }

        List<UIAction> _actions;
        public override IList<UIAction> Actions
        {
            get
            {
                if (_actions == null)
                {
                    // The cached list is built on first access.
                    InitActions();
                }
                // Each read returns a new copy, so callers cannot change the cached action list.
                var actions = new List<UIAction>();
                actions.AddRange(_actions);
                return actions;

            }
        }

        IList<UIAction> _actionsOnList;
        public override IList<UIAction> ActionsOnList
        {
            get
            {
                if (_actionsOnList == null)
                {
                    // Lazily created and left empty; nothing in this class adds to it.
                    _actionsOnList = new List<UIAction>();
                }
                return _actionsOnList;
            }
        }

        public PFactorValues()
        {
            InitializeComponent();
            Loaded += PFactorValues_Loaded;
            // Subscribed before Init and LoadPrevNextCard, so any later DataSource change rebuilds
            // the grid and refreshes the neighbour period ids.
            MyState.PropertyChanged += MyState_PropertyChanged;
            Init();
            LoadPrevNextCard();
            CommandBindings.Add(SearchCommand.Binding);
            CommandBindings.Add(CmdFVPrintFA.Binding);
            CommandBindings.Add(CmdBackToViewFin.Binding);
            DataGrid.MouseLeave += DataGrid_MouseLeave;
            DataGrid.PreviewKeyDown += DataGrid_PreviewKeyDown;
            // Raising ExecuteChanged on either period command runs the same group-state save as
            // the mouse leaving the grid.
            GoNextPeriod.ExecuteChanged += DataGrid_MouseLeave;
            GoPrevPeriod.ExecuteChanged += DataGrid_MouseLeave;
            Unloaded += PFactorValues_Unloaded;
            DataGrid.PreviewMouseWheel += OnPreviewMouseWheel;
            // Handling RequestBringIntoView replaces the default scrolling with
            // FixPositionOfScroll.
            RequestBringIntoView += OnRequestBringIntoView;
        }

        /// <summary>
        /// Applies only to Value cells. A zero is reassigned with four decimal places for RUR or
        /// two for RUR_1K; decimal equality ignores scale, so any zero matches and only its display
        /// scale changes. The cell then enters edit mode.
        /// </summary>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var cell = sender as DataCell;
            if (cell != null && cell.FieldName == "Value")
            {
                if (MyState.FactorUnit == FactorUnits.RUR && (cell.Content).Equals(0.0000M))
                {
                    cell.Content = 0.0000M;
                }
                if (MyState.FactorUnit == FactorUnits.RUR_1K && (cell.Content).Equals(0.00M))
                {
                    cell.Content = 0.00M;
                }
                cell.BeginEdit();
            }
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (ScrollViewer == null)
                return;
            // The wheel scrolls the outer ScrollViewer by the raw delta; a positive delta (wheel
            // up) lowers the offset. For example, 120 moves the view up 120 units.
            ScrollToVerticalOffset(ScrollViewer.VerticalOffset - e.Delta);
        }

        void PFactorValues_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the grid on load so keyboard handlers and shortcuts reach it at once.
            DataGrid.Focus();
        }

        void PFactorValues_Unloaded(object sender, RoutedEventArgs e)
        {
            DataGrid.PreviewKeyDown -= DataGrid_PreviewKeyDown;
            GoNextPeriod.ExecuteChanged -= DataGrid_MouseLeave;
            GoPrevPeriod.ExecuteChanged -= DataGrid_MouseLeave;
        }

        void DataGrid_MouseLeave(object sender, EventArgs e)
        {
            // While a search is active the group tree shows only filtered results, so its state is
            // not saved.
            if (DataGrid.Items.Groups == null || !IsEmptyFilter) return;
            var currentStateGroups = VGridBase.GetStateGroups(DataGrid, DataGrid.Items.Groups, null, null);

            // The config is written only when the current group state differs from the last
            // snapshot, and the snapshot is then updated.
            if (_stategroups == null || !VGridBase.IsGroupsEqual(_stategroups, currentStateGroups))
            {
                MyState.GridConfig.StateGroups = ConfigGrid.ConvertStateGroups(currentStateGroups);
                MyState.GridConfig.SaveConfig();
                _stategroups = currentStateGroups;
            }            
        }

        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A is swallowed when there is no data or the view is empty; otherwise it goes
            // through to the grid.
            if(e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (MyState.DataSource == null || MyState.DataSource.Count() == 0 || _gridViewSource == null || _gridViewSource.Count == 0) 
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// With the default (0, 0), PointFromScreen yields the screen origin in the control's
        /// coordinates. Taking absolute values turns this into the control's offset from the screen
        /// origin, so rows and the viewer can be compared in one frame.
        /// </summary>
        private Point GetPointFromScreen(Control control, double x = .0, double y = .0)
        {
            var point = control.PointFromScreen(new Point(x, y));
            point.X = Math.Abs(point.X);
            point.Y = Math.Abs(point.Y);
            return point;
        }

        private void OnEditBeginning(object sender, CancelRoutedEventArgs e)
        {
            var dataCell = sender as DataCell;
            // Cancels editing for every field except Value.
            e.Cancel = dataCell.FieldName != "Value";
        }

        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handled is set first, so the default bring-into-view scroll is suppressed even if
            // the code below throws.
            e.Handled = true;
            try
            {
                var item = DataGrid.CurrentItem;
                if (item != null)
                {
                    var row = DataGrid.GetContainerFromItem(item) as DataRow;
                    if (row != null)
                    {
                        FixPositionOfScroll(row);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Scrolls only downward, when the current row's bottom is below the viewport bottom.
        /// Example: a row at 400 with height 30 ends at 430; a viewer at 100 with a 300 viewport
        /// ends at 400; the view scrolls by 30 + 5 = 35. Rows above the viewport cause no scroll.
        /// </summary>
        private void FixPositionOfScroll(Xceed.Wpf.DataGrid.Row row)
        {
            var currentRowPoint = GetPointFromScreen(row);
            var scrollViewerPoint = GetPointFromScreen(ScrollViewer);
            var currentRowPointOrigin = currentRowPoint.Y + row.ActualHeight;
            var scrollViewierPointMax = scrollViewerPoint.Y + ScrollViewer.ViewportHeight;
            if (currentRowPointOrigin > scrollViewierPointMax)
            {
                var y = (currentRowPointOrigin - scrollViewierPointMax);
                ScrollToVerticalOffset(ScrollViewer.VerticalOffset + y + 5);
            }
        }

        private ScrollViewer _ScrollViewer;
        private ScrollViewer ScrollViewer
        {
            // The nearest ScrollViewer ancestor is found once and cached; while none is found the
            // lookup is repeated on each access, because ?? retries on null.
            get { return _ScrollViewer = _ScrollViewer ?? DataGrid.TryFindParent<ScrollViewer>(); }
        }

        private void ScrollToVerticalOffset(double offset)
        {
            if (ScrollViewer == null) return;
            try
            {
                // Dispatcher.Invoke runs synchronously, and from the UI thread it executes the
                // scroll directly.
                ScrollViewer.Dispatcher.Invoke(new Action(() =>
                    {
                        ScrollViewer.ScrollToVerticalOffset(offset);
                    }), System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        private void OnEditEnding(object sender, RoutedEventArgs e)
        {            
            var cell = sender as DataCell;
            
            // The value is saved before the edit closes; SaveValue skips null content.
            SaveValue(cell);
            
            // A cleared cell is not saved but is shown as zero afterwards, so it never stays
            // blank.
            if (cell != null && cell.Content == null)
            {
                cell.Content = 0M;
            }            
        }

        /// <summary>
        /// The five numeric value columns, the same ones SetUpGrid gives a FactorValueRule.
        /// </summary>
        bool IsDecimalField(string field)
        {
            return field == "Value" || field == "NextValue" || field == "NextNextValue" ||
                field == "PrevValue" || field == "PrevPrevValue";
        }

        private bool ValidateCell(DataCell cell)
        {
            if (!IsDecimalField(cell.FieldName))
                return true;

            // Reads the first validation rule as a FactorValueRule, which SetUpGrid adds to every
            // column except name, code and status. Non-decimal fields always pass.
            return (cell.ParentColumn.CellValidationRules[0] as FactorValueRule).Validate(cell.Content).IsValid;
        }

        /// <summary>
        /// Stops at the first invalid cell.
        /// </summary>
        private bool ValidateRow(Xceed.Wpf.DataGrid.Row row)
        {
            foreach (DataCell cell in row.Cells)
            {
                if (!ValidateCell(cell))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The row's DataContext is the current period's CFactorValue. Neighbour columns are
        /// resolved by walking Period.Prev or Period.Next once or twice and looking up the same
        /// Code, so an edit in NextValue changes the next period's factor.
        /// </summary>
        void SaveValue(DataCell cell)
        {
            var factorValue = cell.DataContext as CFactorValue;

            switch (cell.FieldName)
            {
                case "PrevPrevValue":
                    factorValue = factorValue.Period.Prev.Prev.FactorValues[factorValue.Code];
                    break;
                case "PrevValue":
                    factorValue = factorValue.Period.Prev.FactorValues[factorValue.Code];
                    break;
                case "NextValue":
                    factorValue = factorValue.Period.Next.FactorValues[factorValue.Code];
                    break;
                case "NextNextValue":
                    factorValue = factorValue.Period.Next.Next.FactorValues[factorValue.Code];
                    break;
            }

            AppCursor.SetWait();
            try
            {
                // Nothing is saved while the cell has a validation error or null content; Content
                // is then unboxed as decimal.
                if (!cell.HasValidationError && cell.Content != null)
                {
                    Home.Instance.FinAnalizFacade.ChangeFactorValue(factorValue, (decimal)cell.Content, true);
                }
            }
            catch (Exception ex)
            {
                // On failure the edit is ended and the error is logged and rethrown; the arrow
                // cursor is restored in finally either way.
                _log.Error(ex);
                cell.EndEdit();
                throw ex;
            }
            finally
            {
                AppCursor.SetArrow();
            }
        }

        private void OnEditEnded(object sender, RoutedEventArgs e)
        {
            var cell = sender as DataCell;
            SaveValue(cell);
            e.Handled = true;
        }

        private void OnCellLostFocus(object sender, RoutedEventArgs e)
        {
            // Acts only when focus leaves the NumericTextBox editor itself, not other elements
            // inside the cell.
            var cell = e.OriginalSource;

            if (cell is NumericTextBox)
            {
                DataCell datacell = e.Source as DataCell;

                // The row edit is committed only if every decimal cell in the row passes its rule.
                if (datacell != null && ValidateRow(datacell.ParentRow))
                {
                    datacell.ParentRow.EndEdit();
                }
            }
        }

        private void OnErrorCellPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter on an empty cell in error fills in zero and ends the edit, so the cell can be
            // committed.
            if (e.Key == Key.Enter)
            {
                DataCell dataCell = sender as DataCell;
                if (dataCell.Content == null)
                {
                    dataCell.Content = 0M;
                    dataCell.EndEdit();
                }
            }
        }

        private void OnValidationErrorChanging(object sender, CellValidationErrorRoutedEventArgs e)
        {
            var cell = e.CellValidationError.CellInError;
            // Reopens the editor when an error appears while the editor is shown but not in edit
            // mode, so the user can correct the value.
            if (!cell.IsBeingEdited && cell.IsCellEditorDisplayed)
            {
                cell.BeginEdit();
            }
        }

        private void MyState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every state property change, so the neighbour period ids track the state.
            LoadPrevNextCard();

            if (e.PropertyName == "DataSource")
            {
                // The rebuild is queued on the dispatcher. Filter handlers are removed before
                // being added, so repeated DataSource changes never subscribe the same handler
                // twice.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Invoker(() =>
                {
                    SetUpGrid();
                    MyState.Filter.ChangeFilter -= Filter_ChangeFilter;
                    MyState.Filter.ChangeFilter += Filter_ChangeFilter;
                    MyState.Filter.PreviewChangeFilter -= Filter_PreviewChangeFilter;
                    MyState.Filter.PreviewChangeFilter += Filter_PreviewChangeFilter;
                }));
            }
            else if(e.PropertyName == "AllPeriods")
            {
                // A change of AllPeriods is passed on as a change of "Page".
                OnPropertyChanged("Page");
            }
        }

        private void LoadPrevNextCard()
        {
            GoPrevPeriod.ID = MyState.PrevID;
            GoNextPeriod.ID = MyState.NextID;
        }

        private void InitActions()
        {
            _actions = new List<UIAction>();
            _actions.Add(new UIPrintFAAction("Открыть отчет", CmdFVPrintFA));
        }

        protected void Init()
        {
            // The labels name the Ctrl plus arrow shortcuts; both actions use the cached period
            // commands.
            _actionPrevPeriod = new UIAction("← Ctrl Предыдущий период", GoPrevPeriod);
            _actionNextPeriod = new UIAction("→ Ctrl Следующий период", GoNextPeriod);
        }

        protected override SBaseState CreateState()
        {
            return new SFactorValuesList();
        }

        /// <summary>
        /// Does nothing without a grid config. Columns come from the config on every rebuild, and
        /// each value column gets a FactorValueRule using the current precision.
        /// </summary>
        void SetUpGrid()
        {
            if (MyState.GridConfig != null)
            {
                SetViewSource();
                DataGrid.Columns.Clear();
                foreach (Xceed.Wpf.DataGrid.Column column in MyState.GridConfig.XceedColumns)
                {
                    if(column.FieldName != INFONAME_COLUMN.Name && column.FieldName != SHORTCODE_COLUMN.Name && column.FieldName != VALID_COLUMN.Name)
                    {
                        column.CellValidationRules.Add(new FactorValueRule(MyState.Precision));
                    }

                    DataGrid.Columns.Add(column);
                }                
            }
        }

        private void SetViewSource()
        {            
            // The config is loaded first, so the group and sort descriptions below reflect the
            // saved state.
            MyState.GridConfig.LoadConfig();
            // The view wraps a list copy of DataSource; items added to the source later appear
            // only after the next rebuild.
            _gridViewSource = new DataGridCollectionView(MyState.DataSource.ToList());
            
            foreach (var groupDescription in MyState.GridConfig.GroupDescriptions)
            {
                _gridViewSource.GroupDescriptions.Add(groupDescription);
            }

            foreach (var sortDescription in MyState.GridConfig.SortDescriptions)
            {
                _gridViewSource.SortDescriptions.Add(sortDescription);
            }

            _gridViewSource.Filter = Filter;
            DataGrid.ItemsSource = _gridViewSource;

            // Every top-level group is expanded after the view is bound.
            if (DataGrid.Items.Groups != null)
            {
                foreach (var group in DataGrid.Items.Groups)
                {
                    DataGrid.ExpandGroup(group as CollectionViewGroup);
                }
            }

            // Runs after binding, because BeginEditFirstRow needs the grid's first item.
            BeginEditFirstRow();
        }

        /// <summary>
        /// Returns -1 when no cell has that field name.
        /// </summary>
        private int GetIndexColumnByName(Collection<Cell> cells, string columnName)
        {
            return cells.ToList().FindIndex(cell => cell.FieldName == columnName);
        }

        private int GetIndexEditableValue(Collection<Cell> cells)
        {
            return GetIndexColumnByName(cells, "Value");
        }

        private int GetIndexCode(Collection<Cell> cells)
        {
            return GetIndexColumnByName(cells, "InfoShortCode");
        }

        private void BeginEditFirstRow()
        {
            try
            {
                // At ApplicationIdle the row containers exist after layout; an unrealized row is
                // skipped, and the Value cell enters edit only if found.
                Action<object> action = (item) =>
                {
                    var row = DataGrid.GetContainerFromItem(item) as DataRow;
                    if (row == null)
                    {
                        return;
                    }
                    int indexOfValue = GetIndexEditableValue(row.Cells);
                    if (indexOfValue >= 0)
                        row.Cells[indexOfValue].BeginEdit();
                };
                // The first item is read now and passed to the deferred action; any exception
                // while scheduling is logged.
                Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.ApplicationIdle, DataGrid.Items.GetItemAt(0));
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// The search property is found by name through reflection on each item. A null search
        /// column or an unknown property keeps the item, and a null value passes only when the
        /// search text is empty.
        /// </summary>
        bool Filter(object item)
        {
            bool result = true;
            try
            {
                if (MyState.Filter.SearchColumn != null)
                {
                    var info = item.GetType().GetProperty(MyState.Filter.SearchColumn);
                    if (info == null) return result;
                    var cellValue = info.GetValue(item, null);

                    string filter = MyState.Filter.SearchText;
                    string value = cellValue == null ? null : cellValue.ToString().ToLower();
                    if (value == null)
                    {
                        result = string.IsNullOrEmpty(filter);
                    }
                    else if (info.PropertyType != typeof(bool))
                    {
                        result = value.Contains(filter);
                    }
                    else
                    {
                        // For bool properties ToString gives "True"/"False", lowered to
                        // "true"/"false", so a search containing "да" keeps true items and one
                        // containing "нет" keeps false items.
                        result = value.Contains(filter) || value == "true" && filter.Contains("да") || value == "false" && filter.Contains("нет");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                // The error is rethrown as UIException later on the dispatcher, so this callback
                // itself returns true and keeps the item.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Invoker(() =>
                {                    
                    throw new UIException("Filter exception", ex);
                }));
                
            }
            return result;
        }

        /// <summary>
        /// Called before the filter changes; the snapshot is taken only while the filter is still
        /// empty, so it records the unfiltered group state.
        /// </summary>
        void Filter_PreviewChangeFilter()
        {
            if (IsEmptyFilter)
            {
                _stategroups = VGridBase.GetStateGroups(DataGrid, DataGrid.Items.Groups, null, null);
            }
        }

        /// <summary>
        /// Runs the search first; if the filter is now empty, the group state saved before
        /// filtering is restored.
        /// </summary>
        void Filter_ChangeFilter()
        {
            _cmdSearch.Execute(null, this);

            if (IsEmptyFilter)
            {
                VGridBase.SetStateGroups(DataGrid, ConfigGrid.ConvertStateGroups(_stategroups));
            }
        }

        internal void ExecuteQuickSearch()
        {
            try
            {
                _log.Info(string.Format("{0}", MyState.Filter.SearchText));
                if (DataGrid.ItemsSource != null)
                    (DataGrid.ItemsSource as DataGridCollectionView).Refresh();
            }
            catch(Exception ex)
            {
                _log.Error(ex);                
            }

            // SearchItems holds the filtered view while search text is non-empty, and null
            // otherwise.
            MyState.SearchItems = DataGrid.ItemsSource != null && MyState.Filter.SearchText.Length > 0 ? (System.Collections.IList)DataGrid.ItemsSource : null;
        }

        /// <summary>
        /// Moves editing to the Value cell of the row above (Shift) or below, and only when the
        /// current row is valid.
        /// </summary>
        private void IsTabPressed(ModifierKeys modifierKey)
        {
            var currentRow = DataGrid.GetContainerFromItem(DataGrid.CurrentItem) as Xceed.Wpf.DataGrid.DataRow;
            
            if (!ValidateRow(currentRow))
                return;

            // Example: from index 5, Shift gives 4 and no modifier gives 6; from the last index
            // the result equals Count and no move happens.
            int nextIndex = DataGrid.Items.IndexOf(DataGrid.CurrentItem) + (modifierKey == ModifierKeys.Shift ? -1 : 1);
            if (nextIndex != DataGrid.Items.Count && nextIndex >= 0 )
            {
                if (ValidateRow(currentRow))
                {
                    var targetRow = DataGrid.GetContainerFromItem(DataGrid.Items[nextIndex]) as DataRow;
                    // The target row container is null when the row is not realized, and then
                    // nothing happens.
                    if (targetRow != null)
                    {
                        targetRow.Cells[GetIndexEditableValue(targetRow.Cells)].BeginEdit();
                    }
                }
            }
        }
        
        private void DataGrid_KeyDown(object sender, KeyEventArgs e)
        {          
            // Acts only on key-down events, not releases.
            if (!e.IsDown)
                return;

            if(e.Key == Key.Tab)
                IsTabPressed(Keyboard.Modifiers);            
        }

        private void CheckBoxExpandGroup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CheckBoxExpandGroup checkBox = sender as CheckBoxExpandGroup;
            // The checked state is read at mouse-down, before any toggle; if it is checked, every
            // inner ScrollViewer is scrolled to the top.
            if (checkBox.IsChecked.HasValue)
            {
                if (checkBox.IsChecked.Value)
                {
                    foreach (var scrollViewer in DataGrid.TryFindChildren<ScrollViewer>())
                    {
                        scrollViewer.ScrollToVerticalOffset(0);
                    }
                }
            }   
        }

        private void OnRecheckButtonClick(object sender, RoutedEventArgs e)
        {
            // The factor is always read from the row's Value cell, whichever cell raised the
            // click.
            var dataCell = (sender as DataCell).ParentRow.Cells["Value"];
            var factorValue = dataCell.DataContext as CFactorValue;   
            var dlg = new RecheckDialog { Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner }; 
            if (factorValue != null)
            {
                dlg.TextBlockFormula.Text = factorValue.CFactorCalcInfo;
                // The corrected value is shown in the "N" numeric format.
                dlg.TextBlockCorrectedV.Text = string.Format("Корректное значение {0}", factorValue.CorrectedValue.ToString("N"));
                dlg.ShowDialog();
                // Only a true DialogResult writes the corrected value through the facade.
                if(dlg.DialogResult == true)
                {
                    Home.Instance.FinAnalizFacade.ChangeFactorValue(factorValue, factorValue.CorrectedValue, true);
                }
                else
                {
                    dlg.Close();
                }
            }
        }      

        /// <summary>
        /// Runs on every size change of a row. When the second cell's text equals the fixed code
        /// literal, that cell is blanked.
        /// </summary>
        private void RowsWasInit(object sender, SizeChangedEventArgs e)
        {
            var row = sender as DataRow;
            if (row != null && (row.Cells[1].Content.ToString() == "3001"))
            {
                row.Cells[1].Content = string.Empty;
            }
        }
    }    
}
