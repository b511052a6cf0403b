/*
 * Wraps rows from the debtor, procedure and financial-analysis data sets as items that carry an
 * id, a display name and an import flag. Changing a flag raises PropertyChanged, so bound views
 * can refresh. CompareTo lets lists of these items be sorted by name. Procedure and analysis items
 * also keep the id of the debtor they belong to.
 */
using System;
using System.ComponentModel;
using GALRIRIX.AMA.Data;
using GALRIRIX.AMA.Data.BO;

namespace GALRIRIX.FA.Interop
{
	/// <summary>
	/// Базовый класс для объектов синхронизации
	/// </summary>
	public class SyncObject : INotifyPropertyChanged, IComparable
	{
		private bool _isImport;

		public string Name { get; set; }
		public Guid Id { get; set; }
		public virtual Boolean IsImport
		{
			get { return _isImport; }
			set
			{
				_isImport = value;
				OnPropertyChanged("IsImport");
			}
		}

		#region PropertyChangedEventHandler Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		public SyncObject()
		{

		}

		public SyncObject(Guid id, String name)
		{
			Name = name;
			Id = id;
		}

		public override string ToString()
		{
			return Name;
		}

		protected void OnPropertyChanged(String name)
		{
			// With no subscribers the event is null, so the check skips the call.
			if (PropertyChanged != null)
				PropertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			var syncObject = obj as SyncObject;
			if (syncObject != null)
				return String.Compare(Name, syncObject.Name);

			// Any other type, null included, compares as -1, so this item sorts before it.
			return -1;
		}

		#endregion
	}

	/// <summary>
	/// Объект синхронизации должника
	/// </summary>
	public class DeptorSyncObject : SyncObject
	{
		private Boolean _isAlwaysImport;


		public Boolean IsAlwaysImport
		{
			get { return _isAlwaysImport; }
			set
			{
				_isAlwaysImport = value;
				OnPropertyChanged("IsAlwaysImport");
			}
		}

		public override bool IsImport
		{
			// While IsAlwaysImport is true the getter returns true whatever was set. The setter
			// still stores the value, and it shows again once IsAlwaysImport is cleared.
			get { return IsAlwaysImport || base.IsImport; }
			set { base.IsImport = value; }
		}

		public DeptorSyncObject(DeptorDS.DeptorRow deptor)
			: base(deptor.deptor_id, deptor.name)
		{

		}
	}

	/// <summary>
	/// Объект синхронизации процедуры
	/// </summary>
	public class ProceduresSyncObjects : SyncObject
	{
		public Guid DeptorId { get; set; }

		public ProceduresSyncObjects(ManagerProcedureDS.ManagerProcedureRow manproc, String procName)
		{
			Id = manproc.manproc_id;
			DeptorId = manproc.deptor_id;
			// For example, procName "Bankruptcy" and d_name "Alpha" give "Bankruptcy (Alpha)".
			Name = String.Format("{0} ({1})", procName, manproc.d_name);
		}
	}

	/// <summary>
	/// Объект синхронизации финансового анализа
	/// </summary>
	public class FinanalizSyncObject : SyncObject
	{
		public Guid DeptorId { get; set; }

		public FinanalizSyncObject(FinanalizDS.FinanalizRow fin, DeptorDS.DeptorRow deptor)
		{
			Id = fin.finanaliz_id;
			// The debtor id is taken from the deptor row passed in, not from the analysis row.
			DeptorId = deptor.deptor_id;
			Name = String.Format("{0} ({1})", fin.name, deptor.name);
		}
	}
}
