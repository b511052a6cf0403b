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
            var binding = new Binding(FieldName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus };
            foreach (var rule in CellValidationRules)
                binding.ValidationRules.Add(new CellRuleAdapter(rule));
            var box = new TextBox();
            box.SetBinding(TextBox.TextProperty, binding);
            return box;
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
