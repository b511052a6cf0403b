/*
 * Runs a multi-select lookup window over a data source in an Xceed grid. Ticked rows live in
 * State.CheckedItems, kept apart from the grid's own selection. The constructor starts a
 * background load, and _LoadDataCompleted then calls ShowData. Each ShowData runs SetUp, which
 * rebuilds the collection view (grouping, sorting, search filter) and the columns, with the check
 * column first. Filter events tie the search to the saved grid layout: the group state is saved
 * while the search is empty and put back when it is cleared. Closing saves the layout and drops
 * the handlers, and the two commands at the end call SelectAll and UnselectAll on the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Xceed.Wpf.DataGrid;

namespace GALRIRIX.UIBase
{
  /// <summary>
  /// Логика взаимодействия для WMultiLookup.xaml
  /// </summary>
  public partial class WMultiLookup : WLookupBase<SMultiLookup>, ILookupSelection
  {
    /// <summary>
    /// RefreshGrid and SelectRow find the check cell as Cells["."], so this column's name must
    /// match that key.
    /// </summary>
    static protected ColumnInfo SELECTED_COLUMN = new ColumnInfo(".", "", 30);
    /// <summary>
    /// Static and shared by every window; RegisterCommands adds their bindings to each instance.
    /// </summary>
    public static SelectAllCmd SelectAllCmd = new SelectAllCmd();
    public static UnselectAllCmd UnselectAllCmd = new UnselectAllCmd();

    /// <summary>
    /// Set by SetViewSource and reset to null when the grid unloads; SelectAll and UnselectAll use
    /// it to test which items pass the current search.
    /// </summary>
    private DataGridCollectionView _gridViewSource;
    /// <summary>
    /// Item to select once loading ends: first State.CurrentItem, then any object returned by
    /// Command_ExecuteChanged.
    /// </summary>
    private object _selectItem;
    /// <summary>
    /// Group state captured by SaveGridConfig while the search is empty, reapplied by
    /// Filter_ChangeFilter once the search is cleared again.
    /// </summary>
    private Dictionary<string, IList> _stategroups;

    internal SGridBase _gridState
    {
        get { return State; }
    }

    /// <summary>
    /// Group state is saved and restored only while this is true.
    /// </summary>
    private bool IsEmptyFilter
    {
        get
        {
            return string.IsNullOrEmpty(State.Filter.SearchText);
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Checks only items that pass the current search and are not yet checked, so items hidden by
    /// the search keep their state.
    /// </summary>
    public void SelectAll()
    {
        foreach (var item in State.DataSource)
            if (_gridViewSource.PassesFilter(item) && !State.CheckedItems.Contains(item))
                State.CheckedItems.Add(item);
        RefreshGrid();
    }

    /// <summary>
    /// Unchecks only items visible under the current search; hidden checked items stay checked.
    /// </summary>
    public void UnselectAll()
    {
        foreach (var item in State.DataSource)
            if (_gridViewSource.PassesFilter(item) && State.CheckedItems.Contains(item))
                State.CheckedItems.Remove(item);
        RefreshGrid();
    }

    /// <summary>
    /// Checkboxes do not watch CheckedItems, so the check cell's DataContext on each realised row
    /// is cleared and set again. That change reaches the checkbox, whose DataContextChanged handler
    /// calls SetIsChecked; rows with no container are skipped and sync when they load.
    /// </summary>
    private void RefreshGrid()
    {
        foreach (var item in State.DataSource)
        {
            var row = DataGrid.GetContainerFromItem(item) as DataRow;
            if (row != null)
            {
                var cell = (FrameworkElement)row.Cells["."];
                cell.DataContext = null;
                cell.DataContext = row.DataContext;
            }
        }
    }


    /// <summary>
    /// Only builds the XAML, without state, commands, handlers or data loading.
    /// </summary>
    public WMultiLookup()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Init comes first because LoadState reads State. The completion handler is hooked before Run
    /// so the finished load reaches _LoadDataCompleted, which also turns the wait cursor back to an
    /// arrow.
    /// </summary>
    public WMultiLookup(FrameworkElement caller, SMultiLookup state, string context, bool isBottom)
    {
      Init(caller, state, context, isBottom);
      InitializeComponent();
      DataGrid.PreviewKeyDown += Grid_PreviewKeyDown;
      DataGrid.Unloaded += new RoutedEventHandler(DataGrid_Unloaded);
      this.PreviewKeyDown += new KeyEventHandler(WMultiLookup_PreviewKeyDown);
      this.Cursor = Cursors.Wait;
      LoadState();
      RegisterCommands();
      SetSize();
      _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_LoadDataCompleted);
      Run();
    }

    /// <summary>
    /// A GridInfo assigned later to State gets this window's context as well.
    /// </summary>
    private void State_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "GridInfo" && State.GridInfo != null)
        State.GridInfo.Context = _context;
    }

    private void Grid_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        DialogResult = false;
        Close();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Called by every ShowData, so each handler is removed before it is added; this keeps one
    /// subscription per filter event.
    /// </summary>
    private void SetUp()
    {
      if (_gridState.IsSearchEnabled)
        _search.State = _gridState;

      SetUpGrid();
      SetColumns();

      _gridState.Filter.ChangeFilter -= new Filter.DelegateChangeFilter(Filter_ChangeFilter); //исключаем дублирование обработчиков
      _gridState.Filter.ChangeFilter += new Filter.DelegateChangeFilter(Filter_ChangeFilter);
			_gridState.Filter.PreviewChangeFilter -= new Filter.DelegatePreviewChangeFilter(Filter_PreviewChangeFilter);
			_gridState.Filter.PreviewChangeFilter += new Filter.DelegatePreviewChangeFilter(Filter_PreviewChangeFilter);
		}

    private void SetUpGrid()
    {
      if (_gridState.DataSource != null)
        SetViewSource();
    }

    /// <summary>
    /// With no GridInfo, the existing columns are left untouched.
    /// </summary>
    private void SetColumns()
    {
      if (_gridState.GridInfo != null)
      {
        DataGrid.Columns.Clear();

        Column colCheck = new Column(SELECTED_COLUMN.Name, (object)SELECTED_COLUMN.Title, null);
        colCheck.Width = SELECTED_COLUMN.Width;
        colCheck.ReadOnly = SELECTED_COLUMN.IsReadOnly;
        colCheck.Visible = SELECTED_COLUMN.IsVisible;
        colCheck.CellContentTemplate = DataGrid.FindResource("SelectCell") as DataTemplate;
        DataGrid.Columns.Add(colCheck);

        foreach (var column in _gridState.GridInfo.XceedColumns)
          DataGrid.Columns.Add(column);
      }
    }

    /// <summary>
    /// Loads the saved grid config first so the group and sort descriptions copied below come from
    /// it. A new view replaces any earlier one on each call.
    /// </summary>
    private void SetViewSource()
    {
      _gridState.GridInfo.LoadConfig();

      _gridViewSource = new DataGridCollectionView(_gridState.DataSource);

      foreach (GroupDescription d in _gridState.GridInfo.GroupDescriptions)
        _gridViewSource.GroupDescriptions.Add(d);

      foreach (SortDescription d in _gridState.GridInfo.SortDescriptions)
        _gridViewSource.SortDescriptions.Add(d);

      _gridViewSource.Filter = this.Filter;
      DataGrid.ItemsSource = _gridViewSource;
    }

    /// <summary>
    /// An item passes when the lowercased value of its SearchColumn property contains SearchText as
    /// given. No search column, or no such property, lets every item through, and a null value
    /// passes only for empty text. For bool properties, "true" also matches text containing "да"
    /// and "false" matches "нет": with SearchText "да", a true value passes through the second
    /// clause. Any exception leaves res as it was and is rethrown later on the dispatcher, so this
    /// filter pass still completes.
    /// </summary>
    private bool Filter(object item)
    {
      bool res = true;
      try
      {
        if (_gridState.Filter.SearchColumn != null)
        {
          PropertyInfo info = item.GetType().GetProperty(_gridState.Filter.SearchColumn);
          if (info == null) return res;

          object obj = info.GetValue(item, null);
          string txt = _gridState.Filter.SearchText;
          string search = obj == null ? null : obj.ToString().ToLower();

          if (search == null) res = String.IsNullOrEmpty(txt);
          else if (info.PropertyType != typeof(bool)) res = search.Contains(txt);
          else res = (search.Contains(txt)) || (search == "true" && txt.Contains("да")) || (search == "false" && txt.Contains("нет"));
        }
      }
      catch (Exception e)
      {
        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(
          () =>
          {
            throw new UIException("Filter exception", e);
          }));
      }
      return res;
    }

    protected void OnPropertyChanged(string name)
    {
      if (PropertyChanged != null)
        PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Captures the grid's group state before the refresh and reapplies it afterwards, showing the
    /// wait cursor meanwhile.
    /// </summary>
    private void ViewRefresh()
    {
      AppCursor.SetGlobalCursor(Cursors.Wait);

      Dictionary<string, IList> currentStateGroups = VGridBase.GetStateGroups(DataGrid, DataGrid.Items.Groups, null, null);
      _gridViewSource.Refresh();

      VGridBase.SetStateGroups(DataGrid, ConfigGrid.ConvertStateGroups(currentStateGroups));
      AppCursor.SetGlobalCursor(null);
    }

    private void OnSelectedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      SelectedItemsChanged();
    }

    /// <summary>
    /// Mirrors the grid's highlighted rows into the state; this is separate from the checked items.
    /// </summary>
    private void SelectedItemsChanged()
    {
      _gridState.SelectedItems = DataGrid.SelectedItems;
    }

    private void OnSelectedItemChanged(object sender, EventArgs e)
    {
      SelectedItemChanged();
    }

    private void SelectedItemChanged()
    {
      _gridState.CurrentItem = DataGrid.SelectedItem;
    }

		/// <summary>
		/// Refreshes the view for the new search; once the search is empty, the group state saved
		/// before it was first applied is put back.
		/// </summary>
		private void Filter_ChangeFilter()
    {
      ExecuteQuickSearch();
			if (IsEmptyFilter) VGridBase.SetStateGroups(DataGrid, ConfigGrid.ConvertStateGroups(_stategroups));
		}

    /// <summary>
    /// Refresh errors are swallowed. SearchItems holds the filtered view while search text is
    /// present and null otherwise.
    /// </summary>
    private void ExecuteQuickSearch()
    {
      try
      {
        if (DataGrid.ItemsSource != null)
          ((DataGrid.ItemsSource as DataGridCollectionView)).Refresh();
      }
      catch
      {
      }
      _gridState.SearchItems = DataGrid.ItemsSource != null && _gridState.Filter.SearchText.Length > 0 ? (IList)DataGrid.ItemsSource : null;
    }

		/// <summary>
		/// Runs before the filter changes, so the state saved is the one from the unfiltered grid.
		/// </summary>
		private void Filter_PreviewChangeFilter()
		{
			SaveGridConfig();
		}

    /// <summary>
    /// With search text present nothing is saved, so grouping seen under a filter never reaches
    /// _stategroups or the stored config.
    /// </summary>
    private void SaveGridConfig()
    {
      if (IsEmptyFilter)
      {
        _stategroups = VGridBase.GetStateGroups(DataGrid, DataGrid.Items.Groups, null, null);
        _gridState.GridInfo.StateGroups = ConfigGrid.ConvertStateGroups(_stategroups);
        _gridState.GridInfo.SaveConfig();
      }
    }

    /// <summary>
    /// Clears the view's descriptions and filter and drops it; SetViewSource builds a new one on
    /// the next ShowData.
    /// </summary>
    private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_gridViewSource != null)
      {
        _gridViewSource.GroupDescriptions.Clear();
        _gridViewSource.SortDescriptions.Clear();
        _gridViewSource.Filter = null;
        _gridViewSource = null;
      }
    }

    /// <summary>
    /// Each lookup command becomes a link in both panels. _LinksCopy is the one ShowData shows when
    /// there is no data.
    /// </summary>
    private void LoadState()
    {
      if (State.LookupParams.Resource != null)
        this.Resources.MergedDictionaries.Add(State.LookupParams.Resource);
      this.DataContext = State;
      _selectItem = State.CurrentItem;
      State.PropertyChanged += State_PropertyChanged;

      if (State.LookupParams.Commands != null)
        foreach (BaseCommand cmd in State.LookupParams.Commands)
        {
          AddLinkToPanel(this._Links, cmd);
          AddLinkToPanel(this._LinksCopy, cmd);
        }
    }

    /// <summary>
    /// Reloads the data with the same arguments and returns the list from before and after the
    /// reload.
    /// </summary>
    protected override void PrepGetCreatedObj(out IList oldList, out IList newList)
    {
      oldList = State.DataSource;
      State.LoadData(State.Arguments);
      newList = State.DataSource;
    }

    /// <summary>
    /// The newly created object becomes both the item to select and a checked row. A reload starts
    /// only when the worker is idle, and the grid is shown again right away with the current data.
    /// </summary>
    protected override void Command_ExecuteChanged(object sender, EventArgs e)
    {
      _selectItem = GetCreatedObj(sender);
      if (!_worker.IsBusy) _worker.RunWorkerAsync(false);
      if (_selectItem != null) State.CheckedItems.Add(_selectItem);
      ShowData();
    }

    /// <summary>
    /// Tag holds the command as well, and link_Click reads it from there.
    /// </summary>
    private void AddLinkToPanel(WrapPanel panel, BaseCommand cmd)
    {
      var link = new LinkLabel { Content = cmd.Text, Tag = cmd, Command = cmd};
      link.Loaded += link_Loaded;
      link.Click += link_Click;
      panel.Children.Add(link);
    }

    /// <summary>
    /// Enabled state is read once, when the link loads.
    /// </summary>
    void link_Loaded(object sender, RoutedEventArgs e)
    {
      (sender as LinkLabel).IsEnabled = (sender as LinkLabel).Command.CanExecute(null);
    }

    void link_Click(object sender, RoutedEventArgs e)
    {
      ((sender as LinkLabel).Tag as BaseCommand).Execute(null, null);
    }

    private void RegisterCommands()
    {
      this.CommandBindings.Add(SelectAllCmd.Binding);
      this.CommandBindings.Add(UnselectAllCmd.Binding);
    }

    /// <summary>
    /// Worker completion is posted to the window's dispatcher, so the UI work below runs there. A
    /// cancelled load shows the error view. Otherwise the data is shown and selection and current
    /// item go to _selectItem, or are cleared when it is null.
    /// </summary>
    private void _LoadDataCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(delegate()
      {
        if (e.Cancelled) ShowError();
        else ShowData();
        this.Cursor = Cursors.Arrow;

        if (_selectItem != null)
        {
          DataGrid.SelectedItem = _selectItem;
          DataGrid.CurrentItem = _selectItem;
        }
        else
        {
          DataGrid.SelectedItem = null;
          DataGrid.CurrentItem = null;
        }

        DataGrid.PreviewMouseDown += new MouseButtonEventHandler(DataGrid_PreviewMouseDown);

        if (_search.Visibility == Visibility.Visible)
          _search.TextBox.Focus();
      }));
    }

    /// <summary>
    /// A right press is marked handled, per the comment below.
    /// </summary>
    void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.RightButton == MouseButtonState.Pressed)
        e.Handled = true; //подавление открытия контекстного меню на Xceed DataGrid, так как происходит рассинхронизация с ItemsSource в этом случае и все глюки грида с его переиспользованием

    }

    /// <summary>
    /// Every run first hides the loader, error, no-data and search views. With no data, only the
    /// no-data view and the copy of the links show and the grid is not made visible; otherwise the
    /// grid, search and buttons show and the grid takes focus.
    /// </summary>
    private void ShowData()
    {
      SetUp();

      _vloader.Visibility = Visibility.Collapsed;
      _verror.Visibility = Visibility.Collapsed;
      _vnodata.Visibility= Visibility.Collapsed;
      _SearchPanel.Visibility= Visibility.Collapsed;
      if (!State.IsDataExist)
      {
        _vnodata.Visibility= Visibility.Visible;
        _LinksCopy.Visibility= Visibility.Visible;
        return;
      }

      DataGrid.Visibility = Visibility.Visible;
      _SearchPanel.Visibility = Visibility.Visible;
      _ButtonsPanel.Visibility = Visibility.Visible;
      DataGrid.Focus();
    }

    private void ShowError()
    {
      _SearchPanel.Visibility = Visibility.Collapsed;
      _vloader.Visibility = Visibility.Collapsed;
      _verror.Visibility = Visibility.Visible;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
    }

    /// <summary>
    /// Enter confirms the dialog from anywhere except a link label, so a focused link is left to
    /// act on Enter itself.
    /// </summary>
    void WMultiLookup_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return && !(e.Source is LinkLabel))
      {
        e.Handled = true;
        DialogResult = true;
      }
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      SetIsChecked(sender);
    }

    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      SetIsChecked(sender);
    }

    private void cbIsSelected_Loaded(object sender, RoutedEventArgs e)
    {
      SetIsChecked(sender);
    }

    private void cbIsSelected_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      SetIsChecked(sender);
    }

    /// <summary>
    /// IsChecked is always taken from CheckedItems. Even the Checked and Unchecked handlers reset
    /// it, so clicking the box alone does not change the set; toggling happens in SelectRow.
    /// </summary>
    private void SetIsChecked(object sender)
    {
      CheckBox cb = sender as CheckBox;
      if (cb.DataContext != null)
        cb.IsChecked = State.CheckedItems.Contains(cb.DataContext);
    }

    private void DataRowPreviewMouseClick(object sender, MouseButtonEventArgs e)
    {
      SelectRow(sender);
    }

    private void DataRowPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Space)
        SelectRow(sender);
    }

    /// <summary>
    /// Toggles the row's item in CheckedItems on a click or Space: an unchecked item is added, and
    /// the cell reset below then shows the box as checked.
    /// </summary>
    private void SelectRow(object sender)
    {
      DataRow row = sender as DataRow;
      if (row.DataContext != null)
      {
        if (State.CheckedItems.Contains(row.DataContext))
          State.CheckedItems.Remove(row.DataContext);
        else
          State.CheckedItems.Add(row.DataContext);

        //нужно для безусловного перестроения строки - иначе не перерисовывается состояние чекбокса и используется значение из кеша
        FrameworkElement cell = (FrameworkElement)row.Cells["."];
        cell.DataContext = null;
        cell.DataContext = row.DataContext;
      }
    }

    private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
    {
      Close();
    }

    private void CanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// Base closing runs first, then the grid config is saved (only if the search is empty) and the
    /// handlers are dropped. At idle priority, the columns are cleared if the grid is no longer
    /// loaded, which detaches the configured column objects from it.
    /// </summary>
    protected override void WLookupBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      base.WLookupBase_Closing(sender, e);
      SaveGridConfig();
      System.ComponentModel.DependencyPropertyDescriptor.FromProperty(DataGridControl.SelectedItemProperty, typeof(DataGridControl)).RemoveValueChanged(DataGrid, OnSelectedItemChanged);
      ((DataGrid.SelectedItems as System.Collections.Specialized.INotifyCollectionChanged)).CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnSelectedItemsChanged);
			_gridState.Filter.ChangeFilter -= Filter_ChangeFilter;
			_gridState.Filter.PreviewChangeFilter -= Filter_PreviewChangeFilter;

      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Invoker(() =>
        {
          if (!DataGrid.IsLoaded)
            DataGrid.Columns.Clear();
        }));
    }
  }

  /// <summary>
  /// Always enabled; sender is the window, since RegisterCommands binds the command there.
  /// </summary>
  public class SelectAllCmd : BaseCommand
  {
    public SelectAllCmd() : base("Выбрать все", "SelectAllCdm", typeof(WMultiLookup))
    {
    }

    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      (sender as ILookupSelection).SelectAll();
    }
  }

  /// <summary>
  /// Always enabled, and like SelectAllCmd it acts on the window that holds the binding.
  /// </summary>
  public class UnselectAllCmd : BaseCommand
  {
    public UnselectAllCmd()
        : base("Снять выбор", "UnselectAllCmd", typeof(WMultiLookup))
    {
    }

    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      (sender as ILookupSelection).UnselectAll();
    }
  }
}
