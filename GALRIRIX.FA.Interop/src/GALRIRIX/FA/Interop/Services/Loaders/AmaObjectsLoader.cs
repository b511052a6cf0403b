/*
 * Collects the objects of a debtor's bankruptcy estate from the arbitration manager assistant
 * database as MassObjectModel entries. Three private readers each query one source for a manager
 * procedure id: debtor property, debtor debts and the item list. Each reader maps nullable columns
 * to an empty string or zero. getMassObjectsByInn first resolves the procedure id from an INN and
 * returns the combined list as JSON. Run as a BackgroundWorker after Init, OnDoWork imports the
 * first selected procedure into the analysis's MassObjectsJson inside a transaction. Messages is
 * recreated at the start of each gathering call and collects notes for the user.
 */
using log4net;
using Microsoft.Office.Interop.Word;
using GALRIRIX.AMA.Data;
using GALRIRIX.AMA.Data.BO;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Master;
using GALRIRIX.FA.Interop.Services.Master.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.ComponentModel;
using System.Web.Script.Serialization;

namespace GALRIRIX.FA.Interop.Services.Loaders
{
    /// <summary>
    /// Загрузчик объектов из Помощника АУ
    /// </summary>
    public class AmaObjectsLoader : BackgroundWorker, IDisposable
    {
        /// <summary>
        /// Лог
        /// </summary>
        private ILog _log = LogManager.GetLogger(typeof(AmaObjectsLoader));

        /// <summary>
        /// Объект финансового анализа в который будет загружен объект
        /// </summary>
        public CFinAnalysis CFin { get; set; }

        /// <summary>
        /// Progress is kept as a double so fractional steps add up exactly and is rounded only when
        /// read. For example, with three procedures each step is 33.33, which is reported as 33.
        /// </summary>
        private double _progressExact;
		private int _currentProgress
		{
			get
			{
				return (int)Math.Round(_progressExact);
			}
		}
		/// <summary>
		/// Starts at 100 and is replaced in OnDoWork by 100 divided by the number of selected
		/// procedures.
		/// </summary>
		private double _step = 100.0;
        ImportArgs _args;

        public string Inn { get; set; }

        public int AmaDeptorsCount { get; set; }

        public List<LoaderMessage> Messages { get; set; }

        JavaScriptSerializer _ser = new JavaScriptSerializer();


        /// <summary>
        /// Builds the list in a fixed order: property, then debts, then items. Unlike
        /// getMassObjectsByInn, it does no database check, adds no success message and serializes
        /// nothing.
        /// </summary>
        public List<MassObjectModel> getMassObjectsByManProcId(Guid _mpID)
        {
            Messages = new List<LoaderMessage>();
            List<MassObjectModel> _massObjectList = new List<MassObjectModel>();
            _massObjectList.AddRange(GetDebtorsData(_mpID));
            _massObjectList.AddRange(GetDebtorsDebtsData(_mpID));
            _massObjectList.AddRange(GetItemsListData(_mpID));
            _log.InfoFormat("Общее количество найденных объектов КМ: {0}", _massObjectList.Count);
            return _massObjectList;
        }
            
        /// <summary>
        /// Получить объекты конкурсной массы
        /// </summary>
        /// <returns></returns>
        public string getMassObjectsByInn(string inn)
        {
            // When the check fails, an empty JSON array is returned and Messages keeps whatever it
            // held before.
            if(!FinAnalysisLoader.CheckDb())
            {
                return "[]";
            }

            Messages = new List<LoaderMessage>();

            Inn = inn;
            List<MassObjectModel> _massObjectList = new List<MassObjectModel>();
            // The three queries run with whatever id comes back, including the default Guid
            // returned when no single open procedure was found.
            Guid _mpID = FindManagerProcedureByInn(inn);
            _massObjectList.AddRange(GetDebtorsData(_mpID));
            _massObjectList.AddRange(GetDebtorsDebtsData(_mpID));
            _massObjectList.AddRange(GetItemsListData(_mpID));
            _log.InfoFormat("Общее количество найденных объектов КМ: {0}",_massObjectList.Count);
            // The success note is added only when at least one object was gathered.
            if (_massObjectList.Count > 0)
            {
                Messages.Add(new LoaderMessage() { Title = "Объекты конкурсной массы успешно добавлены", Date = "", Description = "(будут отображены в отчете)" });
            }
            return _ser.Serialize(_massObjectList);
           
        }

        public bool saveMassObjectsToDB(string inn, Guid manProcID)
        {
            getMassObjectsByInn(inn);
            return true;
        }

