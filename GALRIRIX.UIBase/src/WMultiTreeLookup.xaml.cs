/*
 * Multi-select tree lookup window. The constructor runs the base Init, builds the XAML, merges the
 * state's resources, adds a link for each command and sets the size. It then starts the background
 * load, and on completion shows the tree or an error and re-checks the nodes held in
 * State.CheckedItems. OK or Enter collects the checked nodes into State.CheckedItems and closes
 * with DialogResult true. When a lookup command reports execution, the data is reloaded and the
 * view refreshed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.ComponentModel;
using System.Collections;
using System.Windows.Threading;

namespace GALRIRIX.UIBase
{
    public partial class WMultiTreeLookup : WLookupBase<SMultiTreeLookup>, ILookupSelection
    {
        #region Fields

        /// <summary>
        /// The state's CurrentItem when the window opened. It is added to CheckedItems after each
        /// command execution.
        /// </summary>
        private object _selectItem;

        #endregion
        #region Property

        public static SelectAllCmd SelectAllCmd = new SelectAllCmd();
        public static UnselectAllCmd UnselectAllCmd = new UnselectAllCmd();

        #endregion
        #region Ctor

        public WMultiTreeLookup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters here. Init sets State before LoadState reads it, and InitializeComponent
        /// creates _Links and _LinksCopy before links are added. RunWorkerCompleted is attached
        /// before Run starts the worker.
        /// </summary>
        public WMultiTreeLookup(FrameworkElement caller, SMultiTreeLookup state, string context, bool isBottom)
        {
            Init(caller, state, context, isBottom);
            InitializeComponent();
            PreviewKeyDown += WMultiLookup_PreviewKeyDown;
            this.Cursor = Cursors.Wait;

            LoadState();
            RegisterCommands();
            SetSize();

            _worker.RunWorkerCompleted += _LoadDataCompleted;

            Run();
        }
        #endregion

        #region Method

        private void LoadState()
        {
            if (State.LookupParams.Resource != null)
            {
                // Merges the caller-supplied resources, such as item templates, into the window
                // before binding DataContext.
                Resources.MergedDictionaries.Add(State.LookupParams.Resource);
            }

            DataContext = State;
            _selectItem = State.CurrentItem;

            if (State.LookupParams.Commands != null)
            {
                foreach (BaseCommand cmd in State.LookupParams.Commands)
                {
                    // Each command gets a link in both panels. _LinksCopy is the one shown when
                    // there is no data.
                    AddLinkToPanel(_Links, cmd);
                    AddLinkToPanel(_LinksCopy, cmd);
                }
            }
        }

        /// <summary>
        /// Reloads the state's data synchronously between two flat snapshots of the tree's objects,
        /// so GetCreatedObj can find what was added.
        /// </summary>
        protected override void PrepGetCreatedObj(out IList oldList, out IList newList)
        {
            oldList = TreeViewWithCheckBoxes.GetListItems(State.DataSource).Select(t => t.Object).ToList();
            State.LoadData(State.Arguments);
            newList = TreeViewWithCheckBoxes.GetListItems(State.DataSource).Select(t => t.Object).ToList();
        }

        /// <summary>
        /// The reload has already happened in PrepGetCreatedObj, so the worker runs with false.
        /// That skips loading but still runs _LoadDataCompleted, which re-checks the CheckedItems.
        /// </summary>
        protected override void Command_ExecuteChanged(object sender, EventArgs e)
        {
            GetCreatedObj(sender);

            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync(false);
            }

            if (_selectItem != null)
            {
                State.CheckedItems.Add(_selectItem);
            }

            ShowData();
        }

        private void AddLinkToPanel(WrapPanel panel, BaseCommand cmd)
        {
            LinkLabel linkLable = new LinkLabel();

            linkLable.Content = cmd.Text;
            linkLable.Tag = cmd;
            linkLable.Command = cmd;

            linkLable.Loaded += link_Loaded;
            linkLable.Click += link_Click;


            panel.Children.Add(linkLable);
        }

        /// <summary>
        /// The enabled state is read once when the link loads and is not updated later.
        /// </summary>
        private void link_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as LinkLabel).IsEnabled = ((sender as LinkLabel).Command as BaseCommand).CanExecute(null);
        }

        private void link_Click(object sender, RoutedEventArgs e)
        {
            ((sender as LinkLabel).Tag as BaseCommand).Execute(null, null);
        }

        private void RegisterCommands()
        {
            this.CommandBindings.Add(SelectAllCmd.Binding);
            this.CommandBindings.Add(UnselectAllCmd.Binding);
        }

        /// <summary>
        /// Cancelled means _LoadData caught an exception. After either outcome the tree nodes whose
        /// objects are in CheckedItems are checked, and the first one is selected.
        /// </summary>
        private void _LoadDataCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Invoker(() =>
                {
                    if (e.Cancelled)
                    {
                        ShowError();
                    }
                    else
                    {
                        ShowData();
                    }

                    Cursor = Cursors.Arrow;

                    if (State != null && State.CheckedItems != null)
                    {
                        var ds = TreeViewWithCheckBoxes.GetItemsByObjects(State.DataSource,
                           State.CheckedItems.Cast<object>().ToList());
                        if (ds.Count > 0)
                        {

                            ds.ForEach(t => t.IsChecked = true);
                            _Tree.SelectItem(ds.First());
                        }
                    }
                }));
        }

        /// <summary>
        /// Collapses every view first, then shows either the tree and buttons or the no-data view
        /// with the copy of the command links.
        /// </summary>
        private void ShowData()
        {

            _vloader.Visibility = Visibility.Collapsed;
            _verror.Visibility = Visibility.Collapsed;
            _vnodata.Visibility = Visibility.Collapsed;
            _Tree.Visibility = Visibility.Collapsed;

            if (!State.IsDataExist)
            {
                _vnodata.Visibility = Visibility.Visible;
                _LinksCopy.Visibility = Visibility.Visible;
                return;
            }
            _Tree.Visibility = Visibility.Visible;
            _ButtonsPanel.Visibility = Visibility.Visible;
        }

        private void ShowError()
        {
            _Tree.Visibility = Visibility.Collapsed;
            _vloader.Visibility = Visibility.Collapsed;
            _verror.Visibility = Visibility.Visible;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetResult();
            DialogResult = true;
        }

        /// <summary>
        /// Enter accepts the selection unless the key came from a LinkLabel, which then handles
        /// Enter itself.
        /// </summary>
        private void WMultiLookup_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && !(e.Source is LinkLabel))
            {
                e.Handled = true;
                this.SetResult();
                DialogResult = true;
            }
        }

        /// <summary>
        /// Replaces CheckedItems with a new list of the checked nodes at any depth, skipping nodes
        /// whose Object is null.
        /// </summary>
        private void SetResult()
        {
            List<FooViewModel> result = new List<FooViewModel>();
            foreach (FooViewModel item in State.DataSource)
            {
                GetSelectedObjects(result, item);
            }

            State.CheckedItems = new ArrayList();
            foreach (var item in result)
            {
                State.CheckedItems.Add(item.Object);
            }
        }

        private void GetSelectedObjects(IList<FooViewModel> result, FooViewModel item)
        {
            if (item.IsChecked == true && item.Object != null)
            {
                result.Add(item);
            }

            if (item.Children != null && item.Children.Count > 0)
            {
                foreach (FooViewModel child in item.Children)
                {
                    GetSelectedObjects(result, child);
                }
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
        /// Sets IsChecked only on the top-level nodes of DataSource.
        /// </summary>
        public void SelectAll()
        {
            foreach (FooViewModel item in State.DataSource)
            {
                item.IsChecked = true;
            }
        }

        public void UnselectAll()
        {
            foreach (FooViewModel item in State.DataSource)
            {
                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Ignored once DialogResult is set. Toggling turns true into false and false into true. A
        /// null (partial) state becomes false, because !(null ?? true) is false.
        /// </summary>
        private void OnItemMouseClick(object sender, MouseButtonEventArgs e)
        {
            var lbl = sender as LabelSelect;
            if (!DialogResult.HasValue && lbl != null)
            {
                var fvm = lbl.DataContext as FooViewModel;
                if (fvm != null)
                {
                    fvm.IsChecked = !(fvm.IsChecked ?? true);
                }
            }
        }

        #endregion
    }
}
