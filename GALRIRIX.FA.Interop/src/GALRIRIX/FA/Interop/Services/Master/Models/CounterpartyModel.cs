/*
 * Holds one counterparty's identifiers, region, employee count, balance type, asset objects and
 * dated balances as mutable properties. Strings start empty, except the employee count, which
 * starts as "1", and the balance type, which starts as the same text as FULL_BALANCE. Both lists
 * start empty rather than null.
 */
using System.Collections.Generic;
using GALRIRIX.FA.Interop.Services.Rosstat;

namespace GALRIRIX.FA.Interop.Services.Master.Models {
	public class CounterpartyModel {

		private string _name = "";
		private string _inn = "";
		private string _ogrn = "";
		private string _okpo = "";
		private string _okved = "";
		private string _employyesCount = "1";
		private string _balanceType = "Полный";
		public List<MassObjectModel> _massObjectsModel = new List<MassObjectModel>();
		private List<BalancesByDateModel> _balancesByDate = new List<BalancesByDateModel>();

		private const string FULL_BALANCE = "Полный";
		private const string SIMPLY_BALANCE = "Упрощенный";
		private const string SIMPLY_BALANCE_IP = "Упрощенный баланс для ИП и Физ.лиц";
		

		public string Name {
			get { return _name ; }
			set { _name = value ; }
		}

		public string Inn {
			get { return _inn ; }
			set { _inn = value ; }
		}

		public string Ogrn {
			get { return _ogrn ; }
			set { _ogrn = value ; }
		}

		public string Okpo {
			get { return _okpo ; }
			set { _okpo = value ; }
		}

		public string Okved {
			get { return _okved ; }
			set { _okved = value ; }
		}
 
		public string EmployeesCount {
			get { return _employyesCount ; }
			set { _employyesCount = value ; }
		}

		public string BalanceType {
			get { return _balanceType ; }
			set { _balanceType = value ; }
		}

		/// <summary>
		/// Reads and writes the public field _massObjectsModel, so code that uses either the
		/// property or the field sees the same list.
		/// </summary>
		public List<MassObjectModel> AmaObjects {
			get { return _massObjectsModel ; }
			set { _massObjectsModel = value ; }
		}

		public List<BalancesByDateModel> BalancesByDate {
			get { return _balancesByDate ; }
			set { _balancesByDate = value ; }
		}

		/// <summary>
		/// Region has no initializer, so it stays null until it is set.
		/// </summary>
		public string Region {
			get;
			set;
		}
	}
}