        /// <summary>
        /// Must be called before the worker starts. BackgroundWorker.ReportProgress throws
        /// InvalidOperationException unless WorkerReportsProgress is true.
        /// </summary>
        public void Init(ImportArgs args)
        {
            _args = args;
            WorkerReportsProgress = true;
        }

        private void UpdateReport(int progress, string message)
		{
            _log.Info(message);
			ReportProgress(progress, message);
		}

		protected override void OnDoWork(DoWorkEventArgs e)
		{
			// The base call raises any subscribed DoWork handlers before the import runs.
			base.OnDoWork(e);

			try
			{
				// Keeps the ids of procedures flagged IsImport. Only the first one is loaded; the
				// count only sets the progress step.
				var procedureIds = _args.Procedures.Where(i => i.IsImport).Select(i => i.Id).ToList();

				var mpId = procedureIds.FirstOrDefault();

				// Edit mode and the transaction are opened before any read, so the catch block can
				// roll everything back.
				Home.Instance.StartEdit();
				Home.Instance.BeginTransaction();

                // The analysis is reloaded by CFin.Id, so CFin must be set beforehand. Changes go
                // to this reloaded instance.
                CFinAnalysis fin = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(CFin.Id);
                List<MassObjectModel> _massObj = getMassObjectsByManProcId(mpId);
                string _status = "Процесс завершен. Объектов конкурсной массы по выбранной процедуре не найдено";
                if (_massObj.Count > 0)
                {
                    // The stored JSON is replaced as a whole, and only when objects were found;
                    // otherwise it is left unchanged.
                    fin.MassObjectsJson = _ser.Serialize(_massObj);
                    _status = string.Format("Импорт завершен.Добавлено {0} объектов конкусрной массы. (Объекты будут отображены в отчете в разделе «Активы».)", _massObj.Count);
                }

                Home.Instance.CommitTransaction();

				// With two procedures selected the step is 50, so the single pass reports 50.
				_step = 100.0 / procedureIds.Count;
				_progressExact += _step;
				UpdateReport(_currentProgress,_status);
			}
			catch (Exception ex)
			{
				// Any failure rolls the whole transaction back, is logged and passed on to the
				// caller, which gets no progress report.
				Home.Instance.RollbackTransaction();
				_log.Error("Ошибка при импорте данных из Помощника АУ", ex);
				throw;
			}
		}

        /// <summary>
        /// Поиск единственной существующей процедуры в базе помощника арбитражного управляющего по ИНН предприятия
        /// </summary>
        /// <param name="inn">ИНН предприятия</param>
        /// <returns>Id процедуры</returns>
        public Guid FindManagerProcedureByInn(string inn)
        {
             // Takes the first debtor row for the INN and loads all of that debtor's procedures.
             // It keeps those not marked closed and returns an id only when exactly one remains.
             // Messages must already exist, because a note is added to it otherwise.
             _log.InfoFormat("Начинаю процесс поиска должника в базе ПАУ по инн {0}",inn);
             DeptorDS deptors = DeptorBO.GetDebtorByInn(inn);
             int amaCount = 0;
             // AmaDeptorsCount records the number of debtor rows. amaCount counts all procedures,
             // open or closed, and is only logged.
             AmaDeptorsCount = deptors != null ? deptors.Deptor.Count : 0; 
             if (deptors != null)
             {
                 Guid deptId = deptors.Deptor[0].deptor_id;
                 _log.InfoFormat("Начинается процесс поиска процедуры в базе ПАУ по deptor_id {0}", deptId);
                 ManagerProcedureDS managProc = ManagerProcedureBO.GetByDeptorId(deptId);
                 amaCount = managProc != null ? managProc.ManagerProcedure.Count : amaCount;
                 List<ManagerProcedureDS.ManagerProcedureRow> closedProcNotClosed = new List<ManagerProcedureDS.ManagerProcedureRow>();
                 if (managProc != null)
                 foreach (ManagerProcedureDS.ManagerProcedureRow mgr in managProc.ManagerProcedure)
                 {
                     if (!mgr.closed)
                     {
                         closedProcNotClosed.Add(mgr);
                     }

                 }
                 if (closedProcNotClosed.Count == 1)
                 {
                    var id = closedProcNotClosed.FirstOrDefault().manproc_id;

                    _log.InfoFormat("id процедуры из которой будут взяты объекты конкурсной массы : {0}", id);
                    return id;
                 }
                 // Added whenever the number of open procedures is anything but one; the default
                 // Guid is then returned below.
                 Messages.Add(new LoaderMessage() { Title = "Объекты конкурсной массы не добавлены", Date = "", Description = string.Format("(Найдено несколько открытых процедур на должника с инн {1}. Рекомендуется оставить только активную процедуру либо импортировать финанализ целиком)",amaCount,inn) });
             }

            _log.InfoFormat("Количество найденых для импорта процедур: {0}", amaCount);
             return new Guid();
        }

