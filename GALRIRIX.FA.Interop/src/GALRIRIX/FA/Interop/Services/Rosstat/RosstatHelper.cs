/*
 * Turns a record's comma-separated balance string into decimal queues keyed by four-character
 * codes, scaled by the record's unit code. NormalizeRosstatBalance builds a helper from the
 * record. NormalizeBalances pairs each value by position with a raw code from RNames, then groups
 * the values under the clean code that GetCleanCode derives. CheckFactorsUnit is a separate static
 * conversion that shares no state with the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using GALRIRIX.BLL;

namespace GALRIRIX.FA.Interop.Services.Rosstat {
	public class RosstatHelper {

		public static ILog _log = log4net.LogManager.GetLogger(typeof(RosstatHelper));

		private string _values;
		private string _edizm;
		private RNames _names;

		public RosstatHelper(string values, string edizm) {
			_values = values;
			_edizm = edizm;
			_names = new RNames();
		}

		/// <summary>
		/// Проверка единицы измерения
		/// </summary>
		/// <param name="factorUnits"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public static decimal CheckFactorsUnit(FactorUnits factorUnits, decimal value)
		{
			switch (factorUnits)
			{
				case FactorUnits.RUR_1K:
					{
						return value/ 1000;
					}
				case FactorUnits.RUR:
					{
						return value;
					}
			}
			return decimal.Zero;
		}

		/// <summary>
		/// A null record is returned as null; otherwise the same instance is changed in place and
		/// returned.
		/// </summary>
		public static BalancesByDateModel NormalizeRosstatBalance(BalancesByDateModel balancesByDates) {
			if (balancesByDates != null) {
				var normalizer = new RosstatHelper(balancesByDates.balances, balancesByDates.edizm);
				balancesByDates.balancesByCode = normalizer.NormalizeBalances();
			}
			return balancesByDates;
		}

		/// <summary>
		/// For each clean code, in first-seen order, the queue collects the values of every raw
		/// code that maps to it, in the dictionary's enumeration order.
		/// </summary>
		public Dictionary<string, Queue<decimal>> NormalizeBalances() {

			Dictionary<string, string> balancesByName = FillBalancesByName(_values);

			List<string> cleanCodes = GetCleanCodes();

			var result = new Dictionary<string, Queue<decimal>>();

			foreach (string code in cleanCodes) {
				var queue = new Queue<decimal>();
				foreach (var balanceByCode in balancesByName) {

					if (code == GetCleanCode(balanceByCode.Key)) {
						queue.Enqueue(GetValues(balanceByCode.Value));
					}
				}
				result.Add(code, queue);
			}

            return result;
        }

		/// <summary>
		/// decimal.Parse uses the current culture and throws FormatException on empty or badly
		/// formed pieces. With edizm "384", "12" becomes 12000; with "385" it becomes 12000000; any
		/// other unit code leaves the value unchanged.
		/// </summary>
		private decimal GetValues(string rawValue) {
			decimal value = decimal.Parse(rawValue);

            switch (_edizm) {
                // тыс
                case "384":
                    value = value * 1000;
					break;
                    // млн
                case "385":
                    value = value * 1000000;
					break;
                default:
                    return value;
            }

            return value;
        }

		/// <summary>
		/// Keeps characters 1 to 4, so "P11503" gives "1150"; codes shorter than five characters
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		private string GetCleanCode(string rawCode) 
		{
			return rawCode.Substring(1, 4);
		}

		/// <summary>
		/// Keeps the first occurrence of each clean code and drops later duplicates, so distinct
		/// raw codes that share the same four characters collapse into one entry.
		/// </summary>
		private List<string> GetCleanCodes() {

			var result = new List<string>();

			foreach (string rawCode in  _names.GetCodes()) {
				string cleanCode = GetCleanCode(rawCode);

				if (!result.Contains(cleanCode)) {
					result.Add(cleanCode);
				}
			}

			return result;
		}

		/// <summary>
		/// Pairs the i-th code with the i-th comma-separated piece: codes [a, b] and "10,20" give
		/// a="10" and b="20". Extra pieces are ignored. Fewer pieces than codes throws
		/// ArgumentOutOfRangeException, and a repeated code makes Add throw ArgumentException.
		/// </summary>
		private Dictionary<string, string> FillBalancesByName(string values) {

			List<string> balances = values.Split(',').ToList();

			var result = new Dictionary<string, string>();

			List<string> codes = _names.GetCodes();

			for (int i = 0; i < codes.Count; i++) {
				result.Add(codes[i], balances[i]);
			}

			return result;
		}

		
	}
}
