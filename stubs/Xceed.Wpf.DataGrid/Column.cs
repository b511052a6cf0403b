// Stand-in for the Xceed DataGrid for WPF (columns, rows and cells); see DataGridControl.cs.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.ValidationRules;

namespace Xceed.Wpf.DataGrid
{
    /// <summary>A column bound to one field; its cells show the value through CellContentTemplate.</summary>
    public class Column : DataGridColumn
    {
        private readonly Collection<CellValidationRule> _cellValidationRules = new Collection<CellValidationRule>();

        public Column(string fieldName, object title, BindingBase displayMemberBinding)
        {
            FieldName = fieldName;
            Title = title;
            DisplayMemberBinding = displayMemberBinding;
        }

        public string FieldName
        {
            get { return SortMemberPath; }
            set { SortMemberPath = value; }
        }

        public object Title
        {
            get { return Header; }
            set { Header = value; }
        }

        public BindingBase DisplayMemberBinding { get; set; }

        public DataTemplate CellContentTemplate { get; set; }

        public DataTemplate GroupValueTemplate { get; set; }

        public bool ReadOnly
        {
            get { return IsReadOnly; }
            set { IsReadOnly = value; }
        }

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Collection<CellValidationRule> CellValidationRules
        {
            get { return _cellValidationRules; }
        }

        private BindingBase ValueBinding()
        {
            return DisplayMemberBinding ?? new Binding(string.IsNullOrEmpty(FieldName) ? "." : FieldName);
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var content = new DataCell { FieldName = FieldName, ParentColumn = this, ContentTemplate = CellContentTemplate };
            content.SetBinding(ContentControl.ContentProperty, ValueBinding());
            return content;
        }

        /// <summary>Editing is a text box bound both ways to the field, checked by the column's rules.</summary>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            // Every column edits through a plain text box bound to the field, whatever the value's
            // type, where the Xceed grid picks an editor by type, such as a check box or a date
            // picker.
            var binding = new Binding(FieldName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
            foreach (var rule in CellValidationRules)
                binding.ValidationRules.Add(new CellRuleAdapter(rule));
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, binding);
            return box;
        }

