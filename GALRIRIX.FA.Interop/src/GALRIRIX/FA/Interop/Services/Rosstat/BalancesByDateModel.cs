/*
 * Holds one Rosstat balance record: the raw comma-separated values in balances, the unit code in
 * edizm, and balancesByCode. RosstatHelper.NormalizeRosstatBalance fills balancesByCode from the
 * first two.
 */
using System.Collections.Generic;
using GALRIRIX.BLL.Domain.Structures;

namespace GALRIRIX.FA.Interop.Services.Rosstat {
	public class BalancesByDateModel {
		public string name { get; set; }
		
		public string balances { get; set; }

		public string date{ get; set; }

		public string okpo{ get; set; }

		public string okfs{ get; set; }

		public string okved { get; set; }

		public string inn { get; set; }

		public string edizm { get; set; }

		public string type { get; set; }

		public Dictionary<string, Queue<decimal>> balancesByCode{ get; set; }
	}
}
