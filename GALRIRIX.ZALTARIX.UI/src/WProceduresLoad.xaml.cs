using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALRIRIX.FA.Interop;
using GALRIRIX.FA.Interop.Services.Loaders;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// State for importing procedures into the analysis held by SFinanaliz. It is disposable
	/// because it owns the Importer created in InitImport.
	/// </summary>
	public class SProceduresLoad : SBaseState, IDisposable
	{
		/// <summary>
		/// The importer
		/// </summary>
		public AmaLoader Importer { get; protected set; }

		/// <summary>
		/// Is [finanalysis for import is not].
		/// </summary>
		public bool IsNotFinanalysisForImport { get { return Procedures.Count == 0; } }

		/// <summary>
		/// Is [deptors for import is not].
		/// </summary>
		public bool IsNotDeptorsForImport { get { return Procedures.Count == 0; } }

		/// <summary>
		/// Gets or sets the s finanaliz.
		/// </summary>
		/// <value>The s finanaliz.</value>
		public SFinAnaliz SFinanaliz { get; set; }

		string _amaDbPath;

		/// <summary>
		/// Ama db path
		/// </summary>
		public string AmaDbPath
		{
			get { return _amaDbPath; }
			set
			{
				_amaDbPath = value;
				OnPropertyChanged("AmaDbPath");

				// Settings are initialised only for an existing file, before IsAmaExists checks
				// the database.
				if (IsFileExists)
				{
					Settings.Instance.Init(AmaDbPath);
				}

				OnPropertyChanged("IsFileExists");
				OnPropertyChanged("IsAmaExists");

				//как только указали путь к базе, выполняем ее инициализацию и подтягиваем список финанализов и должников
				if (IsAmaExists)
				{
					_allProcedures = null;
					_procedures = null;
					OnPropertyChanged("AllProcedures");
					OnPropertyChanged("Procedures");
					OnPropertyChanged("IsNotFinanalysisForImport");
					OnPropertyChanged("IsNotDeptorsForImport");
				}
			}
		}

		string _filteredValue;

		/// <summary>
		/// Filter value
		/// </summary>
		public string FilteredValue
		{
			get { return _filteredValue; }
			set
			{
				_filteredValue = value;
				// A null filter leaves the current list unchanged. Matching is a case-insensitive
				// substring test, and a procedure with a null Name throws.
				if (value != null)
				{
					// Assigning Procedures reselects the first match and clears the rest.
					Procedures = AllProcedures.Where(d => d.Name.ToLower().Contains(value.ToLower())).ToList();
				}
				
				OnPropertyChanged("FilteredValue");
			}
		}

		/// <summary>
		/// Инициализация
		/// </summary>
		/// <param name="sfin">Состояния</param>
		public SProceduresLoad(SFinAnaliz sfin)
		{
			SFinanaliz = sfin;
		}

		public bool IsFileExists { get { return File.Exists(AmaDbPath); } }

		public bool IsAmaExists { get { return IsFileExists && CheckDb(); } }

		List<ProceduresSyncObjects> _allProcedures;

		/// <summary>
		/// All procedures
		/// </summary>
		public List<ProceduresSyncObjects> AllProcedures
		{
			get
			{
				if (_allProcedures == null)
				{
					// Loaded on first access and then cached for the life of the state.
					_allProcedures = FinAnalysisLoader.GetProcedures();
				}
				
				return _allProcedures;
			}
		}

		private List<ProceduresSyncObjects> _procedures;

		/// <summary>
		/// Procedures
		/// </summary>
		public List<ProceduresSyncObjects> Procedures
		{
			// By default this is the same list instance as AllProcedures, not a copy.
			get { return _procedures ?? (_procedures = AllProcedures); }
			set
			{
				_procedures = value;

				// выделить первую процедуру в списке для анализа, чтобы не заставлять пользователя выбирать процедуру вручную
				if (_procedures.Count > 0)
				{
					for (int i = 0; i < _procedures.Count; i++)
					{
						_procedures[i].IsImport = i == 0;
					}
				}

				OnPropertyChanged("Procedures");
			}
		}

		/// <summary>
		/// Checks the db.
		/// </summary>
		/// <returns></returns>
		bool CheckDb()
		{
			return FinAnalysisLoader.CheckDb();
		}

		/// <summary>
		/// Inits the import.
		/// </summary>
		public virtual void InitImport()
		{
			Importer = new AmaLoader();
			// SFinanaliz must be non-null here, because its ObjectForEdit is handed to the
			// importer.
			Importer.CFin = SFinanaliz.ObjectForEdit;
			//Инициализируем модель, которая описывает загружаемые объекты
			Importer.Init(new ImportArgs
			{
				Procedures = this.Procedures
			});
		}

		/// <summary>
		/// Освобождает ресурсы
		/// </summary>
		public void Dispose()
		{
			if (Importer != null)
			{
				Importer.Dispose();
			}
		}

		/// <summary>
		/// Checks the finanaliz.
		/// </summary>
		/// <param name="fin">The procedure.</param>
		/// <param name="isImport">if set to <c>true</c> [is import].</param>
		public void CheckFinanaliz(ProceduresSyncObjects fin, bool isImport)
		{
			if (fin != null)
			{
				var deptor = Procedures.FirstOrDefault(m => m.Id == fin.DeptorId);
				if (deptor != null)
				{
					deptor.IsImport = isImport;
				}
			}

			OnPropertyChanged("ManagerProcedures");
		}
	}
}