        /// <summary>
        /// Writes the edited text back through its binding; after a committed edit the cell shows a
        /// new DataCell, on which EditEnding and EditEnded are then raised.
        /// </summary>
        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            var box = editingElement as TextBox;
            var expression = box == null ? null : box.GetBindingExpression(TextBox.TextProperty);
            if (expression != null)
            {
                expression.UpdateSource();
                if (expression.HasError)
                    return false;
            }
            var host = DataGridControl.Ancestor<DataGridCell>(editingElement);
            if (host != null)
            {
                // EditEnding and EditEnded are raised only after the commit, later on the
                // dispatcher and on the new cell, so EditEnding cannot stop the edit; in the Xceed
                // grid EditEnding comes before the edit has ended.
                host.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var cell = host.Content as Cell;
                    if (cell != null)
                    {
                        cell.RaiseEvent(new RoutedEventArgs(Cell.EditEndingEvent, cell));
                        cell.RaiseEvent(new RoutedEventArgs(Cell.EditEndedEvent, cell));
                    }
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            }
            return base.CommitCellEdit(editingElement);
        }

        private class CellRuleAdapter : ValidationRule
        {
            private readonly CellValidationRule _rule;

            public CellRuleAdapter(CellValidationRule rule)
            {
                _rule = rule;
            }

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return _rule.Validate(value, cultureInfo, new CellValidationContext());
            }
        }
    }

    /// <summary>The content of one grid cell.</summary>
    public class Cell : ContentControl
    {
        public string FieldName { get; set; }

        public Column ParentColumn { get; internal set; }

        public Row ParentRow
        {
            get { return DataGridControl.Ancestor<Row>(this); }
        }

        public static readonly RoutedEvent EditBeginningEvent = EventManager.RegisterRoutedEvent(
            "EditBeginning", RoutingStrategy.Bubble, typeof(CancelRoutedEventHandler), typeof(Cell));

        public static readonly RoutedEvent EditEndingEvent = EventManager.RegisterRoutedEvent(
            "EditEnding", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Cell));

        public static readonly RoutedEvent EditEndedEvent = EventManager.RegisterRoutedEvent(
            "EditEnded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Cell));

        public static readonly RoutedEvent ValidationErrorChangingEvent = EventManager.RegisterRoutedEvent(
            "ValidationErrorChanging", RoutingStrategy.Bubble, typeof(CellValidationErrorRoutedEventHandler), typeof(Cell));

        public event CancelRoutedEventHandler EditBeginning
        {
            add { AddHandler(EditBeginningEvent, value); }
            remove { RemoveHandler(EditBeginningEvent, value); }
        }

        public event RoutedEventHandler EditEnding
        {
            add { AddHandler(EditEndingEvent, value); }
            remove { RemoveHandler(EditEndingEvent, value); }
        }

        public event RoutedEventHandler EditEnded
        {
            add { AddHandler(EditEndedEvent, value); }
            remove { RemoveHandler(EditEndedEvent, value); }
        }

        public event CellValidationErrorRoutedEventHandler ValidationErrorChanging
        {
            add { AddHandler(ValidationErrorChangingEvent, value); }
            remove { RemoveHandler(ValidationErrorChangingEvent, value); }
        }

        /// <summary>The grid cell this content is shown in.</summary>
        private DataGridCell HostCell
        {
            get { return DataGridControl.Ancestor<DataGridCell>(this); }
        }

        public bool IsBeingEdited
        {
            get { return HostCell != null && HostCell.IsEditing; }
        }

        /// <summary>
        /// Same as IsBeingEdited here; in the Xceed grid an editor can also be shown outside
        /// editing, under the column's editor display conditions.
        /// </summary>
        public bool IsCellEditorDisplayed
        {
            get { return IsBeingEdited; }
        }

        public bool HasValidationError
        {
            get { return Validation.GetHasError(this) || (HostCell != null && Validation.GetHasError(HostCell)); }
        }

        /// <summary>Starts editing this cell unless an EditBeginning handler cancels it or the cell is read-only.</summary>
        public void BeginEdit()
        {
            var args = new CancelRoutedEventArgs(EditBeginningEvent, this);
            RaiseEvent(args);
            var host = HostCell;
            var grid = DataGridControl.Ancestor<System.Windows.Controls.DataGrid>(this);
            if (args.Cancel || host == null || grid == null || host.IsReadOnly)
                return;
            grid.CurrentCell = new DataGridCellInfo(host);
            grid.BeginEdit();
        }

        /// <summary>Commits the edit of the grid's current cell.</summary>
        public void EndEdit()
        {
            var grid = DataGridControl.Ancestor<System.Windows.Controls.DataGrid>(this);
            if (grid != null)
                grid.CommitEdit(DataGridEditingUnit.Cell, true);
        }
    }

    public class DataCell : Cell
    {
    }

    /// <summary>A row's cells in column order, also found by field name.</summary>
    public class CellCollection : Collection<Cell>
    {
        public Cell this[string fieldName]
        {
            get { return this.FirstOrDefault(c => c.FieldName == fieldName); }
        }
    }

    public class Row : DataGridRow
    {
        /// <summary>Commits the edit of this row.</summary>
        public void EndEdit()
        {
            var grid = DataGridControl.Ancestor<System.Windows.Controls.DataGrid>(this);
            if (grid != null)
                grid.CommitEdit(DataGridEditingUnit.Row, true);
        }

        /// <summary>The shown cells of this row, read afresh on each access.</summary>
        public CellCollection Cells
        {
            get
            {
                var cells = new CellCollection();
                var grid = DataGridControl.Ancestor<System.Windows.Controls.DataGrid>(this);
                if (grid != null)
                {
                    foreach (var column in grid.Columns.OrderBy(c => c.DisplayIndex))
                    {
                        var cell = column.GetCellContent(this) as Cell;
                        if (cell != null)
                            cells.Add(cell);
                    }
                }
                return cells;
            }
        }
    }

    public class DataRow : Row
    {
    }

    /// <summary>The header at the left of a row.</summary>
    public class RowSelector : System.Windows.Controls.Primitives.DataGridRowHeader
    {
        public Type RowType
        {
            get
            {
                var row = DataGridControl.Ancestor<DataGridRow>(this);
                return row == null ? null : row.GetType();
            }
        }
    }

    /// <summary>A footer row: its cells are laid out side by side, each as wide as its column.</summary>
    public class StatRow : StackPanel
    {
        public StatRow()
        {
            Orientation = Orientation.Horizontal;
        }
    }

    public class StatCell : Cell
    {
        public StatCell()
        {
            Loaded += (s, e) =>
            {
                var grid = DataGridControl.Ancestor<DataGridControl>(this);
                var column = grid == null ? null : grid.Columns.FirstOrDefault(c => c.FieldName == FieldName);
                if (column != null)
                    SetBinding(WidthProperty, new Binding("ActualWidth") { Source = column });
            };
        }
    }
}
