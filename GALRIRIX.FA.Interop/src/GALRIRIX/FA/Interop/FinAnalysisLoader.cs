/*
 * Runs an import on a background worker that copies selected debtors and financial analyses from
 * the AMA data source into the target model through the Home.Instance facades, reporting a
 * percentage split evenly over all selected items. Init must be given the ImportArgs before the
 * worker starts; OnDoWork then imports debtors and then analyses, each item in its own
 * transaction, and rolls back and stops on the first exception. Static, lazily filled caches of
 * managers, debtors, procedures, contacts and analyses are shared by every instance and by the
 * static listing methods, and Dispose clears them so the next access reloads. Each analysis gets
 * its balance periods filled from either the newer or the older line-code table, mapped onto FCode
 * keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Linq;
using System.Web.Script.Serialization;
using log4net;
using GALRIRIX.AMA.Data;
using GALRIRIX.AMA.Data.BO;
using GALRIRIX.AMA.Data.BO.FA;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Loaders;

namespace GALRIRIX.FA.Interop
{
	/// <summary>
	/// Progress and messages travel through ReportProgress, so callers subscribe to ProgressChanged
	/// to show each line that UpdateReport also writes to the log.
	/// </summary>
	public class FinAnalysisLoader : BackgroundWorker, IDisposable
	{
		private static ILog _log = LogManager.GetLogger(typeof(FinAnalysisLoader));
		/// <summary>
		/// Kept as a double so fractional steps add up without loss; with 3 items each step is
		/// 33.33, and the reported values are 33, 67 and 100.
		/// </summary>
		private double _progressExact;
		private int _currentProgress
		{
			get
			{
				// Math.Round rounds halves to even by default, so 12.5 reports as 12 and 13.5 as
				// 14.
				return ((int) Math.Round(_progressExact));
			}
		}
		/// <summary>
		/// Percentage added per item, set in OnDoWork as 100 divided by the total number of
		/// selected debtors and analyses.
		/// </summary>
		private double _step;

		#region Договор
		/// <summary>
		/// OnDoWork dereferences this directly, so Init must have been called before the worker
		/// runs.
		/// </summary>
		private ImportArgs _args;

		#endregion Договор

		public FinAnalysisLoader()
			: base()
		{
			// ReportProgress throws InvalidOperationException unless this flag is set, so every
			// UpdateReport call depends on it.
			WorkerReportsProgress = true;
		}

		#region Договор

		/// <summary>
		/// Передача параметров в форму
		/// </summary>
		public void Init(ImportArgs args)
		{
			_args = args;
		}
		#endregion Договор

		/// <summary>
		/// Вывести на экран заголовок этапа
		/// </summary>
		/// <param name="header"></param>
		private void PrintHeader(string header)
		{
			// The blank lines set the header apart in the shown report, and all three reuse the
			// current progress so the bar does not move.
			UpdateReport(_currentProgress, "");
			UpdateReport(_currentProgress, header);
			UpdateReport(_currentProgress, "");
		}

		/// <summary>
		/// Обновить информацию о ходе выполнения (отображение и протоколирование)
		/// </summary>
		/// <param name="progress"></param>
		/// <param name="message"></param>
		internal void UpdateReport(int progress, string message)
		{
			// Each message goes both to the Info log and to ReportProgress, which raises
			// ProgressChanged with the message as UserState.
			_log.Info(message);
			ReportProgress(progress, message);
		}

		#region Договор

		/// <summary>
		/// Запустить процесс импорта данных
		/// </summary>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			// The base call raises the DoWork event, so any handlers attached to it run before the
			// import below.
			base.OnDoWork(e);
			try
			{
				// Only rows flagged IsImport are kept; their ids are what LoadDeptors and
				// LoadFinans look up.
				List<Guid> deps = _args.Deptors.Where(i => i.IsImport).Select(i => i.Id).ToList();
				List<Guid> fins = _args.FinAnalysis.Where(i => i.IsImport).Select(i => i.Id).ToList();
				// Both lists share one 0 to 100 scale: with 2 debtors and 3 analyses each item
				// adds 20.
				_step = 100.00 / (deps.Count + fins.Count);
				// Debtors are handled before analyses; an exception in either stops everything
				// after it.
				LoadDeptors(deps);
				LoadFinans(fins);
			}
			catch (Exception exc)
			{
				// Exceptions rethrown by the loaders end up here: the open transaction is rolled
				// back, the error logged and a failure header shown, so the exception does not
				// reach RunWorkerCompleted as an error.
				Home.Instance.RollbackTransaction();
				_log.Error("Ошибка при импорте данных из Помощника АУ", exc);
				PrintHeader("При импорте данных произошла ошибка.");
			}
		}

		#endregion Договор
		#region Кэширование
		/// <summary>
		/// Each cache is loaded on first access and then shared by every instance and static method
		/// until Dispose resets it to null.
		/// </summary>
		static ManagerDS _managers = null;
		/// <summary>
		/// Кэширование объектов с глубиной загрузки 1
		/// </summary>
		internal static ManagerDS Managers
		{
			get
			{
				// The first access reads all managers; later calls return the same object.
				if (_managers == null) _managers = ManagerBO.GetAll();
				return _managers;
			}
		}

		static DeptorDS _deptors = null;
		/// <summary>
		/// Кэширование объектов с глубиной загрузки 1
		/// </summary>
		internal static DeptorDS Deptors
		{
			get
			{
				if (_deptors == null) _deptors = DeptorBO.GetAll(false);
				return _deptors;
			}
		}

		static ManagerProcedureDS _manprocs = null;
		/// <summary>
		/// Кэширование объектов с глубиной загрузки 1
		/// </summary>
		internal static ManagerProcedureDS ManProcs
		{
			get
			{
				if (_manprocs == null) _manprocs = ManagerProcedureBO.GetAll(false);
				return _manprocs;
			}
		}

		/// <summary>
		/// Clears the static caches, not just this instance's state, so any later listing or import
		/// reads the data again from the source.
		/// </summary>
		public void Dispose()
		{
			_finans = null;
			_manprocs = null;
			_managers = null;
			_deptors = null;
			_manprocIds = null;
			_contacts = null;
			_manprocDeptorDictionary = null;
			base.Dispose();
		}

		/// <summary>
		/// Ids of every procedure in ManProcs, built once; GetFinAnalysis keeps only analyses whose
		/// manproc_id is in this list.
		/// </summary>
		static List<Guid> _manprocIds = null;
		internal static List<Guid> ManProcIds
		{
			get
			{
				if (_manprocIds == null)
				{
					_manprocIds = new List<Guid>();
					ManProcs.ManagerProcedure.ToList().ForEach(m => _manprocIds.Add(m.manproc_id));
				}
				return _manprocIds;
			}
		}

		static ContactDS _contacts = null;
		/// <summary>
		/// Кэширование объектов с глубиной загрузки 1
		/// </summary>
		internal static ContactDS Contacts
		{
			get
			{
				if (_contacts == null) _contacts = ContactBO.GetAll("");
				return _contacts;
			}
		}

		static Dictionary<Guid, DeptorDS.DeptorRow> _manprocDeptorDictionary = null;
		private static Dictionary<Guid, DeptorDS.DeptorRow> ManprocDeptorDictionary
		{
			get
			{
				if (_manprocDeptorDictionary == null)
				{
					_manprocDeptorDictionary = new Dictionary<Guid, DeptorDS.DeptorRow>();
					// Keys are procedure ids and values are the matching debtor rows; several
					// procedures may share one debtor, but First throws if a procedure's deptor_id
					// matches no debtor and Add throws on a repeated procedure id.
					foreach (ManagerProcedureDS.ManagerProcedureRow manProc in ManProcs.ManagerProcedure)
						_manprocDeptorDictionary.Add(manProc.manproc_id, Deptors.Deptor.ToList().Where(d => d.deptor_id == manProc.deptor_id).First());
				}
				return _manprocDeptorDictionary;
			}
		}

		static FinanalizDS _finans = null;
		/// <summary>
		/// Кэширование объектов с глубиной загрузки 1
		/// </summary>
		private static FinanalizDS Finans
		{
			get
			{
				if (_finans == null) _finans = FinanalizBO.GetAll();
				return _finans;
			}
		}
		#endregion Кэширование
		#region Утилитные методы

		/// <summary>
		/// Returns true when Init leaves ErrorDescription null or empty; the connection is disposed
		/// when the using block ends.
		/// </summary>
		public static bool CheckDb()
		{
			bool correct = true;
			using (Connection con = Connection.Instance)
			{
				con.Init();
				correct = string.IsNullOrEmpty(con.ErrorDescription);
			}
			return correct;
		}

		/// <summary>
		/// Получить процедуры банкротства
		/// </summary>
		/// <returns></returns>
		public static List<ProceduresSyncObjects> GetProcedures()
		{
			List<ProceduresSyncObjects> procedures = new List<ProceduresSyncObjects>();
			using (Connection con = Connection.Instance)
			{
				con.Init();
				// Each procedure row is paired with the short name of its procedure type, fetched
				// by one getProcedureRow call per row.
				ManProcs.ManagerProcedure.ToList()
					.ForEach(deptor => procedures.Add(new ProceduresSyncObjects(deptor, getProcedureRow(deptor.procedure_id))));
			}
			return procedures;
		}

		private static string getProcedureRow(Guid procedureID)
		{

			// Gives the shortname of the first returned row, or an empty string when the lookup
			// returns null or no rows.
			var proceduresDs = ProcedureBO.GetById(procedureID);
			if (proceduresDs != null && proceduresDs.Procedure.Count > 0)
			{
				return proceduresDs.Procedure.FirstOrDefault().shortname;
			}
			return string.Empty;
		}

		/// <summary>
		/// Получить список предприятий
		/// </summary>
		/// <returns></returns>
		public static List<DeptorSyncObject> GetDeptors()
		{
			List<DeptorSyncObject> deptors = new List<DeptorSyncObject>();
			using (Connection con = Connection.Instance)
			{
				con.Init();
				// Only debtors that appear as a value in ManprocDeptorDictionary, that is debtors
				// with at least one procedure, are listed, ordered by name; the rows come from the
				// same Deptors cache, so Contains matches them.
				Deptors.Deptor.ToList().FindAll(d => ManprocDeptorDictionary.Values.Contains(d)).OrderBy(d => d.name).ToList()
					.ForEach(deptor => deptors.Add(new DeptorSyncObject(deptor)));
			}
			return deptors;
		}

		/// <summary>
		/// Получить список финанализов
		/// </summary>
		/// <returns></returns>
		public static List<FinanalizSyncObject> GetFinAnalysis()
		{
			List<FinanalizSyncObject> fins = new List<FinanalizSyncObject>();
			using (Connection con = Connection.Instance)
			{
				con.Init();
				// When the connection is not established this method returns an empty list instead
				// of reading the caches.
				if (con.IsEstablished)
				{
					// Analyses are kept only if their procedure is known, then ordered by name;
					// ContainsKey guards the dictionary lookup below.
					foreach (FinanalizDS.FinanalizRow finans in Finans.Finanaliz.ToList().FindAll(f => ManProcIds.Contains(f.manproc_id)).OrderBy(f => f.name))
					{
						if (ManprocDeptorDictionary.ContainsKey(finans.manproc_id))
							fins.Add(new FinanalizSyncObject(finans, ManprocDeptorDictionary[finans.manproc_id]));
					}
				}
			}
			return fins;
		}
		#endregion Утилитные методы
		#region Конвертация объектов

		/// <summary>
		/// Заполнить периоды старыми данными
		/// </summary>
		/// <param name="fin"></param>
		/// <param name="oldPeriods"></param>
		private static void FillOldPeriods(CFinAnalysis fin, FinanalizDataDS oldPeriods, FinanalizDS.FinanalizRow frow)
		{
			// RecalculatePeriods builds the target periods of the analysis, and source rows are
			// copied onto them by position.
			var periods = Home.Instance.FinAnalizFacade.RecalculatePeriods(fin);
			// For the USN step one extra source row is allowed: if the first source date is not a
			// quarter end, row i+1 fills period i and row 0 is dropped, so 4 periods and 5 rows
			// starting mid-February take rows 1 to 4.
			if (fin.Step == FinAnalysisSteps.USN && periods.Count == oldPeriods.FinanalizData.Count - 1)
			{
				var firstPeriod = oldPeriods.FinanalizData.First().date_pick;
				if (firstPeriod != GetDateEndQuarter(firstPeriod))
				{
					for (var i = 0; i < periods.Count; i++)
						FillPeriodFromOldCodes(periods.ElementAt(i), oldPeriods.FinanalizData[i + 1]);
				}
				else
				{
					// Reached when the source starts exactly on a quarter end, so the extra row is
					// not treated as a leading partial period; the message gives the analysis name
					// and both counts.
					throw new Exception(string.Format("Количество периодов не совпадает.{0}Название: {1}. {2} != {3}", "\n", frow.name, periods.Count, oldPeriods.FinanalizData.Count));
				}
			}
			else
			{
				// In every other case rows map one to one by index; ElementAt throws
				// ArgumentOutOfRangeException if there are more source rows than periods.
				for (var i = 0; i < oldPeriods.FinanalizData.Count; i++)
					if (oldPeriods.FinanalizData[i] != null && periods.ElementAt(i) != null)
						FillPeriodFromOldCodes(periods.ElementAt(i), oldPeriods.FinanalizData[i]);
			}
			// Both date lists go to the Debug log so the source and target periods can be compared
			// side by side.
			_log.DebugFormat("AMA: {0}", string.Join(", ", oldPeriods.FinanalizData.Select(data => data.date_pick.ToShortDateString()).ToArray()));
			_log.DebugFormat("FA: {0}", string.Join(", ", periods.Select(data => data.Date.ToShortDateString()).ToArray()));
		}

		/// <summary>
		/// Follows the same alignment rules as FillOldPeriods for rows with the newer line codes,
		/// but logs no dates.
		/// </summary>
		private static void FillNewPeriods(CFinAnalysis fin, FInanalizDataNbDS newPeriods, FinanalizDS.FinanalizRow frow)
		{
			var periods = Home.Instance.FinAnalizFacade.RecalculatePeriods(fin);
			if (fin.Step == FinAnalysisSteps.USN && periods.Count == newPeriods.FinanalizDataNb.Count - 1)
			{
				var firstPeriod = newPeriods.FinanalizDataNb.First().date_pick;
				if (firstPeriod != GetDateEndQuarter(firstPeriod))
				{
					for (var i = 0; i < periods.Count; i++)
						FillPeriodFromNewCodes(periods.ElementAt(i), newPeriods.FinanalizDataNb[i + 1]);
					return;
				}
				else
				{
					throw new Exception(string.Format("Количество периодов не совпадает.{0}Название: {1}. {2} != {3}", "\n", frow.name, periods.Count, newPeriods.FinanalizDataNb.Count));
				}
			}
			else
				for (var i = 0; i < newPeriods.FinanalizDataNb.Count; i++)
					if (newPeriods.FinanalizDataNb[i] != null && periods.ElementAt(i) != null)
						FillPeriodFromNewCodes(periods.ElementAt(i), newPeriods.FinanalizDataNb[i]);
		}

		/// <summary>
		/// Создать финанализ по данным AMA
		/// </summary>
		/// <param name="frow"></param>
		private static void CreateFinAnalysis(FinanalizDS.FinanalizRow frow)
		{
			// The procedure, its debtor, manager and contact all come from the static caches, so
			// no further reads happen here.
			var manproc = ManProcs.ManagerProcedure.FirstOrDefault(row => row.manproc_id == frow.manproc_id);
			var deptor = ManprocDeptorDictionary[manproc.manproc_id];
			var manager = Managers.Manager.FindBymanager_id(manproc.manager_id);
			var contact = Contacts.Contact.FindBycontact_id(manproc.contact_id);

			// The local time of this machine is what the mapper receives as the server time.
			DateTime serverTime = DateTime.Now;
			CFinAnalysis finAnalysis = Mapper.CreateFinAnalysis(Mapper.CreateDeptor(deptor), frow, manproc, deptor, manager, contact, serverTime);

			#region Old Period Filling With Codes
			FinanalizDataDS oldPeriods = null;
			FInanalizDataNbDS newPeriods = null;
			
				// Each list is read in its own try, so a failure on one does not prevent reading
				// the other. Either failure is only logged and the import continues.
				try
				{
					oldPeriods = FinanalizDataBOold.GetList(frow.finanaliz_id);
				}
				catch (Exception ex)
				{
					_log.Error("Ошибка при чтении старых балансов", ex);
				}
				try
				{
					newPeriods = FinanalizDataBO.GetList(frow.finanaliz_id);
				}
				catch (Exception ex)
				{
					_log.Info("Новых балансов не обнаружено", ex);
				}

			// Rows with the newer codes win; the older table is used only when the new list is
			// null or empty.
			if (newPeriods != null && newPeriods.FinanalizDataNb.Count>0)
			{
				
				FillNewPeriods(finAnalysis, newPeriods, frow);
			}
			else
			{

				FillOldPeriods(finAnalysis, oldPeriods, frow);
				// On the old-code path the method returns here, so the item conversion below runs
				// only for analyses filled from new codes.
				return;
			}

			#endregion Old Period Filling With Codes
			// Конвертация записей 
			var loader = new AmaLoader();
			// Items are looked up by the debtor's INN, and nothing is stored when the result is
			// null or empty.
			var items = loader.getLoadedItems(finAnalysis.Deptor.INN);
			if (items != null && items.Count>0)
			{
				// Преобразование объекта в JSON
				var serializer = new JavaScriptSerializer();
				// Without raising the limit, Serialize throws InvalidOperationException once the
				// JSON grows past the serializer's default maximum length.
				serializer.MaxJsonLength = Int32.MaxValue;
				finAnalysis.MassObjectsJson = serializer.Serialize(items);
			}
		}

		/// <summary>
		/// Gives the last day of the date's calendar quarter at midnight; a date in May gives 30
		/// June of the same year, and months 10 to 12 fall to the default case.
		/// </summary>
		private static DateTime GetDateEndQuarter(DateTime date)
		{
			switch (date.Month)
			{
				case 1:
				case 2:
				case 3:
					return new DateTime(date.Year, 3, 31);
				case 4:
				case 5:
				case 6:
					return new DateTime(date.Year, 6, 30);
				case 7:
				case 8:
				case 9:
					return new DateTime(date.Year, 9, 30);
				default:
					return new DateTime(date.Year, 12, 31);
			}
		}

		/// <summary>
		/// Writes one value only when the period already holds the key; a missing key or an
		/// exception from the delegate is logged and skipped, so the remaining codes are still
		/// filled.
		/// </summary>
		private static void SafeFillPeriod(CPeriod period, FCode key, Func<decimal> funcValue)
		{
			if (period.ContainsKey(key))
			{
				try
				{
					// The delegate runs inside the try, so a failed read or cast of the source
					// column is caught here and does not abort the rest of the period.
					period[key] = funcValue.Invoke();
				}
				catch (Exception ex)
				{
					_log.Error(ex);
				}
			}
			else
			{
				_log.ErrorFormat("Key not found {0}", key);
			}
		}


		/// <summary>
		/// Maps the older form's line numbers onto the newer FCode keys, mostly one to one, with
		/// each value cast to decimal.
		/// </summary>
		private static void FillPeriodFromOldCodes(CPeriod period, FinanalizDataDS.FinanalizDataRow row)
		{
			SafeFillPeriod(period, FCode.b1110, () => (decimal)row.b110);
			// Line 1150 is the sum of old lines 120 and 130.
			SafeFillPeriod(period, FCode.b1150, () => (decimal)(row.b120 + row.b130));
			SafeFillPeriod(period, FCode.b1160, () => (decimal)row.b135);
			SafeFillPeriod(period, FCode.b1170, () => (decimal)row.b140);
			SafeFillPeriod(period, FCode.b1180, () => (decimal)row.b145);
			SafeFillPeriod(period, FCode.b1190, () => (decimal)row.b150);
			SafeFillPeriod(period, FCode.b1100, () => (decimal)row.b190);
			SafeFillPeriod(period, FCode.b1210, () => (decimal)row.b210);
			SafeFillPeriod(period, FCode.b1220, () => (decimal)row.b220);
			// Line 1230 is the sum of old lines 240, 230 and 231.
			SafeFillPeriod(period, FCode.b1230, () => (decimal)(row.b240 + row.b230 + row.b231));
			SafeFillPeriod(period, FCode.b1240, () => (decimal)row.b250);
			SafeFillPeriod(period, FCode.b1250, () => (decimal)row.b260);
			SafeFillPeriod(period, FCode.b1260, () => (decimal)row.b270);
			SafeFillPeriod(period, FCode.b1200, () => (decimal)row.b290);
			SafeFillPeriod(period, FCode.b1600, () => (decimal)row.b300);
			SafeFillPeriod(period, FCode.b1310, () => (decimal)row.b410);
			SafeFillPeriod(period, FCode.b1320, () => (decimal)row.b411);
			SafeFillPeriod(period, FCode.b1340, () => (decimal)row.b420);
			SafeFillPeriod(period, FCode.b1360, () => (decimal)row.b430);
			SafeFillPeriod(period, FCode.b1370, () => (decimal)row.b470);
			SafeFillPeriod(period, FCode.b1300, () => (decimal)row.b490);
			SafeFillPeriod(period, FCode.b1410, () => (decimal)row.b510);
			SafeFillPeriod(period, FCode.b1420, () => (decimal)row.b515);
			SafeFillPeriod(period, FCode.b1450, () => (decimal)row.b520);
			SafeFillPeriod(period, FCode.b1400, () => (decimal)row.b590);
			SafeFillPeriod(period, FCode.b1510, () => (decimal)row.b610);
			SafeFillPeriod(period, FCode.b1520, () => (decimal)row.b620);
			SafeFillPeriod(period, FCode.b1530, () => (decimal)row.b640);
			SafeFillPeriod(period, FCode.b1540, () => (decimal)row.b650);
			SafeFillPeriod(period, FCode.b1550, () => (decimal)row.b660);
			SafeFillPeriod(period, FCode.b1500, () => (decimal)row.b690);
			SafeFillPeriod(period, FCode.b1700, () => (decimal)row.b700);
			SafeFillPeriod(period, FCode.r2110, () => (decimal)row.r010);
			SafeFillPeriod(period, FCode.r2120, () => (decimal)row.r020);
			SafeFillPeriod(period, FCode.r2100, () => (decimal)row.r029);
			SafeFillPeriod(period, FCode.r2210, () => (decimal)row.r030);
			SafeFillPeriod(period, FCode.r2220, () => (decimal)row.r040);
			SafeFillPeriod(period, FCode.r2200, () => (decimal)row.r050);
			SafeFillPeriod(period, FCode.r2320, () => (decimal)row.r060);
			SafeFillPeriod(period, FCode.r2330, () => (decimal)row.r070);
			SafeFillPeriod(period, FCode.r2310, () => (decimal)row.r080);
			SafeFillPeriod(period, FCode.r2340, () => (decimal)row.r090);
			SafeFillPeriod(period, FCode.r2350, () => (decimal)row.r100);
			SafeFillPeriod(period, FCode.r2300, () => (decimal)row.r140);
			SafeFillPeriod(period, FCode.r2450, () => (decimal)row.r141);
			SafeFillPeriod(period, FCode.r2430, () => (decimal)row.r142);
			SafeFillPeriod(period, FCode.r2410, () => (decimal)row.r150);
			SafeFillPeriod(period, FCode.r2400, () => (decimal)row.r190);
			SafeFillPeriod(period, FCode.r2421, () => (decimal)row.r200);
		}

		/// <summary>
		/// Here the source row already uses the newer numbering, so each column goes to the FCode
		/// with the same number.
		/// </summary>
		private static void FillPeriodFromNewCodes(CPeriod period, FInanalizDataNbDS.FinanalizDataNbRow row)
		{
			SafeFillPeriod(period, FCode.b1110, () => (decimal)row.b1110);
			SafeFillPeriod(period, FCode.b1150, () => (decimal)row.b1150);
			SafeFillPeriod(period, FCode.b1160, () => (decimal)row.b1160);
			SafeFillPeriod(period, FCode.b1170, () => (decimal)row.b1170);
			SafeFillPeriod(period, FCode.b1180, () => (decimal)row.b1180);
			SafeFillPeriod(period, FCode.b1190, () => (decimal)row.b1190);
			SafeFillPeriod(period, FCode.b1100, () => (decimal)row.b1100);
			SafeFillPeriod(period, FCode.b1210, () => (decimal)row.b1210);
			SafeFillPeriod(period, FCode.b1220, () => (decimal)row.b1220);
			SafeFillPeriod(period, FCode.b1230, () => (decimal)row.b1230);
			SafeFillPeriod(period, FCode.b1240, () => (decimal)row.b1240);
			SafeFillPeriod(period, FCode.b1250, () => (decimal)row.b1250);
			SafeFillPeriod(period, FCode.b1260, () => (decimal)row.b1260);
			SafeFillPeriod(period, FCode.b1200, () => (decimal)row.b1200);
			SafeFillPeriod(period, FCode.b1600, () => (decimal)row.b1600);
			SafeFillPeriod(period, FCode.b1310, () => (decimal)row.b1310);
			SafeFillPeriod(period, FCode.b1320, () => (decimal)row.b1320);
			SafeFillPeriod(period, FCode.b1340, () => (decimal)row.b1340);
			SafeFillPeriod(period, FCode.b1360, () => (decimal)row.b1360);
			SafeFillPeriod(period, FCode.b1370, () => (decimal)row.b1370);
			SafeFillPeriod(period, FCode.b1300, () => (decimal)row.b1300);
			SafeFillPeriod(period, FCode.b1410, () => (decimal)row.b1410);
			SafeFillPeriod(period, FCode.b1420, () => (decimal)row.b1420);
			SafeFillPeriod(period, FCode.b1450, () => (decimal)row.b1450);
			SafeFillPeriod(period, FCode.b1400, () => (decimal)row.b1400);
			SafeFillPeriod(period, FCode.b1510, () => (decimal)row.b1510);
			SafeFillPeriod(period, FCode.b1520, () => (decimal)row.b1520);
			SafeFillPeriod(period, FCode.b1530, () => (decimal)row.b1530);
			SafeFillPeriod(period, FCode.b1540, () => (decimal)row.b1540);
			SafeFillPeriod(period, FCode.b1550, () => (decimal)row.b1550);
			SafeFillPeriod(period, FCode.b1500, () => (decimal)row.b1500);
			SafeFillPeriod(period, FCode.b1700, () => (decimal)row.b1700);
			// The row stores result lines under b-prefixed columns, which feed the r-prefixed
			// FCode keys from here on.
			SafeFillPeriod(period, FCode.r2110, () => (decimal)row.b2110);
			SafeFillPeriod(period, FCode.r2120, () => (decimal)row.b2120);
			SafeFillPeriod(period, FCode.r2100, () => (decimal)row.b2100);
			SafeFillPeriod(period, FCode.r2210, () => (decimal)row.b2210);
			SafeFillPeriod(period, FCode.r2220, () => (decimal)row.b2220);
			SafeFillPeriod(period, FCode.r2200, () => (decimal)row.b2200);
			SafeFillPeriod(period, FCode.r2320, () => (decimal)row.b2320);
			SafeFillPeriod(period, FCode.r2330, () => (decimal)row.b2330);
			SafeFillPeriod(period, FCode.r2310, () => (decimal)row.b2310);
			SafeFillPeriod(period, FCode.r2340, () => (decimal)row.b2340);
			SafeFillPeriod(period, FCode.r2350, () => (decimal)row.b2350);
			SafeFillPeriod(period, FCode.r2300, () => (decimal)row.b2300);
			SafeFillPeriod(period, FCode.r2450, () => (decimal)row.b2450);
			SafeFillPeriod(period, FCode.r2430, () => (decimal)row.b2430);
			SafeFillPeriod(period, FCode.r2410, () => (decimal)row.b2410);
			SafeFillPeriod(period, FCode.r2400, () => (decimal)row.b2400);
			SafeFillPeriod(period, FCode.r2421, () => (decimal)row.b2421);
		}
		#endregion Конвертация объектов

		#region Договор

		/// <summary>
		/// Each selected debtor gets its own transaction; the step is added before the existence
		/// check, so skipped debtors still advance the progress.
		/// </summary>
		private void LoadDeptors(List<Guid> deps)
		{
			PrintHeader("ИМПОРТ ПРЕДПРИЯТИЙ");

			using (Connection con = Connection.Instance)
			{
				con.Init();
				Home.Instance.StartEdit();

				foreach (Guid deptor in deps)
				{
                    _progressExact += _step;
					CParty party = Home.Instance.PartyFacade.GetById(deptor) as CParty;
					// A party with this id already exists, so it is reported and not created
					// again.
					if (party != null)
					{
						UpdateReport(_currentProgress, string.Format("Предприятие '{0}' ранее уже было импортировано в базу данных.", party.Name));
						continue;
					}

					try
					{
						Home.Instance.BeginTransaction();
						DeptorDS.DeptorRow deptorRow = Deptors.Deptor.FindBydeptor_id(deptor);
						Mapper.CreateDeptor(deptorRow);
						UpdateReport(_currentProgress, string.Format("В базу данных добавлено новое предприятие '{0}'", deptorRow.name));
						Home.Instance.CommitTransaction();
					}
					catch (Exception e)
					{
						_log.Error("Ошибка при импорте предприятий:", e);
						// Rethrowing ends the loop and hands control to OnDoWork's catch, which
						// rolls back the open transaction; earlier debtors were already committed
						// by their own transactions.
						throw e;
					}
				}
			}
		}

		/// <summary>
		/// Follows the LoadDeptors pattern for analyses: ids that already exist are reported and
		/// skipped, new ones are built by CreateFinAnalysis inside a transaction.
		/// </summary>
		private void LoadFinans(List<Guid> fins)
		{
			PrintHeader("ИМПОРТ ФИНАНАЛИЗОВ");

			using (Connection con = Connection.Instance)
			{
				con.Init();
				Home.Instance.StartEdit();

				foreach (Guid finanaliz in fins)
				{
					_progressExact += _step;

					CFinAnalysis fin = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(finanaliz);
					if (fin != null)
					{
						UpdateReport(_currentProgress, string.Format("Финанализ '{0}' ранее уже был импортирован в базу данных.", fin.Name));
						continue;
					}

					try
					{
						Home.Instance.BeginTransaction();
						FinanalizDS.FinanalizRow frow = Finans.Finanaliz.FindByfinanaliz_id(finanaliz);
						// Reads the period rows and fills the new analysis; if it throws, the
						// transaction is still open when OnDoWork rolls it back.
						CreateFinAnalysis(frow);

						UpdateReport(_currentProgress, string.Format("В базу данных добавлен новый финанализ '{0}'", frow.name));
						Home.Instance.CommitTransaction();
					}
					catch (Exception e)
					{

						_log.Error("Ошибка при импорте финанализов:", e);
						throw e;
					}
				}
			}
		}
		#endregion Договор
	}
}
