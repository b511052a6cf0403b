/*
 * Builds the liabilities table for a report from primary balance rows. Each line item is fetched
 * by one balance code through TableHelpers.GetBalancesByCodes. Two reserve codes are merged into
 * one row, and a grand total is summed from all rows. The labelled rows then go to
 * TableHelpers.BuildTable, whose overload depends on props.TypeTable. Callers share one instance
 * through Instance.
 */
using FaSettings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRIRIX.ReportGeneration.Domain
{
	public class AccountPayableTable : IJsonTableSource
	{
		private static AccountPayableTable _instance;
		/// <summary>
		/// Created on first access and reused on later calls.
		/// </summary>
		public static AccountPayableTable Instance => _instance ?? (_instance = new AccountPayableTable());
		public JsonTable ToJsonTable(IList<PrimaryBalanse> primaryBalances, TableOfBalance props, bool IsSimplified)
		{
			// Maps each row label to the per-date amounts for that row; labels wrapped in \b and
			// \b0 are RTF bold markers for section headings.
			var table = new Dictionary<string, IDictionary<DateTime, decimal>>();
			//Долгосрочные обязательства
			var longTermLiabilities = TableHelpers.GetBalancesByCodes<decimal>(
				new[]
				{
					new KeyValuePair<int, string>(1410, string.Empty)
				}, primaryBalances);
			//Прочие обязательства
			var otherLiabilities = TableHelpers.GetBalancesByCodes<decimal>(
				new[]
				{//Прочие долгосрочные обязательства
					new KeyValuePair<int, string>(1450, string.Empty)//Долгосрочные обязательства
				}, primaryBalances);
			//Краткосрочные обязательства
			var sortTermLiabilities = TableHelpers.GetBalancesByCodes<decimal>(
				new[]
				{
					new KeyValuePair<int, string>(1510, string.Empty)//заемные средства
                },
				primaryBalances);	

			//Кредиторская задолженность
			var creditorIndeptness = TableHelpers.GetBalancesByCodes<decimal>(
				new[]
				{
					new KeyValuePair<int, string>(1520, string.Empty)
				}, primaryBalances);
			//Доходы будущих периодов
			var futurePeriodEarnings = TableHelpers.GetBalancesByCodes<decimal>(
				new[]
				{
					new KeyValuePair<int, string>(1530, string.Empty)
				}, primaryBalances);
			//Прочие краткосрочные обязательства
			var otherShortTerm = TableHelpers.GetBalancesByCodes<decimal>(
				new[]
				{
					new KeyValuePair<int, string>(1550, string.Empty)
				}, primaryBalances);
			//Резервы предстоящих периодов
			var reservePeriod = TableHelpers.GetBalancesByCodes<decimal>(
				new[]
				{
					new KeyValuePair<int, string>(1540, string.Empty)
				}, primaryBalances);

			//Резервы по сомнительным долгам
			var doubtfulSecurityReservy = TableHelpers.GetBalancesByCodes<decimal>(
				new[]
				{//Долгосрочные обязательства
					new KeyValuePair<int, string>(1430, string.Empty)
				}, primaryBalances);

			// The reserves row combines code 1540 with code 1430, so the row labelled as reserves
			// for coming periods shows both series rather than 1540 alone. Each lookup passes a
			// single code and only its first returned entry is used; an empty result makes
			// ElementAt(0) throw.
			var reservesTotal = TableHelpers.SumPeriods(new[]
			{
				reservePeriod.ElementAt(0).Value, doubtfulSecurityReservy.ElementAt(0).Value
			});
			// The total takes the reserves through reservesTotal, so 1540 and 1430 each enter it
			// once, while codes 1410, 1450, 1510, 1520, 1530 and 1550 are added directly.
			var total = TableHelpers.SumPeriods(new[]
			{
				longTermLiabilities.ElementAt(0).Value, otherLiabilities.ElementAt(0).Value, sortTermLiabilities.ElementAt(0).Value, creditorIndeptness.ElementAt(0).Value, futurePeriodEarnings.ElementAt(0).Value, otherShortTerm.ElementAt(0).Value,
			reservesTotal});
			table.Add(@"\bДолгосрочные обязательства\b0", longTermLiabilities.First().Value);
			table.Add("Прочие обязательства", otherLiabilities.First().Value);
			table.Add(@"\bКраткосрочные обязательства\b0", sortTermLiabilities.First().Value);
			table.Add("Кредиторская задолженность", creditorIndeptness.First().Value);
			table.Add("Доходы будущих периодов", futurePeriodEarnings.First().Value);
			table.Add("Резервы предстоящих периодов", reservesTotal);
			table.Add("Прочие краткосрочные обязательства", otherShortTerm.First().Value);
			table.Add(@"\bВСЕГО\b0", total);
			// Simplified uses the layout given in props; Detailed builds a horizontal table with
			// Дата and Значение headers; any other table type returns null.
			switch (props.TypeTable)
			{
				case TypeTable.Simplified:
					return TableHelpers.BuildTable(table.Select(row => new TableHelpers.BuildTableData<decimal>(row.Key, row.Value)).ToList(), props);
				case TypeTable.Detailed:
					return TableHelpers.BuildTable(table.Select(row => new TableHelpers.BuildTableData<decimal>(row.Key, row.Value)).ToList(), new[] { "Дата", "Значение" }, "horizontal");
			}
			return null;
		}
	}
}
