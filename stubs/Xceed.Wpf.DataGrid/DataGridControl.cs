// Stand-in for the Xceed DataGrid for WPF, which is not served. A plain grid over WPF's own DataGrid that
// gives the members GALRIRIX.UIBase calls: columns with cell and group-value templates, rows and cells found
// by field name, groups that can be expanded or collapsed by code, fixed footers and the collection view.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Views;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid.Views")]

namespace Xceed.Wpf.DataGrid
{
    /// <summary>The grid: a WPF DataGrid with the fixed footers docked below it.</summary>
    public class DataGridControl : ContentControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(DataGridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DataGridControl)d)._grid.SelectedItem = e.NewValue));

        /// <summary>
        /// Rows live in this inner WPF DataGrid, and the control itself is a ContentControl,
        /// whereas Xceed's DataGridControl is an ItemsControl, so ItemsControl members and helpers
        /// used on this control do not reach the rows.
        /// </summary>
        private readonly InnerGrid _grid = new InnerGrid();
        private readonly ColumnCollection _columns = new ColumnCollection();
        private readonly TableView _view = new TableView();
        private readonly StackPanel _footers = new StackPanel();
        private readonly HashSet<CollectionViewGroup> _collapsed = new HashSet<CollectionViewGroup>();

        public DataGridControl()
        {
            Focusable = true;
            IsTabStop = false;
            _grid.AutoGenerateColumns = false;
            _grid.CanUserAddRows = false;
            _grid.CanUserDeleteRows = false;
            _grid.HeadersVisibility = DataGridHeadersVisibility.Column;
            _grid.SelectionUnit = DataGridSelectionUnit.FullRow;
            _grid.GroupStyle.Add(new GroupStyle { ContainerStyle = CreateGroupStyle() });
            _grid.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == _grid)
                    SelectedItem = _grid.SelectedItem;
            };
            _columns.CollectionChanged += (s, e) =>
            {
                _grid.Columns.Clear();
                foreach (var column in _columns)
                    _grid.Columns.Add(column);
            };
            _view.FixedFooters.CollectionChanged += (s, e) => BuildFooters();

            var panel = new DockPanel();
            DockPanel.SetDock(_footers, Dock.Bottom);
            panel.Children.Add(_footers);
            panel.Children.Add(_grid);
            Content = panel;
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public System.Collections.IList SelectedItems
        {
            get { return _grid.SelectedItems; }
        }

        /// <summary>
        /// A plain property that forwards to the inner grid, so it cannot be the target of a
        /// binding, unlike Xceed's CurrentItem, which is a dependency property.
        /// </summary>
        public object CurrentItem
        {
            get { return _grid.CurrentItem; }
            set { _grid.CurrentItem = value; }
        }

        /// <summary>
        /// A plain property here, while Xceed's DataGridControl inherits ItemsSource as a
        /// dependency property from ItemsControl, so a XAML binding cannot target it in this stub;
        /// setting it also forgets which groups were collapsed, so every group of the new source
        /// starts expanded.
        /// </summary>
        public System.Collections.IEnumerable ItemsSource
        {
            get { return _grid.ItemsSource; }
            set
            {
                _collapsed.Clear();
                _grid.ItemsSource = value;
            }
        }

        public ItemCollection Items
        {
            get { return _grid.Items; }
        }

        public ColumnCollection Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Get-only, and always the one TableView made with the control; Xceed's View can be set,
        /// for example to another view in XAML.
        /// </summary>
        public TableView View
        {
            get { return _view; }
        }

        public void BringItemIntoView(object item)
        {
            _grid.ScrollIntoView(item);
        }

        /// <summary>The row of an item; rows inside groups are looked up among the shown rows.</summary>
        public DependencyObject GetContainerFromItem(object item)
        {
            return _grid.ItemContainerGenerator.ContainerFromItem(item)
                ?? Descendants<DataRow>(_grid).FirstOrDefault(r => r.Item == item);
        }

        public bool IsGroupExpanded(CollectionViewGroup group)
        {
            return !_collapsed.Contains(group);
        }

        public void ExpandGroup(CollectionViewGroup group)
        {
            SetGroupExpanded(group, true);
        }

        public void CollapseGroup(CollectionViewGroup group)
        {
            SetGroupExpanded(group, false);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
                _grid.Focus();
        }

        private void SetGroupExpanded(CollectionViewGroup group, bool expanded)
        {
            if (group == null)
                return;
            if (expanded)
                _collapsed.Remove(group);
            else
                _collapsed.Add(group);
            foreach (var expander in Descendants<Expander>(_grid).Where(x => x.TemplatedParent is GroupItem && x.DataContext == group))
                expander.IsExpanded = expanded;
        }

        /// <summary>Each group is an expander whose header shows the group value through the column's GroupValueTemplate.</summary>
        private Style CreateGroupStyle()
        {
            var expander = new FrameworkElementFactory(typeof(Expander));
            expander.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Name"));
            expander.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            expander.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(GroupExpander_Loaded));
            expander.AddHandler(Expander.ExpandedEvent, new RoutedEventHandler(GroupExpander_Toggled));
            expander.AddHandler(Expander.CollapsedEvent, new RoutedEventHandler(GroupExpander_Toggled));

            var style = new Style(typeof(GroupItem));
            style.Setters.Add(new Setter(Control.TemplateProperty, new ControlTemplate(typeof(GroupItem)) { VisualTree = expander }));
            return style;
        }

        private void GroupExpander_Loaded(object sender, RoutedEventArgs e)
        {
            var expander = (Expander)sender;
            var group = expander.DataContext as CollectionViewGroup;
            expander.IsExpanded = IsGroupExpanded(group);

            // The depth of the group picks its group description, whose field names the column.
            int depth = -1;
            for (DependencyObject d = expander; d != null && d != _grid; d = VisualTreeHelper.GetParent(d))
                if (d is GroupItem)
                    depth++;
            var view = _grid.ItemsSource as System.ComponentModel.ICollectionView;
            if (view != null && depth >= 0 && depth < view.GroupDescriptions.Count)
            {
                var description = view.GroupDescriptions[depth] as PropertyGroupDescription;
                var column = description == null ? null : _columns.FirstOrDefault(c => c.FieldName == description.PropertyName);
                if (column != null && column.GroupValueTemplate != null)
                    expander.HeaderTemplate = column.GroupValueTemplate;
            }
        }

        private void GroupExpander_Toggled(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource != sender)
                return;
            var expander = (Expander)sender;
            var group = expander.DataContext as CollectionViewGroup;
            if (group == null)
                return;
            if (expander.IsExpanded)
                _collapsed.Remove(group);
            else
                _collapsed.Add(group);
        }

        /// <summary>Each footer template is shown with the grid's data context as its content.</summary>
        private void BuildFooters()
        {
            _footers.Children.Clear();
            foreach (var template in _view.FixedFooters)
            {
                var presenter = new ContentPresenter { ContentTemplate = template };
                presenter.SetBinding(ContentPresenter.ContentProperty, new Binding());
                _footers.Children.Add(presenter);
            }
        }

        internal static IEnumerable<T> Descendants<T>(DependencyObject root) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is T)
                    yield return (T)child;
                foreach (var descendant in Descendants<T>(child))
                    yield return descendant;
            }
        }

        internal static T Ancestor<T>(DependencyObject element) where T : DependencyObject
        {
            for (var d = element; d != null; d = VisualTreeHelper.GetParent(d) ?? LogicalTreeHelper.GetParent(d))
                if (d is T)
                    return (T)d;
            return null;
        }

        /// <summary>The inner WPF grid, whose rows are DataRow containers.</summary>
        private class InnerGrid : System.Windows.Controls.DataGrid
        {
            protected override DependencyObject GetContainerForItemOverride()
            {
                return new DataRow();
            }
        }
    }

    public class ColumnCollection : ObservableCollection<Column>
    {
    }

    public static class Licenser
    {
        /// <summary>
        /// Only stored: nothing in this stub reads or checks the key, while Xceed's Licenser
        /// validates it.
        /// </summary>
        public static string LicenseKey { get; set; }
    }
}
