/*
 * Gathers estate object entries for a manager procedure from three queries against the AMA data
 * layer and turns them into JSON. It does this either on a direct call by INN or procedure id, or
 * as a background job that stores the JSON on a financial analysis in the local database. Callers
 * must set CFin and call Init before starting the worker, because OnDoWork reads both. The by-INN
 * path first resolves exactly one open procedure through FindManagerProcedureByInn, which records
 * user-facing failures in Messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using log4net;
using GALRIRIX.AMA.Data.BO;

using System.Web.Script.Serialization;
using GALRIRIX.BLL;
using System.Data.OleDb;

namespace GALRIRIX.FA.Interop
{
	/// <summary>
	/// A user-facing status line; every instance created in the shown code leaves Date empty.
	/// </summary>
	public class LoaderMessage
	{
		public string Date { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
	}

	public class MLoader : BackgroundWorker, IDisposable
	{
		ILog _log = LogManager.GetLogger(typeof(MLoader));

		/// <summary>
		/// Экземпляр фин анализа по которому произвоится анализ
		/// </summary>
		public CFinAnalysis CFin { get; set; }

		/// <summary>
		/// OnDoWork overwrites the initial 100 before using it, and _progressExact keeps the
		/// unrounded running total that _currentProgress rounds.
		/// </summary>
		double _step = 100;
		double _progressExact;

		/// <summary>
		/// Процент выполнения загрузки
		/// </summary>
		private int _currentProgress { get { return (int)Math.Round(_progressExact); } }

		/// <summary>
		/// Set only by Init; OnDoWork reads Procedures from it, so Init must run before the worker
		/// starts.
		/// </summary>
		ImportArgs _args;

		JavaScriptSerializer _ser = new JavaScriptSerializer();



		public string Inn { get; set;}


		public int AmaDeptorsCount { get; set; }


		public List<LoaderMessage> Messages { get; set; }


		/// <summary>
		/// Inits the Connection instance and treats any non-empty ErrorDescription as not ready;
		/// the using block disposes the connection before the result is returned.
		/// </summary>
		private bool CheckDb()
		{
			bool result = true;
			using (Connection ama = Connection.Instance)
			{
				ama.Init();

				result = string.IsNullOrEmpty(ama.ErrorDescription);
			}

			return result;
		}

		/// <summary>
		/// Runs a fresh CheckDb on every read, so each access inits and disposes a connection
		/// again.
		/// </summary>
		public bool ReadyForLoad
		{
			get
			{
				return CheckDb();
			}
		}

		/// <summary>
		/// Получить объекты конкурсной массы по id процедуры
		/// </summary>
		/// <param name="_mpID"></param>
		public List<ItemsListModel> getMassObjectsByManProcId(Guid _mpID)
		{
			// Replaces Messages on every call, so when OnDoWork calls this once per procedure,
			// only the last call's empty list remains.
			Messages = new List<LoaderMessage>();

			List<ItemsListModel> itemsList = new List<ItemsListModel>();
			

			// The result order is DeptorsProperty rows, then debt rows, then item-list rows; each
			// helper builds a new list, so AddRange only appends.
			itemsList.AddRange(GetDebtorsData(_mpID));
			itemsList.AddRange(GetDebtorsDebtsData(_mpID));
			itemsList.AddRange(GetItemsListData(_mpID));

			_log.InfoFormat("Общее количество найденных объектов КМ: {0}", itemsList.Count);
			

			return itemsList;
		}

		/// <summary>
		/// Получить объекты конкурсной массы по инн должника
		/// </summary>
		/// <param name="inn">инн должника</param>
		/// <returns></returns>
		public string getMassObjectsByInn(string inn)
		{
			Messages = new List<LoaderMessage>();

			Inn = inn;
			List<ItemsListModel> itemsList = new List<ItemsListModel>();
			// поиск процедуры deptor
			Guid _mpID = FindManagerProcedureByInn(inn);

			// When FindManagerProcedureByInn finds no single open procedure, the id is Guid.Empty
			// and all three queries still run with it.
			itemsList.AddRange(GetDebtorsData(_mpID));
			itemsList.AddRange(GetDebtorsDebtsData(_mpID));
			itemsList.AddRange(GetItemsListData(_mpID));

			_log.InfoFormat("Общее количество найденных объектов КМ: {0}", itemsList.Count);

			// The success message is added only when at least one object was found; any failure
			// message comes from FindManagerProcedureByInn.
			if (itemsList.Count > 0)
			{
				Messages.Add(new LoaderMessage()
				{
					Title = "Объекты конкурсной массы успешно добавлены",
					Date = "",
					Description = "(будут отображены в отчете)"
				});
			}

			// Produces a JSON array of ItemsListModel objects; entries from GetDebtorsDebtsData
			// carry a null Gname.
			return _ser.Serialize(itemsList);
		}

		/// <summary>
		/// Сохранить в базу (BLL) 
		/// </summary>
		/// <param name="inn"></param>
		/// <param name="manProcID"></param>
		/// <returns></returns>
		public bool saveMassObjectsToDB(string inn, Guid manProcID)
		{
			// The JSON is discarded, manProcID is not read, and true is returned whatever was
			// found, so the outcome is visible only through Messages.
			getMassObjectsByInn(inn);

			return true;
		}

		public void Init(ImportArgs args)
		{
			_args = args;
			// BackgroundWorker.ReportProgress throws InvalidOperationException unless this is
			// true, so Init must precede RunWorkerAsync.
			this.WorkerReportsProgress = true;
		}

		private void UpdateReport(int progress, string message)
		{
			_log.Info(message);
			// Raises ProgressChanged with the message as UserState, after logging it.
			ReportProgress(progress, message);
		}

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			base.OnDoWork(e);

			try
			{
				// Only procedures marked IsImport are loaded.
				List<Guid> managerProceduresIds = _args.Procedures.Where(i => i.IsImport).Select(i => i.Id).ToList();
				// When no procedure is marked IsImport, no loader runs.
				

					Home.Instance.StartEdit();
					
					// Начать транзакцию в локальной базе (BLL)
					Home.Instance.BeginTransaction();

					// Получаем заполненный фин анализ из базы локальной базы
					CFinAnalysis finAnalysis = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(CFin.Id);

					// формируем объекты конкурсной массы на основе данных АМА Помощник АУ
					List<ItemsListModel> itemList = managerProceduresIds.SelectMany(getMassObjectsByManProcId).ToList();

					// Default text for an empty result; in that case MassObjectsJson keeps
					// whatever value it had.
					string message = "Процесс завершен. Объектов конкурсной массы по выбранной процедуре не найдено";
					if (itemList.Count > 0)
					{
						// The JSON holds the objects of all marked procedures combined, and it is
						// assigned between BeginTransaction and CommitTransaction.
						finAnalysis.MassObjectsJson = _ser.Serialize(itemList);
						message = string.Format("Импорт завершен.Добавлено {0} объектов конкусрной массы. (Объекты будут отображены в отчете в разделе «Активы».)", itemList.Count);
					}

					Home.Instance.CommitTransaction();

					// The progress step is 100 divided by the number of procedures marked for
					// import, and it is added once. With 4 marked procedures the
					// report ends at 25. With none marked, the step is infinity and the rounded
					// progress is not a valid percentage.
					_step = 100d / managerProceduresIds.Count;
					_progressExact += _step;

					UpdateReport(_currentProgress, message);
			}
			catch (Exception ex)
			{
				// Any failure, including one before BeginTransaction, reaches this rollback. The
				// error is logged and rethrown so that it reaches RunWorkerCompleted.
				Home.Instance.RollbackTransaction();
				_log.Error(@"Ошибка при импорте данных из Помощника АУ", ex);
				throw;
			}
		}

		/// <summary>
		/// Resolves an INN to the id of one open manager procedure, or to Guid.Empty. Messages must
		/// already be a list, as getMassObjectsByInn ensures, because a failure adds to it.
		/// </summary>
		public Guid FindManagerProcedureByInn(string inn)
		{
			_log.InfoFormat("Начинаю процесс поиска должника в базе ПАУ по инн {0}", inn);
			GALRIRIX.AMA.Data.DeptorDS _deptorInfo = GALRIRIX.AMA.Data.BO.DeptorBO.GetDebtorByInn(inn);

			int managerProceduresCount = 0;
			// Counts every debtor row returned for the INN, though only the first row is used
			// below.
			AmaDeptorsCount = (_deptorInfo != null)  ? _deptorInfo.Deptor.Count : 0;
			
			if (_deptorInfo != null) /* Если должник найден */
			{
				Guid deptorId = _deptorInfo.Deptor[0].deptor_id;

				_log.InfoFormat("Начинается процесс поиска процедуры в базе ПАУ по deptor_id {0}", deptorId);
				/* Получаем информацию о процедурах */
				GALRIRIX.AMA.Data.ManagerProcedureDS dsMp = GALRIRIX.AMA.Data.BO.ManagerProcedureBO.GetByDeptorId(deptorId, null);



				// Counts all procedures of the debtor, open and closed; this total is what the
				// final log line reports.
				managerProceduresCount = (dsMp != null) ? dsMp.ManagerProcedure.Count : managerProceduresCount;

				// Collects the rows whose closed flag is false, that is, the open procedures.
				List<GALRIRIX.AMA.Data.ManagerProcedureDS.ManagerProcedureRow> closedProcedureRows = new List<GALRIRIX.AMA.Data.ManagerProcedureDS.ManagerProcedureRow>();
				/* Получаем список всех открытых процедур процедур */
				if (dsMp != null)
				foreach (GALRIRIX.AMA.Data.ManagerProcedureDS.ManagerProcedureRow procedureRow in dsMp.ManagerProcedure.Rows)
					if (!procedureRow.closed)
						closedProcedureRows.Add(procedureRow);
				// если открыта одна процедура - возвращаем Id это процедуры
				if (closedProcedureRows.Count == 1)
				{
					// Exactly one open row exists here, so FirstOrDefault returns it.
					Guid id = closedProcedureRows.FirstOrDefault().manproc_id;
					_log.InfoFormat("id процедуры из которой будут взяты объекты конкурсной массы : {0}", id);
					return id;
				}
				// Reached with zero or several open procedures; both cases add the same message.
				string description = string.Format("(Найдено несколько открытых процедур на должника с инн {1}. Рекомендуется оставить только активную процедуру либо импортировать финанализ целиком)", managerProceduresCount, inn);
				// Иначе выводим ошибку
				string title = @"Объекты конкурсной массы не добавлены";
				Messages.Add(new LoaderMessage()
				{
					Title = title,
					Date= "",
					Description= description
				});
							
			}
			// Reached when the debtor is missing or when there is no single open procedure; a
			// missing debtor adds no message.
			_log.InfoFormat("Количество найденых для импорта процедур: {0}" , managerProceduresCount);
			// new Guid() is Guid.Empty, the not-found result callers receive.
			return new Guid();
		}

		private List<ItemsListModel> GetDebtorsData(Guid _manprocID)
		{
			// One instance is filled per row; after each Add a new one replaces it.
			ItemsListModel item = new ItemsListModel();
			List<ItemsListModel> itemList = new List<ItemsListModel>();

			GALRIRIX.AMA.Data.DeptorsPropertyDS dsProps = GALRIRIX.AMA.Data.BO.DeptorsPropertyBO.GetByFilter(_manprocID, "", new System.Collections.ArrayList());
			for (int i = 0; i < dsProps.DeptorsProperty.Count; i++)
			{
				GALRIRIX.AMA.Data.DeptorsPropertyDS.DeptorsPropertyRow row = dsProps.DeptorsProperty[i];

				// Every DeptorsProperty row is marked Mortagee, Quantity stays 0, and null columns
				// become an empty string or 0.
				item.Mortagee = true;
				item.Name = row.IsPropNameNull() ? string.Empty : row.PropName;
				item.PricePermanent = row.IsPropPricePermanentNull() ? 0 : row.PropPricePermanent;
				item.PriceEstimation = row.IsPropPriceEstimationNull() ? 0 : row.PropPriceEstimation;
				item.PriceBalance = row.IsPropPriceBalanceNull() ? 0 : row.PropPriceBalance;
				item.Gname = string.Empty;
			
				itemList.Add(item);
				// A fresh object per row is required; reusing one would fill the list with
				// references to a single object holding the last row's values.
				item = new ItemsListModel();
			}
			
			_log.InfoFormat("Найдено {0} объектов", itemList.Count);
			return itemList;
		}

		private List<ItemsListModel> GetDebtorsDebtsData(Guid _manprocID)
		{
			ItemsListModel item = new ItemsListModel();
			List<ItemsListModel> itemList = new List<ItemsListModel>();

			GALRIRIX.AMA.Data.ItemListDS dsProps = GALRIRIX.AMA.Data.BO.ItemListBO.GetDeptorDebtsByFilter(_manprocID, "", new System.Collections.ArrayList());
			for (int i = 0; i < dsProps.ItemList.Count; i++)
			{
				GALRIRIX.AMA.Data.ItemListDS.ItemListRow row = dsProps.ItemList[i];

				// A null item_deposit counts as false; Gname is never set here, so it stays null.
				item.Mortagee = !row.Isitem_depositNull() && row.item_deposit;
				item.Name = row.IsnameNull() ? string.Empty : row.name;
				item.PricePermanent = row.Isprice_permanentNull() ? 0 : row.price_permanent;
				item.PriceEstimation = row.Isprice_estimationNull() ? 0 : row.price_estimation;
				item.PriceBalance = row.Isprice_balanceNull() ? 0 : row.price_balance;
				item.Quantity		= row.IsquantityNull() ? 0 : row.quantity;
				itemList.Add(item);
				item = new ItemsListModel();
			}

			_log.InfoFormat("Найдено {0} объектов", itemList.Count);
			return itemList;
		}


		private List<ItemsListModel> GetItemsListData(Guid _manprocID)
		{
			ItemsListModel item = new ItemsListModel();
			List<ItemsListModel> itemList = new List<ItemsListModel>();

			// Reads the procedure's full item list, unlike the filtered debt query above.
			GALRIRIX.AMA.Data.ItemListDS dsProps = GALRIRIX.AMA.Data.BO.ItemListBO.GetList(_manprocID);
			for (int i = 0; i < dsProps.ItemList.Count; i++)
			{
				GALRIRIX.AMA.Data.ItemListDS.ItemListRow row = dsProps.ItemList[i];

				item.Mortagee = !row.Isitem_depositNull() && row.item_deposit;
				item.Name = row.IsnameNull() ? string.Empty : row.name;
				item.PricePermanent = row.Isprice_permanentNull() ? 0 : row.price_permanent;
				item.PriceEstimation = row.Isprice_estimationNull() ? 0 : row.price_estimation;
				// PriceBalance here comes from item_sum, not from a price_balance column.
				item.PriceBalance = row.Isitem_sumNull() ? 0 : row.item_sum;
				item.Quantity = row.IsquantityNull() ? 0 : row.quantity;
				item.Gname = string.Empty;

				itemList.Add(item);
				item = new ItemsListModel();
			}

			_log.InfoFormat("Найдено {0} объектов", itemList.Count);
			return itemList;
		}
	}
}
