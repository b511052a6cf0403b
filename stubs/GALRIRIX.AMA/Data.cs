// Stand-in for GALRIRIX.AMA.Data and GALRIRIX.AMA.Data.BO, the data layer of the companion program
// over its database. That database is an encrypted Jet file of another program (Jet exists
// only on Windows); an SQLite file stands in for it, read through Microsoft.Data.Sqlite and the system libsqlite3, as
// the Jet driver stand-in reads fa.data. The file is the Data Source of Settings.AConnectionString (GALRIRIX.FA.Interop's Connection
// sets it from its DBPATH); its schema is ama.sql beside this file: one table a typed data set, a column a row field
// (ids are Guids as text, dates yyyy-MM-dd, flags 0/1), plus the keys the business objects filter by.
// A try: `sqlite3 ama.db < ama.sql`, add rows, and name the file in AMA.DBPATH of GALRIRIX.FA.App.exe.config.
// Only the members the FA import calls are declared. The filter arguments of the BOs are empty from every caller and
// are not applied; a missing or unreadable file gives BOException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using GALRIRIX.AMA.Common;
using Microsoft.Data.Sqlite;

namespace GALRIRIX.AMA.Data
{
	public static class DBCommon
	{
		/// <summary>Соединение с базой помощника (открывается при первом запросе)</summary>
		public static SqliteConnection g_Connection;

		static DBCommon()
		{
			SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
		}