        /// <summary>
        /// Every property row is marked Mortagee, and its name fills both Name and Gname. GroupID
        /// takes the row ID, and Quantity is left at its default.
        /// </summary>
        private List<MassObjectModel> GetDebtorsData(Guid _manprocID)
        {
            MassObjectModel mom = new MassObjectModel();
            List<MassObjectModel> _mlist = new List<MassObjectModel>();
            DeptorsPropertyDS dpds = DeptorsPropertyBO.GetByFilter(_manprocID, "", new ArrayList());

            for (int i = 0; i < dpds.DeptorsProperty.Count; i++)
            {
                DeptorsPropertyDS.DeptorsPropertyRow row = dpds.DeptorsProperty[i];

                mom.Mortagee = true;
                mom.Name = row.IsPropNameNull() ? String.Empty : row.PropName;
                mom.GroupID = row.ID;
                mom.PricePermanent = row.IsPropPricePermanentNull() ? 0 : row.PropPricePermanent;
                mom.PriceEstimation = row.IsPropPriceEstimationNull() ? 0 : row.PropPriceEstimation;
                mom.PriceBalance = row.IsPropPriceBalanceNull() ? 0 : row.PropPriceBalance;
                mom.Gname = row.IsPropNameNull() ? String.Empty : row.PropName;
                _mlist.Add(mom);
                // A fresh model is created after each Add so the list never holds the same
                // instance twice.
                mom = new MassObjectModel();
            }
            _log.InfoFormat("Найдено {0} объектов", _mlist.Count);
            return _mlist;
        }

        /// <summary>
        /// Mortagee ends up true only when item_deposit is present and true; a null column counts
        /// as false.
        /// </summary>
        private List<MassObjectModel> GetDebtorsDebtsData(Guid _manprocID)
        {
            MassObjectModel mom = new MassObjectModel();
            List<MassObjectModel> _mlist = new List<MassObjectModel>();
            ItemListDS idl = ItemListBO.GetDeptorDebtsByFilter(_manprocID, "", new ArrayList());

            for (int i = 0; i < idl.ItemList.Count; i++)
            {
                ItemListDS.ItemListRow row = idl.ItemList[i];
                mom.Mortagee = true;
                mom.GroupID = row.group_id;
                mom.Mortagee = !row.Isitem_depositNull() && row.item_deposit;
                mom.Name = row.IsnameNull() ? String.Empty : row.name;
                mom.PricePermanent = row.Isprice_permanentNull() ? 0 : row.price_permanent;
                mom.PriceEstimation = row.Isprice_estimationNull() ? 0 : row.price_estimation;
                mom.PriceBalance = row.Isprice_balanceNull() ? 0 : row.price_balance;
                mom.Quantity = row.IsquantityNull() ? 0 : row.quantity;
                mom.Gname = row.Isg_nameNull() ? String.Empty : row.g_name;
                _mlist.Add(mom);
                mom = new MassObjectModel();
            }
            _log.InfoFormat("Найдено {0} объектов", _mlist.Count);
            return _mlist;
        }

        private List<MassObjectModel> GetItemsListData(Guid _manprocID)
        {
            MassObjectModel mom = new MassObjectModel();
            List<MassObjectModel> _mlist = new List<MassObjectModel>();
            ItemListDS idl = ItemListBO.GetList(_manprocID);

            for (int i = 0; i < idl.ItemList.Count; i++)
            {
                ItemListDS.ItemListRow row = idl.ItemList[i];

                mom.GroupID = row.group_id;
                mom.Mortagee = !row.Isitem_depositNull() && row.item_deposit;
                mom.Name = row.IsnameNull() ? String.Empty : row.name;
                mom.PricePermanent = row.Isprice_permanentNull() ? 0 : row.price_permanent;
                mom.PriceEstimation = row.Isprice_estimationNull() ? 0 : row.price_estimation;
                // Unlike the debts reader, this one takes the balance price from item_sum instead
                // of price_balance.
                mom.PriceBalance = row.Isitem_sumNull() ? 0 : row.item_sum;
                mom.Quantity = row.IsquantityNull() ? 0 : row.quantity;
                mom.Gname = row.Isg_nameNull() ? String.Empty : row.g_name;
                _mlist.Add(mom);
                mom = new MassObjectModel();
            }
            _log.InfoFormat("Найдено {0} объектов", _mlist.Count);
            return _mlist;
        }
    }
}
