// Stand-in for GALRIRIX.AMA.Data and GALRIRIX.AMA.Data.BO, the data layer over the database of the companion
// program (encrypted Jet database of another program, not rebuilt here).
// The program is reported as not installed (GALRIRIX.AMA.Common.Settings.IsInstall), so there is no database:
// the business objects answer with empty sets, and what needs an open database throws BOException.
// Only the members the FA import calls are declared; rows carry the columns it reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;

namespace GALRIRIX.AMA.Data
{
	public static class DBCommon
	{
		/// <summary>Открытое соединение с базой помощника (нет базы - null)</summary>
		public static OleDbConnection g_Connection;
	}

	public class BOException : Exception
	{
		public BOException(string message) : base(message)
		{
		}

		internal static BOException NoDatabase()
		{
			return new BOException("Нет подключения к базе данных программы «Помощник арбитражного управляющего»: программа не установлена.");
		}
	}

	/// <summary>Таблица типизированного набора: строки и поиск по ключу</summary>
	public class Table<TRow> : List<TRow>
	{
		protected TRow FindBy(Func<TRow, bool> match)
		{
			foreach (var row in this)
				if (match(row)) return row;
			return default(TRow);
		}
	}

	public class DeptorDS
	{
		public DeptorDataTable Deptor { get; } = new DeptorDataTable();

		public class DeptorDataTable : Table<DeptorRow>
		{
			public DeptorRow FindBydeptor_id(Guid id) { return FindBy(r => r.deptor_id == id); }
		}

		public class DeptorRow
		{
			public Guid deptor_id;
			public string name;
		}
	}

	public class ManagerProcedureDS
	{
		public Table<ManagerProcedureRow> ManagerProcedure { get; } = new Table<ManagerProcedureRow>();

		public class ManagerProcedureRow
		{
			public Guid manproc_id, deptor_id, procedure_id, manager_id, contact_id;
			public string d_name;
			public bool closed;
		}
	}

	public class ProcedureDS
	{
		public Table<ProcedureRow> Procedure { get; } = new Table<ProcedureRow>();

		public class ProcedureRow
		{
			public string shortname;
		}
	}

	public class ManagerDS
	{
		public ManagerDataTable Manager { get; } = new ManagerDataTable();

		public class ManagerDataTable : Table<ManagerRow>
		{
			public ManagerRow FindBymanager_id(Guid id) { return FindBy(r => r.manager_id == id); }
		}

		public class ManagerRow
		{
			public Guid manager_id;
		}
	}

	public class ContactDS
	{
		public ContactDataTable Contact { get; } = new ContactDataTable();

		public class ContactDataTable : Table<ContactRow>
		{
			public ContactRow FindBycontact_id(Guid id) { return FindBy(r => r.contact_id == id); }
		}

		public class ContactRow
		{
			public Guid contact_id;
		}
	}

	public class FinanalizDS
	{
		public FinanalizDataTable Finanaliz { get; } = new FinanalizDataTable();

		public class FinanalizDataTable : Table<FinanalizRow>
		{
			public FinanalizRow FindByfinanaliz_id(Guid id) { return FindBy(r => r.finanaliz_id == id); }
		}

		public class FinanalizRow
		{
			public Guid finanaliz_id, manproc_id;
			public string name;
		}
	}

	/// <summary>Балансы финанализа по старым кодам строк (формы до 2011 года)</summary>
	public class FinanalizDataDS
	{
		public Table<FinanalizDataRow> FinanalizData { get; } = new Table<FinanalizDataRow>();

		public class FinanalizDataRow
		{
			public DateTime date_pick;
			public double b110, b120, b130, b135, b140, b145, b150, b190, b210, b220, b230, b231, b240, b250, b260, b270,
				b290, b300, b410, b411, b420, b430, b470, b490, b510, b515, b520, b590, b610, b620, b640, b650, b660,
				b690, b700, r010, r020, r029, r030, r040, r050, r060, r070, r080, r090, r100, r140, r141, r142, r150,
				r190, r200;
		}
	}

	/// <summary>Балансы финанализа по новым кодам строк</summary>
	public class FInanalizDataNbDS
	{
		public Table<FinanalizDataNbRow> FinanalizDataNb { get; } = new Table<FinanalizDataNbRow>();

