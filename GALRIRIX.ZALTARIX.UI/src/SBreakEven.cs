/*
 * Builds break-even chart series from a set of periods and words a conclusion from them. The first
 * read of any series property runs FillBreakEvenGraph under a lock, which extrapolates all six
 * series plus matching date and label lists. Later reads return the cached results. Conclusion
 * finds the first date where revenue covers costs and puts Units in its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.ReportGeneration.Math;

namespace GALRIRIX.ZALTARIX.UI
{
	public class SBreakEven
	{
		public int Interval { get; private set; }
		public string IntervalType { get; private set; }
		public string Units { get; private set; }

		private IEnumerable<CPeriod> _periods;
		private FinAnalysisSteps _step;

		public SBreakEven(IEnumerable<CPeriod> periods, FinAnalysisSteps step, int interval, string intervalType, string units)
		{
			_periods = periods;
			_step = step;
			Interval = interval;
			IntervalType = intervalType;
			Units = units;
		}

		/// <summary>
		/// Guards FillBreakEvenGraph so concurrent first reads do not build the series lists at the
		/// same time.
		/// </summary>
		private object lockObj = new object();

		#region [private fields and methods]
		private IEnumerable<KeyValuePair<DateTime, decimal>> _Revenue;
		private IEnumerable<KeyValuePair<DateTime, decimal>> _VariableCosts;
		private IEnumerable<KeyValuePair<DateTime, decimal>> _FixedCosts;
		private IEnumerable<KeyValuePair<DateTime, decimal>> _Costs;
		private IEnumerable<KeyValuePair<DateTime, decimal>> _BreakEven;
		private IEnumerable<KeyValuePair<DateTime, decimal>> _FactorOfSafety;
		private List<DateTime> _DatePeriods;
		private List<string> _TitlePeriods;

		/// <summary>
		/// Fills all eight cached fields in one pass, so whichever getter first finds its own field
		/// null builds them all.
		/// </summary>
		private void FillBreakEvenGraph()
		{
			lock (lockObj)
			{
				// ExtrapolationFA forecasts by years for a yearly step (its stepIsYear), by quarters
				// otherwise.
				bool isForecast = _step == FinAnalysisSteps.Year;

				_Revenue = ExtrapolationFA.GetGraph(_periods.Select(period => new KeyValuePair<DateTime, decimal>(period.Date, period.В)), isForecast);
				_VariableCosts = ExtrapolationFA.GetGraph(_periods.Select(period => new KeyValuePair<DateTime, decimal>(period.Date, period.Зпер)), isForecast);
				_FixedCosts = ExtrapolationFA.GetGraph(_periods.Select(period => new KeyValuePair<DateTime, decimal>(period.Date, period.Зпост)), isForecast);
				_Costs = ExtrapolationFA.GetGraph(_periods.Select(period => new KeyValuePair<DateTime, decimal>(period.Date, period.Зсумм)), isForecast);
				_BreakEven = ExtrapolationFA.GetGraph(_periods.Select(period => new KeyValuePair<DateTime, decimal>(period.Date, period.ТБД)), isForecast);
				_FactorOfSafety = ExtrapolationFA.GetGraph(_periods.Select(period => new KeyValuePair<DateTime, decimal>(period.Date, period.ЗПД)), isForecast);

				// Needs at least one period, because Last() throws on an empty sequence.
				var last = _periods.Last();

				_DatePeriods = new List<DateTime>();
				_TitlePeriods = new List<string>();
				// Dates and labels follow Revenue point for point. Only the point dated like the
				// last input period is labelled as the current period; every other point is
				// labelled as forecast.
				foreach (var kvp in _Revenue)
				{
					_DatePeriods.Add(kvp.Key);

					_TitlePeriods.Add(last.Date == kvp.Key ? "тек. период" : "прогноз");
				}
			}
		}
		#endregion

		#region [public properties]
		public IEnumerable<KeyValuePair<DateTime, decimal>> Revenue
		{
			get
			{
				if (_Revenue == null)
				{
					FillBreakEvenGraph();
				}
				return _Revenue;
			}
		}
		public IEnumerable<KeyValuePair<DateTime, decimal>> VariableCosts
		{
			get
			{
				if (_VariableCosts == null)
				{
					FillBreakEvenGraph();
				}
				return _VariableCosts;
			}
		}
		public IEnumerable<KeyValuePair<DateTime, decimal>> FixedCosts
		{
			get
			{
				if (_FixedCosts == null)
				{
					FillBreakEvenGraph();
				}
				return _FixedCosts;
			}
		}
		public IEnumerable<KeyValuePair<DateTime, decimal>> Costs
		{
			get
			{
				if (_Costs == null)
				{
					FillBreakEvenGraph();
				}
				return _Costs;
			}
		}
		public IEnumerable<KeyValuePair<DateTime, decimal>> BreakEven
		{
			get
			{
				if (_BreakEven == null)
				{
					FillBreakEvenGraph();
				}
				return _BreakEven;
			}
		}
		public IEnumerable<KeyValuePair<DateTime, decimal>> FactorOfSafety
		{
			get
			{
				if (_FactorOfSafety == null)
				{
					FillBreakEvenGraph();
				}
				return _FactorOfSafety;
			}
		}

		public IEnumerable<DateTime> DatePeriods
		{
			get
			{
				if (_DatePeriods == null)
				{
					FillBreakEvenGraph();
				}
				return _DatePeriods;
			}
		}

		public IEnumerable<string> TitlePeriods
		{
			get
			{
				if (_TitlePeriods == null)
				{
					FillBreakEvenGraph();
				}
				return _TitlePeriods;
			}
		}
		#endregion

		#region [conclusions]
		/// <summary>
		/// Equal values give the break-even wording. Otherwise the excess revenue - costs is
		/// rounded to 2 decimals, so 95.456 against 90 reads 5.46.
		/// </summary>
		private static string GetConclusionPositiveBreakEven(DateTime date, decimal revenue, decimal costs, String units)
		{
			if (revenue == costs)
			{
				return string.Format("К {0} предприятие может достигнуть точки безубыточности", date.ToString("dd MMMM yyyy г."));
			}
			return string.Format("К {0} выручка предприятия может превысить суммарные затраты на {1} {2}", date.ToString("dd MMMM yyyy г."), Math.Round(revenue - costs, 2), units);
		}
		#endregion

		#region [delegate implementation]
		/// <summary>
		/// Walks costs in order and returns on the first date whose revenue is at least the cost; a
		/// cost date missing from revenue compares against a default value of 0. Example: costs Jan
		/// 100, Feb 90 with revenue Jan 80, Feb 95 stop at Feb, reporting an excess of 5 units. If
		/// no date qualifies, the fixed no-break-even text is returned.
		/// </summary>
		public static string GetConclusion(IEnumerable<KeyValuePair<DateTime, decimal>> costs, IEnumerable<KeyValuePair<DateTime, decimal>> revenue, string units)
		{
			foreach (var costsByPeriod in costs)
			{
				var revenueByPeriod = revenue.FirstOrDefault(pair => pair.Key == costsByPeriod.Key);

				if (revenueByPeriod.Value >= costsByPeriod.Value)
				{
					return GetConclusionPositiveBreakEven(costsByPeriod.Key, revenueByPeriod.Value, costsByPeriod.Value, units);
				}
			}

			return string.Format("В ближайшее время предприятие не сможет достигнуть точки безубыточности.");
		}

		/// <summary>
		/// Recomputed on every read, and the first read also triggers the series build.
		/// </summary>
		public string Conclusion
		{
			get
			{
				return GetConclusion(Costs, Revenue, Units);
			}
		}
		#endregion
	}
}
