/*
 * Hosts an Xceed DataGridControl whose rows, columns, grouping, sorting, filter and footers come
 * from an SGridBase state object held in State. Once State is set, BindState listens to the
 * state's PropertyChanged, and each DataSource, DataSourceRefresh, Footers or GridInfo
 * notification posts its rebuild to the dispatcher. Selection flows back the other way: changes of
 * SelectedItem and SelectedItems are written into the state, and OnCurrentChangeCommand runs after
 * each one. Group expansion is recorded as a dictionary keyed by dotted group path and saved
 * through GridInfo on mouse leave, on unload and before a filter change, but only while the search
 * text is empty. Default add, properties and delete actions make up Actions, which also fill the
 * row context menu; Loaded binds the commands and Unloaded unhooks everything and resets the
 * action list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Xceed.Wpf.DataGrid;
using System.Collections.Specialized;
using log4net;
using System.Windows.Media;

namespace GALRIRIX.UIBase
{
    public partial class VGridBase : VBase
    {
        /// <summary>
        /// Defaults to true; while false, OnRightButtonClick returns at once, so no row gets the
        /// context menu and the selection is not moved.
        /// </summary>
        public static readonly DependencyProperty ContextMenuEnabledProperty
            = DependencyProperty.Register("ContextMenuEnabled", typeof(Boolean), typeof(VGridBase),
                new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty
            = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(VGridBase),
                new FrameworkPropertyMetadata(ScrollBarVisibility.Hidden));
        /// <summary>
        /// These search-box properties only hold values with their defaults; the shown code never
        /// reads them, and a Width of NaN is WPF's automatic size.
        /// </summary>
        public static readonly DependencyProperty SearchControlMarginProperty
            = DependencyProperty.Register("SearchControlMargin", typeof(Thickness), typeof(VGridBase),
                new FrameworkPropertyMetadata(new Thickness(20, 13, 17, 13)));
        public static readonly DependencyProperty SearchControlPlaceholderProperty
            = DependencyProperty.Register("SearchControlPlaceholder", typeof(string), typeof(VGridBase),
                new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty SearchControlWidthProperty
            = DependencyProperty.Register("SearchControlWidth", typeof(double), typeof(VGridBase),
                new FrameworkPropertyMetadata(double.NaN));
        public static readonly DependencyProperty SearchControlHorizontalAlignmentProperty
            = DependencyProperty.Register("SearchControlHorizontalAlignment", typeof(HorizontalAlignment), typeof(VGridBase),
                new FrameworkPropertyMetadata(HorizontalAlignment.Stretch));

        /// <summary>
        /// Used only to log how long a grid takes to load after its data source changes.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(VGridBase));

        /// <summary>
        /// Each grid copies this field into _cmdPrint when it is constructed, so assigning a new
        /// command here later does not reach grids that already exist.
        /// </summary>
        public static BaseCommand CMD_DEFAULT_PRINT;

        // Each grid has its own default add, properties and delete commands: RemoveCmd clears the
        // gestures of the command it removes, which must not reach the other grids.
        private CmdAdd _cmdAdd = new CmdAdd();
        private CmdProps _cmdProps = new CmdProps();
        private CmdDelete _cmdDel = new CmdDelete();
        private BaseCommand _cmdPrint = CMD_DEFAULT_PRINT;
        /// <summary>
        /// The static default below is initialized before any instance, so every grid shares that
        /// one current-change command until a caller assigns its own.
        /// </summary>
        private BaseCommand _cmdOnCurrentChange = CMD_DEFAULT_CURRENT_CHANGE;

        /// <summary>
        /// Group expansion snapshot from the last load or save, keyed by dotted group path, each
        /// value an object array of {group, expanded}; SaveConfig compares against it so that
        /// unchanged state is not written again.
        /// </summary>
        private Dictionary<string, IList> _stategroups;
        private List<UIAction> _actions;
        /// <summary>
        /// While false, _contextActions is the very same list as _actions; the first context-only
        /// change replaces it with a separate copy.
        /// </summary>
        private bool _isContextActionChanged;
        private List<UIAction> _contextActions;
        /// <summary>
        /// Makes sure the expansion snapshot is taken only on the first completion of grouping;
        /// Grid_Unloaded resets it so the next load captures a fresh one.
        /// </summary>
        private bool _groupsLoaded;
        private bool _isGroupComplete;
        private ContextMenu _rowContextMenu;
        private DataGridCollectionView _gridViewSource;
        /// <summary>
        /// Set by OnRightButtonClick just before it changes the selection, passed as the parameter
        /// of OnCurrentChangeCommand, then cleared.
        /// </summary>
        private bool _isRightButtonClick;
        /// <summary>
        /// Set after items are deleted in place, so that the next DataSource notification is
        /// consumed instead of rebuilding the whole view.
        /// </summary>
        private bool _deleteInGrid;

        private static CmdCurrentChange CMD_DEFAULT_CURRENT_CHANGE = new CmdCurrentChange();
        /// <summary>
        /// A single search command shared by every grid; each grid runs it with itself as the
        /// target.
        /// </summary>
        private static CmdSearch _cmdSearch = new CmdSearch();

        public bool ContextMenuEnabled
        {
            get { return (bool)GetValue(ContextMenuEnabledProperty); }
            set { SetValue(ContextMenuEnabledProperty, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public Thickness SearchControlMargin
        {
            get { return (Thickness)GetValue(SearchControlMarginProperty); }
            set { SetValue(SearchControlMarginProperty, value); }
        }

        public string SearchControlPlaceholder
        {
            // Relies on the registered default of string.Empty, so the value read is never null
            // unless a caller stores null.
            get { return GetValue(SearchControlPlaceholderProperty).ToString(); }
            set { SetValue(SearchControlPlaceholderProperty, value); }
        }

        public double SearchControlWidth
        {
            get { return (double)GetValue(SearchControlWidthProperty); }
            set { SetValue(SearchControlWidthProperty, value); }
        }

        public HorizontalAlignment SearchControlHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(SearchControlHorizontalAlignmentProperty); }
            set { SetValue(SearchControlHorizontalAlignmentProperty, value); }
        }

        public CmdAdd AddCommand
        {
            get { return _cmdAdd; }
            set { _cmdAdd = value; }
        }

        public CmdDelete DelCommand
        {
            get { return _cmdDel; }
            set { _cmdDel = value; }
        }

        public CmdProps PropsCommand
        {
            get { return _cmdProps; }
            set { _cmdProps = value; }
        }

        public BaseCommand PrintCommand
        {
            get { return _cmdPrint; }
            set { _cmdPrint = value; }
        }

        public CmdSearch SearchCommand
        {
            get { return _cmdSearch; }
        }

        public BaseCommand OnCurrentChangeCommand
        {
            get { return _cmdOnCurrentChange; }
            set { _cmdOnCurrentChange = value; }
        }

        public DataGridControl Grid
        {
            get { return DataGrid; }
        }

        /// <summary>
        /// Built on first read and rebuilt after Unloaded sets _actions to null. The row context
        /// menu is created here as well, so ContextActionsAdd and SetEmptyContextActions need
        /// Actions to have been read beforehand. Because _contextActions starts as the same list,
        /// anything added to Actions appears in the menu too, until the context actions are
        /// changed.
        /// </summary>
        public override IList<UIAction> Actions
        {
            get
            {
                if (_actions == null)
                {
                    _actions = new List<UIAction>();
                    _actions.Add(new UIAddAction(AddCommand.Name, AddCommand));
                    _actions.Add(new UIAction(PropsCommand.Name, PropsCommand, "ImgEdit", true));
                    _actions.Add(new UIAction(DelCommand.Name, DelCommand, "ImgDel"));
                    foreach (var action in _actions)
                    {
                        // Commands fired from the actions are routed to this grid, where
                        // BindCommands put their bindings.
                        action.CommandTarget = this;
                    }
                    _rowContextMenu = new ContextMenu();
                    _contextActions = _actions;
                    _rowContextMenu.ItemsSource = ContextActions;
                    _rowContextMenu.Opened += _rowContextMenu_Opened;
                }
                return _actions;
            }
        }

        public override IList<UIAction> ContextActions
        {
            get { return _contextActions; }
        }

        /// <summary>
        /// The internal setter also calls GroupsCompleted, so the first time it becomes true the
        /// current expansion is captured as the baseline for later saves.
        /// </summary>
        public bool IsGroupsComplete
        {
            get
            {
                return _isGroupComplete;
            }
            internal set
            {
                _isGroupComplete = value;
                GroupsCompleted();
            }
        }

        public ContextMenu RowContextMenu
        {
            get { return _rowContextMenu; }
        }

        /// <summary>
        /// Is null when State is not an SGridBase; most members dereference it without a check, so
        /// a state of that type is a precondition.
        /// </summary>
        internal SGridBase _gridState
        {
            get
            {
                return State as SGridBase;
            }
        }

        /// <summary>
        /// Is true only when a state and filter exist and the search text is null or empty;
        /// expansion is saved only then, because a filter changes which groups exist.
        /// </summary>
        private bool IsEmptyFilter
        {
            get
            {
                return _gridState != null && _gridState.Filter != null
                    && string.IsNullOrEmpty(_gridState.Filter.SearchText);
            }
        }

        /// <summary>
        /// Registering the events here, not on Loaded, keeps state binding and the unload cleanup
        /// working for each load cycle; the grid's own Unloaded resets the view and group flags
        /// separately.
        /// </summary>
        public VGridBase()
        {
            InitializeComponent();
            WeakReferences.Instance.Add(this);
            Loaded += VGridBase_Loaded;
            Unloaded += VGridBase_Unloaded;
            Grid.Unloaded += Grid_Unloaded;
            PropertyChanged += VGridBase_PropertyChanged;
        }

        /// <summary>
        /// Saving on mouse leave keeps stored expansion current without needing a hook on every
        /// expand or collapse.
        /// </summary>
        private void DataGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsLoaded)
            {
                SaveConfig();
            }

        }

        /// <summary>
        /// Saves only when grouping is absent or finished and no search is active. IsGroupsEqual
        /// returns true when either argument is null, so nothing is written before GroupsCompleted
        /// has set _stategroups. Example: baseline {A: expanded}, user collapses A, so current is
        /// {A: collapsed}, the flags differ and the config is saved.
        /// </summary>
        private void SaveConfig()
        {
            if ((DataGrid.Items.Groups == null || IsGroupsComplete) && IsEmptyFilter)
            {
                Dictionary<string, IList> currentgroups = GetStateGroups(DataGrid, DataGrid.Items.Groups, null, null);
                if (!IsGroupsEqual(_stategroups, currentgroups))
                {
                    SaveConfig(currentgroups);
                }
            }
        }

        /// <summary>
        /// Saves the current expansion without the completeness, filter or equality checks that the
        /// private overload applies.
        /// </summary>
        internal void ForceSaveConfig()
        {
            SaveConfig(GetStateGroups(DataGrid, DataGrid.Items.Groups, null, null));
        }

        /// <summary>
        /// Stores the expansion as path-to-flag pairs in GridInfo, persists it, and then makes it
        /// the new baseline, so the next comparison runs against what was just saved.
        /// </summary>
        private void SaveConfig(Dictionary<string, IList> currentgroups)
        {
            _gridState.GridInfo.StateGroups = ConfigGrid.ConvertStateGroups(currentgroups);
            _gridState.GridInfo.SaveConfig();
            _stategroups = currentgroups;
        }

        private void GroupsCompleted()
        {
            if (_isGroupComplete && !_groupsLoaded)
            {
                _stategroups = GetStateGroups(DataGrid, DataGrid.Items.Groups, null, null);
                _groupsLoaded = true;
            }
        }

        public void RemoveAdd()
        {
            RemoveCmd(AddCommand);
        }

        public void RemoveDel()
        {
            RemoveCmd(DelCommand);
        }

        public void RemoveProps()
        {
            RemoveCmd(PropsCommand);
        }

        /// <summary>
        /// On the first call Actions is copied into a new list, so context-only actions never reach
        /// Actions itself. ItemsSource is assigned again because a plain List raises no change
        /// notifications for the menu.
        /// </summary>
        public void ContextActionsAdd(UIAction action)
        {
            if (!_isContextActionChanged)
            {
                _contextActions = new List<UIAction>();
                _contextActions.AddRange(Actions);
                _isContextActionChanged = true;
            }
            _contextActions.Add(action);
            _rowContextMenu.ItemsSource = ContextActions;
        }

        /// <summary>
        /// Empties the menu only if the context actions have not yet been changed; after a
        /// ContextActionsAdd call the existing context list is kept as it is.
        /// </summary>
        public void SetEmptyContextActions()
        {
            if (!_isContextActionChanged)
            {
                _contextActions = new List<UIAction>();
                _isContextActionChanged = true;
            }
            _rowContextMenu.ItemsSource = ContextActions;
        }

        /// <summary>
        /// Runs when the delete command reports it has executed. It removes each deleted item from
        /// both the collection view and the state's data source, and then sets _deleteInGrid so
        /// that the DataSource notification which follows is ignored instead of reloading the grid.
        /// DeletedItems must be a List&lt;object&gt; or the cast throws.
        /// </summary>
        private void CmdDel_ExecuteChanged(object sender, EventArgs e)
        {
            AppCursor.SetGlobalCursor(Cursors.Wait);
            List<object> items = (List<object>)_gridState.DeletedItems;
            if (items != null && items.Count > 0)
            {
                foreach (object item in items)
                {
                    for (int i = 0; i < _gridState.DataSource.Count; i++)
                    {
                        if (_gridState.DataSource[i].Equals(item))
                        {
                            _gridViewSource.Remove(item);
                            _gridState.DataSource.Remove(item);
                        }
                    }
                }
                _deleteInGrid = true;
                _gridState.RaiseRefresh();
            }
            AppCursor.SetGlobalCursor(null);
        }

        /// <summary>
        /// Clearing the gestures also turns off the Delete key, since DataGrid_PreviewKeyDown runs
        /// DelCommand only while it still has gestures. The cast holds because Actions is always
        /// created as a List.
        /// </summary>
        private void RemoveCmd(RoutedUICommand cmd)
        {
            cmd.InputGestures.Clear();
            ((List<UIAction>)Actions).RemoveAll(a => a.Command == cmd);
        }

        public void SetProps(CmdProps cmd, string name, string img)
        {
            SetProps(cmd, name, img, -1);
        }

        /// <summary>
        /// Removes the action of the current properties command before replacing it; a negative
        /// index appends. The new command gets its command binding only when BindCommands runs on
        /// Loaded.
        /// </summary>
        public void SetProps(CmdProps cmd, string name, string img, int index)
        {
            RemoveProps();
            PropsCommand = cmd;
            UIAction act = new UIAction(name, cmd, img, true);
            if (index < 0)
            {
                Actions.Add(act);
            }
            else
            {
                Actions.Insert(index, act);
            }
        }

        /// <summary>
        /// Appends a print action with fixed caption and tooltip texts, and only when a print
        /// command is set.
        /// </summary>
        public void InsertCmdPrint()
        {
            if (PrintCommand != null)
            {
                Actions.Add(new UIAction("Печать списка", PrintCommand, "ImgPrint", "Распечатать список предприятий"));
            }
        }

        /// <summary>
        /// Watches SelectedItem through a property descriptor and SelectedItems through its
        /// collection-changed event; both are removed again in VGridBase_Unloaded so the grid can
        /// be released. Commands are bound here so each load rebinds after Unloaded has cleared
        /// CommandBindings.
        /// </summary>
        private void VGridBase_Loaded(object sender, RoutedEventArgs e)
        {
            DependencyPropertyDescriptor.FromProperty(DataGridControl.SelectedItemProperty,
                typeof(DataGridControl)).AddValueChanged(DataGrid, OnSelectedItemChanged);
            ((INotifyCollectionChanged)DataGrid.SelectedItems).CollectionChanged += OnSelectedItemsChanged;

            BindCommands();
            DelCommand.ExecuteChanged += CmdDel_ExecuteChanged;
            DataGrid.Focus();
            _search.FirstFocus = _search.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Stops mouse presses on the selectors of statistic rows so those rows cannot be selected.
        /// </summary>
        private void RowSelector_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as RowSelector).RowType == typeof(StatRow))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Saves first, while the state and groups still exist, then undoes everything Loaded and
        /// the DataSource handler hooked. Setting _actions to null and clearing
        /// _isContextActionChanged makes the next load rebuild the actions and the menu. Columns
        /// are removed at SystemIdle, and only if the grid has not been loaded again by then.
        /// </summary>
        private void VGridBase_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveConfig();

            DependencyPropertyDescriptor.FromProperty(DataGridControl.SelectedItemProperty,
                                                    typeof(DataGridControl)).RemoveValueChanged(DataGrid, OnSelectedItemChanged);
            ((INotifyCollectionChanged)DataGrid.SelectedItems).CollectionChanged -= OnSelectedItemsChanged;
            DelCommand.ExecuteChanged -= CmdDel_ExecuteChanged;
            CommandBindings.Clear();
            _actions = null;
            _isContextActionChanged = false;
            DataGrid.View.FixedFooters.Clear();
            _gridState.Filter.ChangeFilter -= Filter_ChangeFilter;
            _gridState.Filter.PreviewChangeFilter -= Filter_PreviewChangeFilter;
            //Небольшая задержка перед очисткой для того, чтобы отработали команды, 
            //которые были вызваны перед выгрузкой грида
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Invoker(() =>
            {
                if (!DataGrid.IsLoaded)
                {
                    DataGrid.Columns.Clear();
                }
            }));
        }

        /// <summary>
        /// Clears the view's descriptions and filter and drops it, and resets both group flags so
        /// the next load takes a fresh expansion baseline.
        /// </summary>
        private void Grid_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_gridViewSource != null)
            {
                _gridViewSource.GroupDescriptions.Clear();
                _gridViewSource.SortDescriptions.Clear();
                _gridViewSource.Filter = null;
                _gridViewSource = null;
            }
            _groupsLoaded = false;
            _isGroupComplete = false;
        }

        /// <summary>
        /// A change of the State property is the point where this grid subscribes to the new state
        /// and takes it as its DataContext.
        /// </summary>
        private void VGridBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                BindState();
            }
        }

        /// <summary>
        /// Every reaction is posted to the dispatcher so it runs after the state has finished
        /// raising. For DataSource the view, columns and selection are rebuilt, and the filter
        /// handlers are removed before being added so a reload never doubles them. A DataSource
        /// change that follows an in-grid delete only clears the flag.
        /// </summary>
        private void SGridBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DataSource" && !_deleteInGrid)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() =>
                    {
                        DateTime dt = DateTime.Now;
                        if (_gridState.IsSearchEnabled)
                        {
                            _search.State = _gridState;
                        }
                        SetUpGrid();
                        SetColumns();
                        SetFirstSelectedItem();
                        _gridState.Filter.ChangeFilter -= Filter_ChangeFilter;
                        _gridState.Filter.ChangeFilter += Filter_ChangeFilter;
                        _gridState.Filter.PreviewChangeFilter -= Filter_PreviewChangeFilter;
                        _gridState.Filter.PreviewChangeFilter += Filter_PreviewChangeFilter;
                        _log.DebugFormat("Load grid: '{0}'", DateTime.Now - dt);
                    }));
            }
            if (e.PropertyName == "DataSource" && _deleteInGrid)
            {
                _deleteInGrid = false;
            }
            if (e.PropertyName == "DataSourceRefresh")
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() =>
                {
                    ViewRefresh();
                }));
            }
            if (e.PropertyName == "Footers" && _gridState.Footers != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() =>
                    {
                        DataGrid.View.FixedFooters.Clear();
                        foreach (var item in _gridState.Footers)
                        {
                            DataGrid.View.FixedFooters.Add(item.GetDataTemplate());
                        }
                    }));
            }
            if (e.PropertyName == "GridInfo")
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() =>
                   {
                       SetColumns();
                   }));
            }
        }

        /// <summary>
        /// Refreshing the view regenerates its groups, which come back in their default expansion.
        /// Taking the expansion by path before the refresh and applying it afterwards keeps what
        /// the user had open. _gridViewSource must exist.
        /// </summary>
        private void ViewRefresh()
        {
            AppCursor.SetGlobalCursor(Cursors.Wait);
            Dictionary<string, IList> currentStateGroups = GetStateGroups(
                DataGrid,
                DataGrid.Items.Groups,
                null,
                null);
            _gridViewSource.Refresh();
            SetStateGroups(DataGrid, ConfigGrid.ConvertStateGroups(currentStateGroups));
            AppCursor.SetGlobalCursor(null);
        }

        /// <summary>
        /// Return opens properties for the current item, End is swallowed, and Delete runs only
        /// while DelCommand still has gestures. Ctrl+A is swallowed when neither the source nor the
        /// view has any items, and otherwise reaches the grid.
        /// </summary>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (_gridState.CurrentItem != null)
                {
                    PropsCommand.Execute(null, this);
                }
                e.Handled = true;
            }
            if (e.Key == Key.End)
            {
                e.Handled = true;
            }
            if (e.Key == Key.Delete)
            {
                if (_gridState.CurrentItem != null && DelCommand.InputGestures.Count != 0)
                {
                    DelCommand.Execute(null, this);
                }
                e.Handled = true;
            }
            if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (_gridState.DataSource == null
                    || _gridState.DataSource.Count == 0
                    || _gridViewSource == null
                    || _gridViewSource.Count == 0)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Focus goes to the grid when it becomes visible, unless the search box is showing and
        /// should keep focus.
        /// </summary>
        private void DataGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && !_search.IsVisible)
            {
                DataGrid.Focus();
            }
        }

        private void OnSelectedItemChanged(object sender, EventArgs e)
        {
            SelectedItemChanged();
        }

        /// <summary>
        /// Writes the selected item into the state, then runs the current-change command with
        /// whether the selection came from a right click; the flag is cleared afterwards so later
        /// selections report false.
        /// </summary>
        private void SelectedItemChanged()
        {
            _gridState.CurrentItem = DataGrid.SelectedItem;
            if (OnCurrentChangeCommand != null)
            {
                OnCurrentChangeCommand.Execute(_isRightButtonClick, this);
            }
            _isRightButtonClick = false;
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SelectedItemsChanged();
        }

        private void SelectedItemsChanged()
        {
            _gridState.SelectedItems = DataGrid.SelectedItems;
        }

        /// <summary>
        /// The flag is set before SelectedItem is assigned, because that assignment fires
        /// OnSelectedItemChanged, which reads the flag. The menu is attached to the row here rather
        /// than once for all rows.
        /// </summary>
        internal void OnRightButtonClick(DataRow row)
        {
            if (!ContextMenuEnabled)
            {
                return;
            }
            if (row == null)
            {
                return;
            }
            _isRightButtonClick = true;
            if (!DataGrid.IsFocused)
            {
                DataGrid.Focus();
            }

            DataGrid.CurrentItem = row.DataContext;
            DataGrid.SelectedItem = DataGrid.CurrentItem;
            row.ContextMenu = RowContextMenu;
        }

        private void OnLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Turns off an EmptyAction that directly follows another enabled, visible EmptyAction, so
        /// separators do not stack up. Hidden actions are not tracked, so for [Add, Empty, hidden
        /// X, Empty] the last Empty is still disabled. Every action is enabled first, which undoes
        /// the result of the previous opening.
        /// </summary>
        private void _rowContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                List<UIAction> menuitems = contextMenu.ItemsSource.OfType<UIAction>().ToList();
                UIAction lastAction = null;
                foreach (UIAction action in menuitems)
                {
                    action.IsEnabled = true;
                    if (lastAction != null && lastAction is EmptyAction && action is EmptyAction)
                    {
                        action.IsEnabled = false;
                    }
                    if (action.IsEnabled && action.CommandIsVisible)
                    {
                        lastAction = action;
                    }
                }
            }
        }

        /// <summary>
        /// Setting DataContext lets the XAML bind straight to the state's properties.
        /// </summary>
        private void BindState()
        {
            _gridState.PropertyChanged += SGridBase_PropertyChanged;
            DataContext = State;
        }

        /// <summary>
        /// Raising Actions makes bound controls read the property again, which builds a new list if
        /// Unloaded cleared it.
        /// </summary>
        private void BindCommands()
        {
            CommandBindings.Add(AddCommand.Binding);
            CommandBindings.Add(PropsCommand.Binding);
            CommandBindings.Add(DelCommand.Binding);
            CommandBindings.Add(SearchCommand.Binding);
            CommandBindings.Add(OnCurrentChangeCommand.Binding);

            OnPropertyChanged("Actions");
        }

        /// <summary>
        /// A view is built only when the state has data. The handler is removed before being added
        /// so each reload keeps exactly one SizeChanged subscription.
        /// </summary>
        private void SetUpGrid()
        {
            if (_gridState.DataSource != null)
            {
                SetViewSource();
            }
            DataGrid.SizeChanged -= UpdateWidth;
            DataGrid.SizeChanged += UpdateWidth;
        }

        private void UpdateWidth()
        {
            UpdateWidth(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes the grid's actual width reduced by a fixed 24, together with the live columns, to
        /// GridInfo to size them.
        /// </summary>
        private void UpdateWidth(object sender, EventArgs e)
        {
            _gridState.GridInfo.OnResizeColumns(DataGrid.ActualWidth - 24, DataGrid.Columns);
        }

        /// <summary>
        /// Replaces all grid columns with GridInfo's columns and sizes them at once; a null
        /// GridInfo leaves the columns as they are.
        /// </summary>
        private void SetColumns()
        {
            if (_gridState.GridInfo != null)
            {
                DataGrid.Columns.Clear();
                foreach (Column column in _gridState.GridInfo.XceedColumns)
                {
                    DataGrid.Columns.Add(column);
                }
                UpdateWidth();
            }
        }

        /// <summary>
        /// The choice goes in this order: the shared LastSelectedItem if it is still in the items,
        /// then the state's FirstSelectedItem if present, then the first item when there is no
        /// grouping. With grouping and neither candidate, nothing is selected. LastSelectedItem is
        /// used only once and is cleared when stale. The last two calls push the selection to the
        /// state even when no change event fired.
        /// </summary>
        private void SetFirstSelectedItem()
        {
            if (DataGrid.Items.Count > 0)
            {
                if (!DataGrid.Items.Contains(SGridBase.LastSelectedItem))
                {
                    SGridBase.LastSelectedItem = null;
                }
                DataGrid.SelectedItems.Clear();
                if (DataGrid.Items.Groups == null)
                {
                    DataGrid.SelectedItem = DataGrid.Items[0];
                }
                if (SGridBase.LastSelectedItem != null)
                {
                    DataGrid.SelectedItem = SGridBase.LastSelectedItem;
                    SGridBase.LastSelectedItem = null;
                }
                else
                    if (DataGrid.Items.Contains(_gridState.FirstSelectedItem))
                    {
                        DataGrid.SelectedItem = _gridState.FirstSelectedItem;
                    }
                if (DataGrid.SelectedItem != null)
                {
                    DataGrid.CurrentItem = DataGrid.SelectedItem;
                    DataGrid.BringItemIntoView(DataGrid.SelectedItem);
                }
                SelectedItemsChanged();
                SelectedItemChanged();
            }
        }

        /// <summary>
        /// LoadConfig must run first because it fills the group and sort descriptions that are read
        /// next. The view wraps the state's DataSource directly, and Filter decides which rows are
        /// visible.
        /// </summary>
        private void SetViewSource()
        {
            _gridState.GridInfo.LoadConfig();
            _gridViewSource = new DataGridCollectionView(_gridState.DataSource);
            foreach (var groupDesc in _gridState.GridInfo.GroupDescriptions)
            {
                _gridViewSource.GroupDescriptions.Add(groupDesc);
            }
            foreach (var sortDesc in _gridState.GridInfo.SortDescriptions)
            {
                _gridViewSource.SortDescriptions.Add(sortDesc);
            }
            _gridViewSource.Filter = Filter;
            DataGrid.ItemsSource = _gridViewSource;
        }

        /// <summary>
        /// Refresh errors are swallowed here. SearchItems holds the filtered view only while search
        /// text is present and is null otherwise; SearchText must not be null.
        /// </summary>
        internal void ExecuteQuickSearch()
        {
            try
            {
                if (DataGrid.ItemsSource != null)
                {
                    (DataGrid.ItemsSource as DataGridCollectionView).Refresh();
                }
            }
            catch { }
            _gridState.SearchItems = DataGrid.ItemsSource != null && _gridState.Filter.SearchText.Length > 0 ? (IList)DataGrid.ItemsSource : null;
        }

        /// <summary>
        /// Saves just before the filter changes, while the search is still empty and the groups are
        /// still complete, because filtering removes groups from the view.
        /// </summary>
        private void Filter_PreviewChangeFilter()
        {
            if (IsEmptyFilter)
            {
                SaveConfig();
            }
        }

        /// <summary>
        /// Reapplies the saved expansion once the filter returns to empty, since filtered refreshes
        /// left the groups in their default state.
        /// </summary>
        private void Filter_ChangeFilter()
        {
            _cmdSearch.Execute(null, this);
            if (IsEmptyFilter)
            {
                SetStateGroups(DataGrid, ConfigGrid.ConvertStateGroups(_stategroups));
            }
        }

        /// <summary>
        /// Rows pass when no search column is set or the item has no such property. Only the value
        /// is lower-cased, so "Moscow" matches filter "mos" but not "Mos". A null value passes only
        /// for an empty filter. Bool columns also match "true" to text containing да and "false" to
        /// text containing нет. Errors let the row pass and are rethrown later on the dispatcher as
        /// UIException.
        /// </summary>
        private bool Filter(object item)
        {
            bool result = true;
            try
            {
                if (_gridState.Filter.SearchColumn != null)
                {
                    PropertyInfo p = item.GetType().GetProperty(_gridState.Filter.SearchColumn);
                    if (p == null)
                    {
                        return result;
                    }
                    object value = p.GetValue(item, null);
                    string filter = _gridState.Filter.SearchText;
                    string condition = value == null ? null : value.ToString().ToLower();
                    if (condition == null)
                    {
                        result = string.IsNullOrEmpty(filter);
                    }
                    else
                        if (p.PropertyType != typeof(bool))
                        {
                            result = condition.Contains(filter);
                        }
                        else
                        {
                            result = (condition.Contains(filter) || (condition == "true" && filter.Contains("да")) || (condition == "false" && filter.Contains("нет")));
                        }
                }
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() => { throw new UIException("Filter exception", ex); }));
            }
            return result;
        }

        /// <summary>
        /// Returns true when either side is null. Otherwise it requires equal counts and, for each
        /// key of groups1, the same key in groups2 with the same expanded flag at index 1; the
        /// group objects at index 0 are ignored. Example: {A: true} and {A: false} are unequal,
        /// while {A: true} and {B: true} are unequal because of the missing key.
        /// </summary>
        public static bool IsGroupsEqual(Dictionary<string, IList> groups1, Dictionary<string, IList> groups2)
        {
            if (groups1 == null || groups2 == null)
            {
                return true;
            }
            bool result = true;
            if (groups1.Count != groups2.Count)
            {
                result = false;
            }
            else
            {
                foreach (string key in groups1.Keys)
                {
                    if (groups2.ContainsKey(key))
                    {
                        result = ((bool)groups1[key][1] == (bool)groups2[key][1]);
                    }
                    else
                    {
                        result = false;
                    }
                    if (!result)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the groups depth first and keys each one by its dotted path, so group A with
        /// subgroup B gives "A" and "A.B", each mapped to {group, expanded}. The leaf items of the
        /// lowest groups are not CollectionViewGroups and are skipped. A duplicate path makes
        /// Dictionary.Add throw, and a null grid or Groups with no dictionary passed in returns
        /// null.
        /// </summary>
        public static Dictionary<string, IList> GetStateGroups(DataGridControl grid, ReadOnlyObservableCollection<object> Groups, Dictionary<string, IList> groups, string parent)
        {
            if (grid != null && Groups != null)
            {
                if (groups == null)
                {
                    groups = new Dictionary<string, IList>();
                }
                foreach (object item in Groups)
                {
                    if (item is CollectionViewGroup)
                    {
                        CollectionViewGroup group = item as CollectionViewGroup;
                        string tag = string.IsNullOrEmpty(parent) ? group.Name.ToString() : (parent + "." + group.Name.ToString());
                        bool expanded = grid.IsGroupExpanded(group);
                        groups.Add(tag, new object[] { group, expanded });
                        GetStateGroups(grid, group.Items, groups, tag);
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Matches the saved flags to the grid's current groups by path. Groups without a saved
        /// entry keep their state, and saved paths that no longer exist are ignored.
        /// </summary>
        public static void SetStateGroups(DataGridControl grid, Dictionary<string, bool> groups)
        {
            if (groups == null)
            {
                return;
            }
            Dictionary<string, IList> allGroups = GetStateGroups(grid, grid.Items.Groups, null, null);
            if (allGroups == null)
            {
                return;
            }
            foreach (string tag in allGroups.Keys)
            {
                if (groups.ContainsKey(tag))
                {
                    if (groups[tag])
                    {
                        grid.ExpandGroup(allGroups[tag][0] as CollectionViewGroup);
                    }
                    else
                    {
                        grid.CollapseGroup(allGroups[tag][0] as CollectionViewGroup);
                    }
                }
            }
        }

        public delegate void ResizeColumns(double gridWidth, ColumnCollection columns);
    }
}