		public class FinanalizDataNbRow
		{
			public DateTime date_pick;
			public double b1100, b1110, b1150, b1160, b1170, b1180, b1190, b1200, b1210, b1220, b1230, b1240, b1250,
				b1260, b1300, b1310, b1320, b1340, b1360, b1370, b1400, b1410, b1420, b1450, b1500, b1510, b1520,
				b1530, b1540, b1550, b1600, b1700, b2100, b2110, b2120, b2200, b2210, b2220, b2300, b2310, b2320,
				b2330, b2340, b2350, b2400, b2410, b2421, b2430, b2450;
		}
	}

	/// <summary>Объекты конкурсной массы: дебиторская задолженность и финансовые активы</summary>
	public class ItemListDS
	{
		public Table<ItemListRow> ItemList { get; } = new Table<ItemListRow>();

		public class ItemListRow
		{
			public Guid group_id;
			public string name, g_name, valuta;
			public bool item_deposit;
			public double price_permanent, price_estimation, price_balance, quantity, item_sum;

			public bool IsnameNull() { return name == null; }
			public bool Isg_nameNull() { return g_name == null; }
			public bool IsvalutaNull() { return valuta == null; }
			public bool Isitem_depositNull() { return false; }
			public bool Isprice_permanentNull() { return false; }
			public bool Isprice_estimationNull() { return false; }
			public bool Isprice_balanceNull() { return false; }
			public bool IsquantityNull() { return false; }
			public bool Isitem_sumNull() { return false; }
		}
	}

	/// <summary>Имущество должника</summary>
	public class DeptorsPropertyDS
	{
		public Table<DeptorsPropertyRow> DeptorsProperty { get; } = new Table<DeptorsPropertyRow>();

		public class DeptorsPropertyRow
		{
			public Guid ID;
			public string PropName;
			public double PropPricePermanent, PropPriceEstimation, PropPriceBalance;

			public bool IsPropNameNull() { return PropName == null; }
			public bool IsPropPricePermanentNull() { return false; }
			public bool IsPropPriceEstimationNull() { return false; }
			public bool IsPropPriceBalanceNull() { return false; }
		}
	}
}

namespace GALRIRIX.AMA.Data.BO
{
	/// <summary>Системная таблица базы помощника (версия, тип базы)</summary>
	public static class SystemBO
	{
		public static string GetSystemTableValue(string name)
		{
			throw BOException.NoDatabase();
		}
	}

	// Базы нет: списки пусты, поиск ничего не находит.
	public static class DeptorBO
	{
		public static DeptorDS GetAll(bool deep) { return new DeptorDS(); }
		public static DeptorDS GetDebtorByInn(string inn) { return null; }
	}

	public static class ManagerProcedureBO
	{
		public static ManagerProcedureDS GetAll(bool deep) { return new ManagerProcedureDS(); }
		public static ManagerProcedureDS GetByDeptorId(Guid deptorId, object filter) { return new ManagerProcedureDS(); }
	}

	public static class ProcedureBO
	{
		public static ProcedureDS GetById(Guid id) { return new ProcedureDS(); }
	}

	public static class ManagerBO
	{
		public static ManagerDS GetAll() { return new ManagerDS(); }
	}

	public static class ContactBO
	{
		public static ContactDS GetAll(string filter) { return new ContactDS(); }
	}

	public static class FinanalizBO
	{
		public static FinanalizDS GetAll() { return new FinanalizDS(); }
	}

	public static class FinanalizDataBOold
	{
		public static FinanalizDataDS GetList(Guid finanalizId) { return new FinanalizDataDS(); }
	}

	public static class FinanalizDataBO
	{
		public static FInanalizDataNbDS GetList(Guid finanalizId) { return new FInanalizDataNbDS(); }
	}

	public static class ItemListBO
	{
		public static ItemListDS GetList(Guid manprocId) { return new ItemListDS(); }
		public static ItemListDS GetDeptorDebtsByFilter(Guid manprocId, string filter, ArrayList parameters) { return new ItemListDS(); }
	}

	public static class DeptorsPropertyBO
	{
		public static DeptorsPropertyDS GetByFilter(Guid manprocId, string filter, ArrayList parameters) { return new DeptorsPropertyDS(); }
	}
}
