/*
 * Supplies date-keyed value sequences and latest-period figures for four liquidity and solvency
 * indicators, taken from a sequence of periods. The series properties hand the whole sequence and
 * a per-indicator selector to SDeliberateBankruptcy.GetCollectionByFactor, while the _current and
 * _title properties read only the last period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
	public class SMeatOfCompany : SBaseState
	{
		IEnumerable<CPeriod> _periods;
		public SMeatOfCompany(IEnumerable<CPeriod> periods)
		{
			_periods = periods;
		}

		CPeriod _LastPeriod;

		/// <summary>
		/// The last element is looked up on first use and cached. An empty sequence makes Last()
		/// throw InvalidOperationException, so every _current and _title property needs at least
		/// one period.
		/// </summary>
		private CPeriod LastPeriod { get { return _LastPeriod ?? (_LastPeriod = _periods.Last()); } }

		public IEnumerable<KeyValuePair<DateTime, decimal>> КАбЛ_periods
		{
			get { return SDeliberateBankruptcy.GetCollectionByFactor(_periods, p => p.КАбЛ); }
		}

		public IEnumerable<KeyValuePair<DateTime, decimal>> КТЛ_periods
		{
			get { return SDeliberateBankruptcy.GetCollectionByFactor(_periods, p => p.КТЛ); }
		}

		public IEnumerable<KeyValuePair<DateTime, decimal>> ПООДеА_periods
		{
			get { return SDeliberateBankruptcy.GetCollectionByFactor(_periods, p => p.ПООДеА); }
		}

		public IEnumerable<KeyValuePair<DateTime, decimal>> СПпТО_periods
		{
			get { return SDeliberateBankruptcy.GetCollectionByFactor(_periods, p => p.СПпТО); }
		}

		public decimal ЛА_current { get { return LastPeriod.ЛА; } }
		public decimal КАбЛ_current { get { return LastPeriod.КАбЛ; } }
		public decimal КТЛ_current { get { return LastPeriod.КТЛ; } }
		public decimal ПООДеА_current { get { return LastPeriod.ПООДеА; } }
		public decimal СПпТО_current { get { return LastPeriod.СПпТО; } }

		/// <summary>
		/// F2 rounds to two decimals in the current culture, so 0.4567 shows as 0.46.
		/// </summary>
		public string КАбЛ_title { get { return string.Format("Коэффициент абсолютной ликвидности: {0:F2}", КАбЛ_current); } }
		public string КТЛ_title { get { return string.Format("Коэффициент текущей ликвидности: {0:F2}", LastPeriod.КТЛ); } }
		public string ПООДеА_title { get { return string.Format("Показатель обеспеченности обязательств Должника его активами: {0:F2}", LastPeriod.ПООДеА); } }
		public string СПпТО_title { get { return string.Format("Степень платежеспособности по текущим обязательствам: {0:F2}", LastPeriod.СПпТО); } }
	}
}
