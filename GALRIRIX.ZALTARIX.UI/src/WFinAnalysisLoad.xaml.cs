using System;
using GALRIRIX.FA.Interop;
using GALRIRIX.UIBase;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GALRIRIX.ZALTARIX.UI
{
	/// <summary>
	/// State for importing analyses and debtors. It is disposable because it owns the Importer
	/// created in InitImport.
	/// </summary>
	public class SFinAnalysisLoad : SBaseState, IDisposable
	{
		/// <summary>
		/// The importer
		/// </summary>
		public FinAnalysisLoader Importer { get; protected set; }

		/// <summary>
		/// Is not finanalysis for import
		/// </summary>
		public bool IsNotFinanalysisForImport { get { return FinAnalysis.Count == 0; } }

		/// <summary>
		/// Is not deptors for import
		/// </summary>
		public bool IsNotDeptorsForImport { get { return Deptors.Count == 0; } }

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
					// These notifications make the bound lists re-read their values. The lazy
					// getters load them on first read.
					_deptors = null;
					_finAnalysis = null;
					OnPropertyChanged("Deptors");
					OnPropertyChanged("FinAnalysis");
				}
			}
		}

		public bool IsFileExists { get { return File.Exists(AmaDbPath); } }

		public bool IsAmaExists { get { return IsFileExists && CheckDb(); } }

		private List<DeptorSyncObject> _deptors;

		/// <summary>
		/// Deptors
		/// </summary>
		public List<DeptorSyncObject> Deptors
		{
			// Loaded on first access and cached. Setting a valid database path clears the field,
			// so the next read reloads.
			get { return _deptors ?? (_deptors = FinAnalysisLoader.GetDeptors()); }
			set { _deptors = value; }
		}

		private List<FinanalizSyncObject> _finAnalysis;

		/// <summary>
		/// FinA
		/// </summary>
		public List<FinanalizSyncObject> FinAnalysis
		{
			get { return _finAnalysis ?? (_finAnalysis = FinAnalysisLoader.GetFinAnalysis()); }
			set { _finAnalysis = value; }
		}

		/// <summary>
		/// Checks the db.
		/// </summary>
		/// <returns></returns>
		bool CheckDb()
		{
			return FinAnalysisLoader.CheckDb();
		}

		bool _isCheckAllFA;
		/// <summary>
		/// Is checked all FA for import?
		/// </summary>
		public bool IsCheckAllFA
		{
			get { return _isCheckAllFA; }
			set
			{
				_isCheckAllFA = value;
				// Reading FinAnalysis here can trigger the first load.
				FinAnalysis.ForEach(fa => fa.IsImport = value);

				OnPropertyChanged("IsCheckAllFA");
			}
		}

		bool _isCheckAllDeptor;
		/// <summary>
		/// Is checked all deptors for import?
		/// </summary>
		public bool IsCheckAllDeptor
		{
			get { return _isCheckAllDeptor; }
			set
			{
				_isCheckAllDeptor = value;
				// Debtors marked IsAlwaysImport stay selected even when all debtors are unchecked.
				Deptors.ForEach(fa => fa.IsImport = _isCheckAllDeptor || fa.IsAlwaysImport);

				OnPropertyChanged("IsCheckAllDeptor");
			}
		}

		/// <summary>
		/// Inits the import.
		/// </summary>
		public virtual void InitImport()
		{
			Importer = new FinAnalysisLoader();
			
			//Инициализируем модель, которая описывает загружаемые объекты
			Importer.Init(new ImportArgs
			{
				Deptors = Deptors,
				FinAnalysis = FinAnalysis,
			});
		}

		/// <summary>
		/// Dispose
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
		/// <param name="fin">The finanaliz.</param>
		/// <param name="isImport">if set to <c>true</c> [is import].</param>
		public void CheckFinanaliz(FinanalizSyncObject fin, bool isImport)
		{
			// Selecting an analysis also selects its debtor and pins it with IsAlwaysImport, so
			// unchecking all debtors keeps it.
			if (fin != null)
			{
				var deptor = Deptors.FirstOrDefault(m => m.Id == fin.DeptorId);
				if (deptor != null)
				{
					deptor.IsAlwaysImport = isImport;
					deptor.IsImport = isImport;
				}
			}

			// Raised even when fin is null.
			OnPropertyChanged("ManagerProcedures");
		}
	}
}
