/*
 * Describes the liabilities side of the balance as balance codes with row labels, grouped by
 * section, and turns them into a table through TableHelpers.CalculateWeight and
 * TableHelpers.BuildTable. GetCodes picks either one flat group or three sections headed by their
 * subtotal codes. ToJsonTable pairs that choice with the list of subtotal codes passed to
 * CalculateWeight.
 */
using FaSettings;
using System.Collections.Generic;

namespace GALRIRIX.ReportGeneration.Domain
{
	public class PassTable : IJsonTableSource
	{
		/// <summary>
		/// This instance field initializer runs when an instance is constructed, after the static
		/// fields below are set, so it reads 1300 and 1700 rather than zero even though those
		/// fields are declared later.
		/// </summary>
		private KeyValuePair<int, string>[] codesOfSimplified = 
		{
			TableHelper.GetCodeAndNameOfSimplifiedPair(itogCapitalAndReserves),
            TableHelper.GetCodeAndNameOfSimplifiedPair(1410),
            TableHelper.GetCodeAndNameOfSimplifiedPair(1450),			
            TableHelper.GetCodeAndNameOfSimplifiedPair(1510),
            TableHelper.GetCodeAndNameOfSimplifiedPair(1520),
			TableHelper.GetCodeAndNameOfSimplifiedPair(1550),
            TableHelper.GetCodeAndNameOfSimplifiedPair(itog),
        };

		/// <summary>
		/// Subtotal codes: 1700 closes the table, and 1300, 1400 and 1500 head the capital,
		/// long-term and short-term sections.
		/// </summary>
		private static int itog = 1700;
		private static int itogCapitalAndReserves = 1300;
		private static int itogLongTermLiabilities = 1400;
		private static int itogShortTermLiabilities = 1500;
		private static PassTable _instance = null;

		public static PassTable Instance => _instance ?? (_instance = new PassTable());

		private IEnumerable<KeyValuePair<int, string>>[] GetCodes(bool IsSimplified)
		{
			if (IsSimplified)
			{
				return new IEnumerable<KeyValuePair<int, string>>[]
				{
					codesOfSimplified
				};
			}
			else
			{
				// Each section starts with its subtotal code under a bold RTF label, followed by
				// its line codes; the last section also ends with 1700.
				IEnumerable<KeyValuePair<int, string>>
					FirstPart = new KeyValuePair<int, string>[]
					 {
						 //1300
						 new KeyValuePair<int, string>(itogCapitalAndReserves, @"\bКапитал и резервы\b0"),
						 TableHelper.GetCodeAndNameOfFullPair(1310),
						 TableHelper.GetCodeAndNameOfFullPair(1320),
						 TableHelper.GetCodeAndNameOfFullPair(1340),
						 TableHelper.GetCodeAndNameOfFullPair(1350),
						 TableHelper.GetCodeAndNameOfFullPair(1360),
						 TableHelper.GetCodeAndNameOfFullPair(1370)
					 },
					SecondPart = new KeyValuePair<int, string>[]
					{
						//1400
						new KeyValuePair<int, string>(itogLongTermLiabilities, @"\bДолгосрочные обязательства\b0"),
						TableHelper.GetCodeAndNameOfFullPair(1410),
						TableHelper.GetCodeAndNameOfFullPair(1420),
						TableHelper.GetCodeAndNameOfFullPair(1430),
						TableHelper.GetCodeAndNameOfFullPair(1450)
					},
					ThierdPart = new KeyValuePair<int, string>[]
					{
						//1500
						new KeyValuePair<int, string>(itogShortTermLiabilities, @"\bКраткосрочные обязательства\b0"),
						TableHelper.GetCodeAndNameOfFullPair(1510),
						TableHelper.GetCodeAndNameOfFullPair(1520),
						TableHelper.GetCodeAndNameOfFullPair(1530),
						TableHelper.GetCodeAndNameOfFullPair(1540),
						TableHelper.GetCodeAndNameOfFullPair(1550),
                        TableHelper.GetCodeAndNameOfFullPair(itog)
                    };
				return new IEnumerable<KeyValuePair<int,string>>[]{ FirstPart, SecondPart, ThierdPart};
			}
		}

		public JsonTable ToJsonTable(IList<PrimaryBalanse> balances, TableOfBalance props, bool IsSimplified)
		{
			// The simplified list holds 1700, 1400 and 1500; the detailed list adds 1300.
			var indicesWeight = IsSimplified
				? new[] { itog, itogLongTermLiabilities, itogShortTermLiabilities }
				: new[] { itog, itogCapitalAndReserves, itogLongTermLiabilities, itogShortTermLiabilities };

			// IsSimplified chooses the code set, independently of props.TypeTable, which chooses
			// the layout: Simplified follows props, Detailed is horizontal with Дата and Значение
			// headers, and other types return null.
			switch (props.TypeTable)
			{
				case TypeTable.Simplified:
					var jsonTable = TableHelpers.BuildTable(TableHelpers.CalculateWeight(GetCodes(IsSimplified), balances, indicesWeight), props);
					return jsonTable;
				case TypeTable.Detailed:
					return TableHelpers.BuildTable(TableHelpers.CalculateWeight(GetCodes(IsSimplified), balances, indicesWeight), new[] { "Дата", "Значение" }, "horizontal");
			}
			return null;
		}
	}
}