		/// <summary>
		/// Runs a query on the database of Settings.AConnectionString (opened read-only), values bound as @p0, @p1...
		/// </summary>
		internal static T Query<T>(string sql, Func<SqliteDataReader, T> read, params object[] values)
		{
			try
			{
				if (g_Connection == null)
				{
					var jet = new DbConnectionStringBuilder { ConnectionString = Settings.Instance.AConnectionString ?? string.Empty };
					object path;
					jet.TryGetValue("Data Source", out path);
					g_Connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = (string)path ?? string.Empty, Mode = SqliteOpenMode.ReadOnly }.ToString());
				}
				if (g_Connection.State != ConnectionState.Open)
					g_Connection.Open();
				using (var command = g_Connection.CreateCommand())
				{
					command.CommandText = sql;
					for (int i = 0; i < values.Length; i++)
						command.Parameters.AddWithValue("@p" + i, values[i] is Guid ? values[i].ToString() : values[i]);
					using (var reader = command.ExecuteReader())
						return read(reader);
				}
			}
			catch (SqliteException e)
			{
				throw new BOException("Ошибка чтения базы данных программы-компаньона: " + e.Message, e);
			}
		}

		/// <summary>Adds a row for each record: each column into the row field of its name</summary>
		internal static void Fill<TRow>(List<TRow> rows, string sql, params object[] values) where TRow : Row, new()
		{
			Query(sql, reader =>
			{
				var fields = new FieldInfo[reader.FieldCount];
				for (int i = 0; i < fields.Length; i++)
					fields[i] = typeof(TRow).GetField(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				while (reader.Read())
				{
					var row = new TRow();
					for (int i = 0; i < fields.Length; i++)
					{
						FieldInfo field = fields[i];
						if (field == null)
							continue;
						if (reader.IsDBNull(i))
							row.Nulls.Add(field.Name);
						else if (field.FieldType == typeof(Guid))
							field.SetValue(row, Guid.Parse(reader.GetString(i)));
						else if (field.FieldType == typeof(DateTime))
							field.SetValue(row, reader.GetDateTime(i));
						else
							field.SetValue(row, Convert.ChangeType(reader.GetValue(i), field.FieldType, CultureInfo.InvariantCulture));
					}
					rows.Add(row);
				}
				return rows;
			}, values);
		}
	}

	public class BOException : Exception
	{
		public BOException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>Строка таблицы: поля по столбцам, пустые (NULL) столбцы</summary>
	public abstract class Row
	{
		internal readonly HashSet<string> Nulls = new HashSet<string>();

		protected bool IsNull(string column) { return Nulls.Contains(column); }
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

		public class DeptorRow : Row
		{
			public Guid deptor_id;
			public string name, inn;
		}
	}

	public class ManagerProcedureDS
	{
		public Table<ManagerProcedureRow> ManagerProcedure { get; } = new Table<ManagerProcedureRow>();

		public class ManagerProcedureRow : Row
		{
			public Guid manproc_id, deptor_id, procedure_id, manager_id, contact_id;
			public string d_name;
			public bool closed;
		}
	}

	public class ProcedureDS
	{
		public Table<ProcedureRow> Procedure { get; } = new Table<ProcedureRow>();

		public class ProcedureRow : Row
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

		public class ManagerRow : Row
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

		public class ContactRow : Row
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

		/// <summary>Финанализ: период (date_begin - date_end) и шаг в месяцах (12 - год, 3 - квартал, 1 - УСН)</summary>
		public class FinanalizRow : Row
		{
			public Guid finanaliz_id, manproc_id;
			public string name;
			public DateTime date_begin, date_end;
			public int step;
		}
	}

	/// <summary>Балансы финанализа по старым кодам строк (формы до 2011 года)</summary>
	public class FinanalizDataDS
	{
		public Table<FinanalizDataRow> FinanalizData { get; } = new Table<FinanalizDataRow>();

		public class FinanalizDataRow : Row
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

		public class FinanalizDataNbRow : Row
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

		public class ItemListRow : Row
		{
			public Guid group_id;
			public string name, g_name, valuta;
			public bool item_deposit;
			public double price_permanent, price_estimation, price_balance, quantity, item_sum;

			public bool IsnameNull() { return IsNull("name"); }
			public bool Isg_nameNull() { return IsNull("g_name"); }
			public bool IsvalutaNull() { return IsNull("valuta"); }
			public bool Isitem_depositNull() { return IsNull("item_deposit"); }
			public bool Isprice_permanentNull() { return IsNull("price_permanent"); }
			public bool Isprice_estimationNull() { return IsNull("price_estimation"); }
			public bool Isprice_balanceNull() { return IsNull("price_balance"); }
			public bool IsquantityNull() { return IsNull("quantity"); }
			public bool Isitem_sumNull() { return IsNull("item_sum"); }
		}
	}

	/// <summary>Имущество должника</summary>
	public class DeptorsPropertyDS
	{
		public Table<DeptorsPropertyRow> DeptorsProperty { get; } = new Table<DeptorsPropertyRow>();

		public class DeptorsPropertyRow : Row
		{
			public Guid ID;
			public string PropName;
			public double PropPricePermanent, PropPriceEstimation, PropPriceBalance;

			public bool IsPropNameNull() { return IsNull("PropName"); }
			public bool IsPropPricePermanentNull() { return IsNull("PropPricePermanent"); }
			public bool IsPropPriceEstimationNull() { return IsNull("PropPriceEstimation"); }
			public bool IsPropPriceBalanceNull() { return IsNull("PropPriceBalance"); }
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
			return DBCommon.Query("SELECT value FROM System WHERE name = @p0", r => r.Read() && !r.IsDBNull(0) ? r.GetString(0) : null, name);
		}
	}

	public static class DeptorBO
	{
		public static DeptorDS GetAll(bool deep)
		{
			var ds = new DeptorDS();
			DBCommon.Fill(ds.Deptor, "SELECT * FROM Deptor");
			return ds;
		}

		/// <summary>Должники с этим ИНН; нет таких - null</summary>
		public static DeptorDS GetDebtorByInn(string inn)
		{
			var ds = new DeptorDS();
			DBCommon.Fill(ds.Deptor, "SELECT * FROM Deptor WHERE inn = @p0", inn);
			return ds.Deptor.Count > 0 ? ds : null;
		}
	}

	public static class ManagerProcedureBO
	{
		public static ManagerProcedureDS GetAll(bool deep)
		{
			var ds = new ManagerProcedureDS();
			DBCommon.Fill(ds.ManagerProcedure, "SELECT * FROM ManagerProcedure");
			return ds;
		}

		public static ManagerProcedureDS GetByDeptorId(Guid deptorId, object filter)
		{
			var ds = new ManagerProcedureDS();
			DBCommon.Fill(ds.ManagerProcedure, "SELECT * FROM ManagerProcedure WHERE deptor_id = @p0", deptorId);
			return ds;
		}
	}

	public static class ProcedureBO
	{
		public static ProcedureDS GetById(Guid id)
		{
			var ds = new ProcedureDS();
			DBCommon.Fill(ds.Procedure, "SELECT * FROM Procedure WHERE procedure_id = @p0", id);
			return ds;
		}
	}

	public static class ManagerBO
	{
		public static ManagerDS GetAll()
		{
			var ds = new ManagerDS();
			DBCommon.Fill(ds.Manager, "SELECT * FROM Manager");
			return ds;
		}
	}

	public static class ContactBO
	{
		public static ContactDS GetAll(string filter)
		{
			var ds = new ContactDS();
			DBCommon.Fill(ds.Contact, "SELECT * FROM Contact");
			return ds;
		}
	}

	public static class FinanalizBO
	{
		public static FinanalizDS GetAll()
		{
			var ds = new FinanalizDS();
			DBCommon.Fill(ds.Finanaliz, "SELECT * FROM Finanaliz");
			return ds;
		}
	}

	/// <summary>Балансы финанализа по старым кодам, по дате</summary>
	public static class FinanalizDataBOold
	{
		public static FinanalizDataDS GetList(Guid finanalizId)
		{
			var ds = new FinanalizDataDS();
			DBCommon.Fill(ds.FinanalizData, "SELECT * FROM FinanalizData WHERE finanaliz_id = @p0 ORDER BY date_pick", finanalizId);
			return ds;
		}
	}

	/// <summary>Балансы финанализа по новым кодам, по дате</summary>
	public static class FinanalizDataBO
	{
		public static FInanalizDataNbDS GetList(Guid finanalizId)
		{
			var ds = new FInanalizDataNbDS();
			DBCommon.Fill(ds.FinanalizDataNb, "SELECT * FROM FinanalizDataNb WHERE finanaliz_id = @p0 ORDER BY date_pick", finanalizId);
			return ds;
		}
	}

	/// <summary>Объекты процедуры: финансовые активы (GetList) и дебиторская задолженность (is_debt)</summary>
	public static class ItemListBO
	{
		public static ItemListDS GetList(Guid manprocId)
		{
			var ds = new ItemListDS();
			DBCommon.Fill(ds.ItemList, "SELECT * FROM ItemList WHERE manproc_id = @p0 AND is_debt = 0", manprocId);
			return ds;
		}

		public static ItemListDS GetDeptorDebtsByFilter(Guid manprocId, string filter, ArrayList parameters)
		{
			var ds = new ItemListDS();
			DBCommon.Fill(ds.ItemList, "SELECT * FROM ItemList WHERE manproc_id = @p0 AND is_debt = 1", manprocId);
			return ds;
		}
	}

	public static class DeptorsPropertyBO
	{
		public static DeptorsPropertyDS GetByFilter(Guid manprocId, string filter, ArrayList parameters)
		{
			var ds = new DeptorsPropertyDS();
			DBCommon.Fill(ds.DeptorsProperty, "SELECT * FROM DeptorsProperty WHERE manproc_id = @p0", manprocId);
			return ds;
		}
	}
}
