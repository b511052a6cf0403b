/*
 * A page listing all organisations, built on the PParties setup, with SDeptors as its state. Its
 * own grid configuration uses seven columns whose widths are percentages. On each resize they are
 * turned into actual widths from the grid width. The constructor runs the PParties Init on the
 * grid, sets the window title and subscribes the resize handler. It also routes mouse-wheel
 * movement over the grid to the enclosing ScrollViewer, so the page scrolls as a whole.
 */
using System;
using System.Collections;
using System.Windows;
using Xceed.Wpf.DataGrid;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using GALRIRIX.ZALTARIX.UI;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    public partial class PDeptors : PParties
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof (PDeptors));

		/// <summary>
		/// Filled on the first read of GridConfig and reused afterwards.
		/// </summary>
		private ConfigGrid _GridConfig;

        /// <summary>
        /// Width values here are percentages of the grid width, applied in OnResizeColumns.
        /// </summary>
        ColumnInfo NameColumn = new ColumnInfo("Name", "Наименование", 30);
        ColumnInfo RegAddressCityColumn = new ColumnInfo("RegAddressCity", "Населенный пункт", 15);
        ColumnInfo ZKPOColumn = new ColumnInfo("ZKPO", "ОКПО", 10);
        ColumnInfo OkvedColumn = new ColumnInfo("Okved", "ОКВЭД", 5);
        ColumnInfo OGRNColumn = new ColumnInfo("OGRN", "ОГРН", 11);
        ColumnInfo INNColumn = new ColumnInfo("INN", "ИНН", 10);
        ColumnInfo DeptorFinDocTypeReadableColumn = new ColumnInfo("DeptorFinDocTypeReadable", "Тип баланса", 12);

        private IEnumerable<ColumnInfo> GetColumns
        {
            get
            {
                return new[]
                {
                    NameColumn, RegAddressCityColumn, ZKPOColumn, OkvedColumn, OGRNColumn, INNColumn, DeptorFinDocTypeReadableColumn
                };
            }
        }

        protected override ConfigGrid GridConfig
        {
            // Built once, so the constructor's resize subscription and the grid use the same
            // instance.
            get { return _GridConfig ?? (_GridConfig = new ConfigGrid(GetColumns)); }
        }

        protected override CmdGoCard CmdCard
        {
            get
            {
                return MainCommands.GoDeptor;
            }
        }

        public PDeptors()
        {
            InitializeComponent();

            // Needs _grid from InitializeComponent; it wires the party commands and the print and
            // clone actions onto it.
            Init(_grid);

            SetWindowTitle("F•Анализ — Финансовый анализ предприятия");

            _grid.PreviewMouseWheel += OnPreviewMouseWheel;

            GridConfig.OnResizeColumns += OnResizeColumns;
        }

        /// <summary>
        /// Each column's percentage is applied to the current width, e.g. at 1000 units Name (30)
        /// gets 300 and Okved (5) gets 50. Null columns or a non-positive width are ignored, and
        /// exceptions are logged.
        /// </summary>
        private void OnResizeColumns(double gridWidth, ColumnCollection columns)
        {
            try
            {
                Action doAction = () =>
                {
                    if (columns == null || gridWidth <= 0)
                        return;

                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == NameColumn.Name), NameColumn, gridWidth);
                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == RegAddressCityColumn.Name), RegAddressCityColumn, gridWidth);
                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == ZKPOColumn.Name), ZKPOColumn, gridWidth);
                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == OkvedColumn.Name), OkvedColumn, gridWidth);
                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == OGRNColumn.Name), OGRNColumn, gridWidth);
                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == INNColumn.Name), INNColumn, gridWidth);
                    SetWidthOfColumn(columns.FirstOrDefault(col => col.FieldName == DeptorFinDocTypeReadableColumn.Name), DeptorFinDocTypeReadableColumn, gridWidth);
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
            return (parentWidth / 100) * columnPercent;
        }

        private static void SetWidthOfColumn(Column column, ColumnInfo columnInfo, double gridWidth)
        {
            if (column == null)
                return;

            column.Width = (ColumnWidth) GetWidthByPercent(gridWidth, columnInfo.Width);
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (ScrollViewer == null)
                return;
            // A positive delta (wheel turned away from the user, e.g. 120) lowers the offset by
            // 120 and scrolls up.
            ScrollToVerticalOffset(ScrollViewer.VerticalOffset - e.Delta);
        }

        private ScrollViewer _ScrollViewer;

        private ScrollViewer ScrollViewer
        {
            get
            {
                // Cached once found; while no parent ScrollViewer exists the result is null, and
                // the search runs again on the next read.
                return _ScrollViewer ?? (_ScrollViewer = WPFParentFinder.TryFindParent<ScrollViewer>(_grid));
            }
        }

        private void ScrollToVerticalOffset(double offset)
        {
            if (ScrollViewer == null)
                return;

            try
            {
                // Invoked synchronously at Normal priority; a failure is logged and the scroll is
                // skipped.
                ScrollViewer.Dispatcher.Invoke(
                    new Action(
                        () => { ScrollViewer.ScrollToVerticalOffset(offset); }),
                        DispatcherPriority.Normal);
            }
            catch (Exception e)
            {
                _log.Error(e);
            }
        }

        protected override SBaseState CreateState()
        {
            // Supplies the state for this page, so its data comes from SDeptors.LoadData.
            return new SDeptors();
        }
    }

    public class SDeptors : SPartiesList
    {
        public override string Title
        {
            get { return "Справочник предприятий"; }
        }

        protected override void LoadData()
        {
            // The organisations come from PartyFacade; the `as` cast leaves DataSource null if the
            // result is not an IList.
            DataSource = Home.Instance.PartyFacade.GetAllOrganizations() as IList;
        }
    }
}
