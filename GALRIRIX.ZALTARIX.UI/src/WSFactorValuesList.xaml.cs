/*
 * Grid state that shows the factor values of one period, found by the id in its FValuesListArgs.
 * LoadData loads the period, builds the column layout and works out the ids of the neighbouring
 * periods for back and forward navigation. It then fills the data source, the title and the period
 * list. The column layout places the selected period beside up to two neighbours, depending on
 * whether it is the analysis's first, last or a middle period. Period must be set before any of
 * this, because the analysis, the unit and the column titles all derive from it.
 */
using System;
using System.Collections.Generic;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// State for PresentationModel with id = FactorValuesList
	/// </summary>
	[LogicalStateMetadataAttribute("FactorValuesList")]
	public class SFactorValuesList : SGridBase
	{
		private CPeriod _Period;
		/// <summary>
		/// Current period
		/// </summary>
		public CPeriod Period
		{
			get { return _Period; }
			set
			{
				_Period = value;
				OnPropertyChanged("Period");
			}
		}

		private IEnumerable<CPeriod> _AllPeriods;
		/// <summary>
		/// All periods
		/// </summary>
		public IEnumerable<CPeriod> AllPeriods
		{
			get { return _AllPeriods; }
			set 
			{
				_AllPeriods = value;
				OnPropertyChanged("AllPeriods");
			}
		}

		/// <summary>
		/// Null until Period is set. LoadData and FillConfigGrid use it without a check, so they
		/// rely on Period having been loaded.
		/// </summary>
		private CFinAnalysis _fin { get
		{
			return Period != null ? Period.FinAnalysis : null;
		} }

		/// <summary>
		/// Input for page
		/// </summary>
		public FValuesListArgs MyArgs
		{
			// The as cast yields null for arguments of another type, and LoadData then does
			// nothing.
			get { return Arguments != null ? Arguments as FValuesListArgs : null; }
		}

		private Guid _prevID;
		/// <summary>
		/// Previous ID
		/// </summary>
		public Guid PrevID
		{
			get { return _prevID; }
			set
			{
				_prevID = value;
				OnPropertyChanged("PrevID");
			}
		}

		private Guid _nextID;
		/// <summary>
		/// Next ID
		/// </summary>
		public Guid NextID
		{
			get { return _nextID; }
			set
			{
				_nextID = value;
				OnPropertyChanged("NextID");
			}
		}

		static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(SFactorValuesList));

		/// <summary>
		/// data
		/// </summary>
		protected IEnumerable<CFactorValue> _dataSource;
		/// <summary>
		/// data
		/// </summary>
		public IEnumerable<CFactorValue> DataSource
		{
			get { return _dataSource; }
			set
			{
				_dataSource = value;
				OnPropertyChanged("DataSource");
			}
		}

		private ConfigGrid _gridConfig;
		/// <summary>
		/// Interface for configurable grids
		/// </summary>
		public ConfigGrid GridConfig
		{
			// Stays null until FillConfigGrid runs; the constructor fills GridInfo, not this.
			get { return _gridConfig; }
		}

		/// <summary>
		/// Единица измерения
		/// </summary>
		public FactorUnits FactorUnit
		{
			get
			{
				// Falls back to rubles while no period is loaded.
				return Period != null ? Period.Unit : FactorUnits.RUR;
			}
		}

		/// <summary>
		/// Единица измерения (строковый вариант)
		/// </summary>
		public string FactorUnitStr
		{
			get { return Formatters.FormatEnum(FactorUnit); }
		}

		/// <summary>
		/// Точность
		/// </summary>
		public int Precision
		{
			// The unit is rubles or thousands of rubles (FactorUnits has no percent unit): 4 decimals.
			get { return 4; }
		}

		/// <summary>
		/// ID Финанализа
		/// </summary>
		public Guid FinAnalysisId 
		{
			// Unlike the properties above, this one has no null guard, so Period must be loaded
			// first.
			get { return Period.FinAnalysis.Id; } 
		}

		/// <summary>
		/// Инициализация
		/// </summary>
		public SFactorValuesList()
		{
			GridInfo = new ConfigGrid(
				new List<ColumnInfo> { PFactorValues.INFONAME_COLUMN,
					PFactorValues.SHORTCODE_COLUMN},
				PFactorValues.INFONAME_COLUMN);
		}

		/// <summary>
		/// Load data
		/// </summary>
		protected override void LoadData()
		{
			if (MyArgs != null)
			{
				Period = Home.Instance.PeriodFacade.GetById<CPeriod>(MyArgs.PeriodId);
				if (Period == null)
				{
					throw new ObjectNotFoundException(string.Format("Period with id: '{0}' not found", MyArgs.PeriodId));
				}
			
				FillConfigGrid();
				// There is no next id when no later period exists or when it falls after the
				// analysis end date; Guid.Empty marks the end of navigation.
				NextID = Period.Next == null
                         || _fin.EndDate < Period.Next.Date ? Guid.Empty : Period.Next.Id;
                // Mirrors the next-period rule, using the analysis start date.
                PrevID = Period.Prev == null
                         || _fin.StartDate > Period.Prev.Date ? Guid.Empty : Period.Prev.Id;
                
				DataSource = Period.SortedValues;
				Title = string.Format("Показатели деятельности за {0} ({1})",
					Period.Date.ToShortDateString(), FactorUnitStr);
				AllPeriods = _fin.Periods;
			}
		}

		/// <summary>
		/// Fill config grid
		/// </summary>
		private void FillConfigGrid()
		{
			if (Period == null) return;
			List<ColumnInfo> columns = new List<ColumnInfo> { PFactorValues.INFONAME_COLUMN,
					PFactorValues.SHORTCODE_COLUMN};
			
			// These column objects are reached through PFactorValues, and each call overwrites
			// their titles and column types for the current period.
			PFactorValues.VALUE_COLUMN.Title = Period.ShortDate;

			// установка формата ячейки 
			PFactorValues.VALUE_COLUMN.ColumnType = ColumnTypes.Decimal;
			PFactorValues.NEXTVALUE_COLUMN.ColumnType = PFactorValues.VALUE_COLUMN.ColumnType;
			PFactorValues.NEXTNEXTVALUE_COLUMN.ColumnType = PFactorValues.VALUE_COLUMN.ColumnType;
			PFactorValues.PREVVALUE_COLUMN.ColumnType = PFactorValues.VALUE_COLUMN.ColumnType;
			PFactorValues.PREVPREVVALUE_COLUMN.ColumnType = PFactorValues.VALUE_COLUMN.ColumnType;

            // For the first period the columns are current, validity, then up to two following
            // periods. For the last period they are up to two previous periods, then current and
            // validity. Otherwise there is one period on each side. For example, with four periods
            // in the analysis and the first one selected, the columns are name, code, first,
            // validity, second and third.
            if (_fin.IsPeriodFirst(Period))
			{
                columns.Add(PFactorValues.VALUE_COLUMN);
                columns.Add(PFactorValues.VALID_COLUMN);
                if (Period.Next != null)
                {
                    PFactorValues.NEXTVALUE_COLUMN.Title = Period.Next.ShortDate;
                    columns.Add(PFactorValues.NEXTVALUE_COLUMN);
                }
                // The second following period is added only when it exists and the next period
                // isn't the analysis's last.
                if (Period.Next != null && Period.Next.Next != null && !_fin.IsPeriodLast(Period.Next))
                {
                    PFactorValues.NEXTNEXTVALUE_COLUMN.Title = Period.Next.Next.ShortDate;
                    columns.Add(PFactorValues.NEXTNEXTVALUE_COLUMN);
                }
			}
            else
            {
               
                if (_fin.IsPeriodLast(Period))
                {
					// Mirrors the rule above: the period two back is added only when it exists and
					// the previous period isn't the analysis's first.
					if (Period.Prev != null && Period.Prev.Prev != null && !_fin.IsPeriodFirst(Period.Prev))
					{
						PFactorValues.PREVPREVVALUE_COLUMN.Title = Period.Prev.Prev.ShortDate;
						columns.Add(PFactorValues.PREVPREVVALUE_COLUMN);
					}

					if (Period.Prev != null)
					{
						PFactorValues.PREVVALUE_COLUMN.Title = Period.Prev.ShortDate;
						columns.Add(PFactorValues.PREVVALUE_COLUMN);
					}
	                columns.Add(PFactorValues.VALUE_COLUMN);
	                columns.Add(PFactorValues.VALID_COLUMN);
                }
                else
                {
                    if (Period.Prev != null)
                    {
                        PFactorValues.PREVVALUE_COLUMN.Title = Period.Prev.ShortDate;
                        columns.Add(PFactorValues.PREVVALUE_COLUMN);
					}
                    columns.Add(PFactorValues.VALUE_COLUMN);
                    columns.Add(PFactorValues.VALID_COLUMN);
                    if (Period.Next != null)
                    {
                        PFactorValues.NEXTVALUE_COLUMN.Title = Period.Next.ShortDate;
                        columns.Add(PFactorValues.NEXTVALUE_COLUMN);
                    }
                }
            }

			const string name = "PFactorValues";
			// The row groups depend on whether the debtor's balance option is full.
			_gridConfig = new ConfigGrid(columns, PFactorValues.GetGroups(Period.FinAnalysis.Deptor.BalanceOption.IsFullBalance)) { Name = name };
		}
	}
}
