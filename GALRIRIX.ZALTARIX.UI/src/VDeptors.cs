/*
 * A wizard step for choosing the debtor, backed by an SCreateFA context. When the DataContext is
 * set, the step loads that context's DeptorsState and gives it the grid configuration. The grid
 * raises a refresh once it has loaded. Moving the current row copies the selected CParty into the
 * context, or clears it, and a double-click picks that debtor and goes to the next step. The step
 * is valid for a new debtor or an existing one. Column widths are percentages of the grid width,
 * applied on resize.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using Xceed.Wpf.DataGrid;

namespace GALRIRIX.ZALTARIX.UI
{
    public class CmdDoubleClick : CmdProps
    {   
        /// <summary>
        /// Walks up from the sender to the enclosing VDeptors, records that an existing debtor was
        /// chosen, then advances the wizard.
        /// </summary>
        public override void  Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var wizard = WPFParentFinder.TryFindParent<VDeptors>(sender as DependencyObject);

            var context = (wizard.DataContext as SCreateFA);
            context.ActionDebtor = FActionDebtor.SelectExist;
            context.GoNext();
        }
    }

    public class CmdCurrentChanged : BaseCommand
    {

        /// <summary>
        /// Returns quietly when the grid is not inside a VDeptors. A current item that is not a
        /// CParty clears the debtor instead of leaving the old one in place.
        /// </summary>
        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var view = sender as VGridBase;

            var deptorsState = (view).DataContext as SDeptors;

            var wizard = WPFParentFinder.TryFindParent<VDeptors>(view);

            if (wizard == null)
                return;

            var context = (wizard.DataContext as SCreateFA);

            var item = deptorsState.CurrentItem as CParty;

            if (item == null)
            {
                context.SetDebtorToNull();
                return;
            }

         	context.Deptor = item;
        }
    }

    public partial class VDeptors : VDialog
    {
        private readonly ILog _log = LogManager.GetLogger(typeof(VDeptors));

        #region Commands

        public static CmdDoubleClick CmdDoubleClick = new CmdDoubleClick();
        public static CmdCurrentChanged CmdCurrentChanged = new CmdCurrentChanged();
        
        #endregion

        /// <summary>
        /// Valid when a new debtor is to be created or an existing one is set; a missing SCreateFA
        /// context is invalid.
        /// </summary>
        public override bool IsValid
        {
            get {
                var context = DataContext as SCreateFA;
                return context != null && (context.ActionDebtor == FActionDebtor.CreateNew || context.Deptor != null);
            }
        }

        public override bool  CanShowFinishButton
        {
            get
            {
                // This step never offers Finish; the wizard must go on to the next step.
                return false;
            }
        }

        public VDeptors()
        {
            InitializeComponent();
            // Removes the grid's add and delete commands; this step only picks from existing
            // organisations.
            RemoveUnused();

            DataContextChanged += OnDataContextChanged;
            _grid.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = sender as VGridBase;
            RefreshGrid(grid.State as SDeptors);
        }

        private void RefreshGrid(SDeptors deptorsState)
        {
            deptorsState.RaiseRefresh();
        }

        private void RemoveUnused()
        {
            _grid.RemoveAdd();
            _grid.RemoveDel();
        }

        /// <summary>
        /// The new DataContext must be an SCreateFA. Its debtor state is loaded first and then
        /// configured and attached to the grid.
        /// </summary>
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var deptor = (e.NewValue as SCreateFA).DeptorsState;
            PrepareDataContext(deptor);
            InitializeGrid(deptor);
        }

        private void PrepareDataContext(SGridBase gridBase)
        {
            gridBase.LoadData(null);
        }

        private void InitializeGrid(SGridBase gridBase)
        {
            // The configuration is put on the state before the state is handed to the grid, so the
            // grid receives it already configured.
            gridBase.GridInfo = ConfigGrid;
            _grid.State = gridBase;
        }

        /// <summary>
        /// These widths are percentages of the grid width: 40 + 20 + 40 fill the full width.
        /// </summary>
        private ColumnInfo nameColumn = new ColumnInfo("Name", "Наименование", 40);
        private ColumnInfo innColumn = new ColumnInfo("INN", "ИНН", 20);
        private ColumnInfo typeColumn = new ColumnInfo("DeptorFinDocTypeReadable", "Тип баланса", 40);

        private IEnumerable<ColumnInfo> GetColumns()
        {
            return new[]
            {
                nameColumn, innColumn, typeColumn
            };
        }

        private ConfigGrid GetConfigGrid()
        {
            var grid = new ConfigGrid(GetColumns());
            grid.OnResizeColumns += OnResizeColumns;

            return grid;
        }

        private ConfigGrid _ConfigGrid;

        private ConfigGrid ConfigGrid
        {
            // Built on first use and then reused, so the resize handler is subscribed once per
            // view.
            get { return _ConfigGrid ?? (_ConfigGrid = GetConfigGrid()); }
        }

        /// <summary>
        /// The resize work runs synchronously on the dispatcher at Loaded priority. Null columns or
        /// a width of zero or less are ignored, and any exception is logged rather than rethrown.
        /// </summary>
        private void OnResizeColumns(double gridWidth, ColumnCollection columns)
        {
            try
            {
                Action doAction = () =>
                {
                    if (columns == null || gridWidth <= 0)
                        return;

                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == nameColumn.Name), nameColumn, gridWidth);
                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == innColumn.Name), innColumn, gridWidth);
                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == typeColumn.Name), typeColumn, gridWidth);
                };
                Dispatcher.Invoke(doAction, DispatcherPriority.Loaded);
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }

        private static double GetWidthByPercent(double parentWidth, int columnPercent)
        {
            // For example, an 800-wide grid and a 40% column give 800 / 100 × 40 = 320.
            return (parentWidth / 100) * columnPercent;
        }

        private static void SetWidthOfColumn(Column column, ColumnInfo columnInfo, double gridWidth)
        {
            // A column missing from the grid is skipped rather than failing the resize.
            if (column == null)
                return;

            column.Width = (ColumnWidth)GetWidthByPercent(gridWidth, columnInfo.Width);
        }
    }
}
