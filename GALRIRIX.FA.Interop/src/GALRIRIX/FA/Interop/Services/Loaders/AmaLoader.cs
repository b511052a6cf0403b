/*
 * Collects items for one procedure from the GALRIRIX.AMA.Data business objects and maps them into
 * MassObjectModel lists. The procedure id comes either from the caller or from
 * FindManagerProcedureByInn, which accepts a debtor only when it has exactly one open procedure.
 * Three readers, one per table, are always concatenated in the same order: property rows, debt
 * rows, then item-list rows. OnDoWork serializes that list into the active analysis's
 * MassObjectsJson inside a transaction and reports progress. getLoadedItems instead returns the
 * list directly and leaves report notes in Messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using log4net;
using GALRIRIX.AMA.Data;
using GALRIRIX.AMA.Data.BO;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Master.Models;


namespace GALRIRIX.FA.Interop.Services.Loaders
{
    /// <summary>
    /// Загрузчик для помощника АУ
    /// </summary>
    public class AmaLoader : BaseLoader
    {
        private readonly ILog _log = LogManager.GetLogger(typeof(AmaLoader));

        #region Свойства

        /// <summary>
        ///     Текущий финанализ
        /// </summary>
        public CFinAnalysis CFin { get; set; }

        /// <summary>
        /// Set by FindManagerProcedureByInn to the number of debtor rows found for the INN, or 0
        /// when the lookup returns nothing.
        /// </summary>
        public int AmaDeptorsCount { get; set; }

        #endregion

        #region Публичные методы



        /// <summary>
        /// метод сбора данных объектов конкусной массы по id процедуры
        /// </summary>
        /// <param name="_mpID"></param>
        /// <returns></returns>
        public List<MassObjectModel> getMassObjectsByManProcId(Guid _mpID)
        {
            // Messages is replaced rather than cleared, so each run starts a fresh report.
            Messages = new List<LoaderMessage>();
            var result = new List<MassObjectModel>();
            // The order of these calls fixes the order of objects in the result and therefore in
            // the stored JSON.
            result.AddRange(GetDebtorsData(_mpID));
            result.AddRange(GetDebtorsDebtsData(_mpID));
            result.AddRange(GetItemsListData(_mpID));
            _log.InfoFormat("Общее количество найденных объектов КМ: {0}",result.Count);
            return result;

        }


        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="args"></param>
        public override void Init(ImportArgs args)
        {
            base.Init(args);
        }

        public List<MassObjectModel> getLoadedItems(string inn)
        {
            Messages = new List<LoaderMessage>();


        Inn = inn;

            var result = new List<MassObjectModel>();

            // When the database check fails, the result is empty and no message is added, so the
            // caller sees neither success nor a warning.
            if (!FinAnalysisLoader.CheckDb()) return result;

            //поиск id процедуры по инн
            Guid _mpID = FindManagerProcedureByInn(inn);


            // If no single open procedure was found, _mpID is Guid.Empty and the three queries
            // still run with that id.
            result.AddRange(GetDebtorsData(_mpID));
            result.AddRange(GetDebtorsDebtsData(_mpID));
            result.AddRange(GetItemsListData(_mpID));


            _log.InfoFormat("Общее количество найденных объектов КМ: {0}", result.Count);

            // A success message is added only when at least one object came back. Warnings from
            // FindManagerProcedureByInn remain in Messages either way.
            if (result.Count > 0)
            {
                Messages.Add(new LoaderMessage()
                {
                    Title = "Объекты конкурсной массы успешно добавлены" ,
                    Date = "",
                    Description = "(будут отображены в отчете)"
                });
            }
            

            return result;
        }

        /// <summary>
        ///     Запуск загрузки
        /// </summary>
        /// <param name="e"></param>

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);

            try
            {
                // Only procedures marked IsImport count, and only the first of them is imported.
                // With none marked, manProcId is Guid.Empty.
                var procIds = Args.Procedures.Where(i => i.IsImport).Select(i => i.Id).ToList();

                var manProcId = procIds.FirstOrDefault();

                    Home.Instance.StartEdit();
                    Home.Instance.BeginTransaction();

                    // CFin must be set before the run; otherwise the null access is caught below
                    // and the transaction is rolled back.
                    var currentFA = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(CFin.Id);

                    var massObjectModel = getMassObjectsByManProcId(manProcId);


                    string msg = "Процесс завершен. Объектов конкурсной массы по выбранной процедуре не найдено";
                    // MassObjectsJson is replaced only when objects were found. With none, the old
                    // value stays and the transaction is still committed.
                    if (massObjectModel.Count > 0)
                    {
                       currentFA.MassObjectsJson = Serializer.Serialize(massObjectModel);
                       msg = string.Format("Импорт завершен. Добавлено {0} объектов конкурсной массы.\r\nОбъекты будут отображены в отчете в разделе «Активы».",
                        massObjectModel.Count);
                    }

               

                    Home.Instance.CommitTransaction();

                    // Step is 100 divided by the number of marked procedures, for example 50 for
                    // two. With none, the floating-point division yields infinity instead of
                    // throwing.
                    Step = 100.0 / procIds.Count;
                    ProgressExact += Step;
                    UpdateReport(CurrentProgress, msg);
            }
            catch (Exception ex)
            {
                // Any failure rolls back and is only logged, and no progress report is sent.
                Home.Instance.RollbackTransaction();
                _log.Error("Ошибка при импорте данных из Помощника АУ", ex);
            }
        }

        #endregion

        #region Приватные методы

        /// <summary>
        /// Метод поиска id процедуры у должника по инн
        /// </summary>
        /// <param name="inn"></param>
        /// <returns></returns>
        public Guid FindManagerProcedureByInn(string inn)
        {
            _log.InfoFormat("Начинаю процесс поиска должника в базе ПАУ по инн {0}", inn);

            // When a debtor set comes back, only its first row is used, so the set must hold at
            // least one row.
            var accDebtors = DeptorBO.GetDebtorByInn(inn);
            int manProcCount = 0;
            AmaDeptorsCount = accDebtors != null ? accDebtors.Deptor.Count : 0;
            if (accDebtors != null)
            {
                var debtorId = accDebtors.Deptor[0].deptor_id;

                _log.InfoFormat("Начинается процесс поиска процедуры в базе ПАУ по deptor_id {0}", debtorId);

                var manProcs = ManagerProcedureBO.GetByDeptorId(debtorId, null);
                // manProcCount counts every procedure of the debtor, closed ones included, and is
                // used only for logging.
                manProcCount = manProcs != null ? manProcs.ManagerProcedure.Count : manProcCount;

                var tmp = new List<ManagerProcedureDS.ManagerProcedureRow>();
                if (manProcs != null)
                foreach (var proc in manProcs.ManagerProcedure)
                {
                    if (!proc.closed)
                    {
                        tmp.Add(proc);
                    }
                }

                // Exactly one open procedure is required. Three procedures with one open return
                // that one's id, while none or two open fall to the else branch, add a report
                // message and end with Guid.Empty.
                if (tmp.Count == 1)
                {
                    Guid? manProcId = tmp.FirstOrDefault().manproc_id;
                    _log.InfoFormat("id процедуры из которой будут взяты объекты конкурсной массы : {0}", manProcId);
                    return (Guid)manProcId;
                }
                else
                {
                    string desc = string.Format("(Найдено несколько открытых процедур на должника с инн {1}. Рекомендуется оставить только активную процедуру либо импортировать финанализ целиком)", manProcCount, inn);

                    var reportSection = "Объекты конкурсной массы не добавлены";
                    Messages.Add(new LoaderMessage()
                    {
                        Title = reportSection,
                        Date = "",
                        Description = desc
                    });
                }
            }

            _log.InfoFormat("Количество найденых для импорта процедур: {0}", manProcCount);

            // new Guid() is Guid.Empty, the value callers receive when no single open procedure
            // was found.
            return new Guid();
        }


        #endregion

        #region Заполнение таблиц

        /// <summary>
        ///     Данные по имуществу
        /// </summary>
        private List<MassObjectModel> GetDebtorsData(Guid _manprocID)
        {
            var newItem = new MassObjectModel();
            List<MassObjectModel> result = new List<MassObjectModel>();
            var deptorsProperties = DeptorsPropertyBO.GetByFilter(_manprocID, "", new System.Collections.ArrayList());
            for (int i = 0; i < deptorsProperties.DeptorsProperty.Count; i++)
            {
                var @item = deptorsProperties.DeptorsProperty[i];
                // Every property row gets Mortagee = true, and both Name and Gname take PropName,
                // while GroupID takes the row's ID.
                newItem.Mortagee = true;
                newItem.Name = @item.IsPropNameNull() ? string.Empty : @item.PropName;
                newItem.GroupID = @item.ID;
                // Null numeric columns map to 0 and null text maps to an empty string, so no nulls
                // reach the model from these rows.
                newItem.PricePermanent = item.IsPropPricePermanentNull() ? 0 : item.PropPricePermanent;
                newItem.PriceEstimation = item.IsPropPriceEstimationNull() ? 0 : item.PropPriceEstimation;
                newItem.PriceBalance = item.IsPropPriceBalanceNull() ? 0 : item.PropPriceBalance;
                newItem.Gname = @item.IsPropNameNull() ? string.Empty : @item.PropName;
                result.Add(newItem);
                // A fresh MassObjectModel is created after each Add. Reusing one instance would
                // make every list entry the same object holding the last row's values.
                newItem = new MassObjectModel();
            }
            _log.InfoFormat("Найдено {0} объектов", result.Count);
            return result;
        }

        /// <summary>
        ///     Данные по дебиторской задолженности
        /// </summary>
        private List<MassObjectModel> GetDebtorsDebtsData(Guid _manprocID)
        {
            var newItem = new MassObjectModel();
            List<MassObjectModel> result = new List<MassObjectModel>();
            var debtorsDebts = ItemListBO.GetDeptorDebtsByFilter(_manprocID, "", new System.Collections.ArrayList());
            for (int i = 0; i < debtorsDebts.ItemList.Count; i++)
            {
                var @item = debtorsDebts.ItemList[i];
                newItem.Mortagee = true;
                newItem.GroupID = @item.group_id;
                // This overrides the true set two lines above, giving false when item_deposit is
                // null.
                newItem.Mortagee = !@item.Isitem_depositNull() && @item.item_deposit;
                newItem.Name = @item.IsnameNull() ? string.Empty : @item.name;
                newItem.PricePermanent = @item.Isprice_permanentNull() ? 0 : @item.price_permanent;
                newItem.PriceEstimation = @item.Isprice_estimationNull() ? 0 : @item.price_estimation;
                newItem.PriceBalance = @item.Isprice_balanceNull() ? 0 : @item.price_balance;
                newItem.Quantity = @item.IsquantityNull() ? 0 : @item.quantity;
                newItem.Gname = @item.Isg_nameNull() ? string.Empty : @item.g_name;
                newItem.Unit = @item.IsvalutaNull() ? string.Empty : @item.valuta;
                result.Add(newItem);
                newItem = new MassObjectModel();
            }
            _log.InfoFormat("Найдено {0} объектов", result.Count);
            return result;
        }

        /// <summary>
        ///     Данные по финансовым активам
        /// </summary>
        private List<MassObjectModel> GetItemsListData(Guid _manprocID)
        {
            var newItem = new MassObjectModel();
            List<MassObjectModel> result = new List<MassObjectModel>();

            var itemsList = ItemListBO.GetList(_manprocID);
            for (int i = 0; i < itemsList.ItemList.Count; i++)
            {
                var @item = itemsList.ItemList[i];
                // Zero counts the same as null for both amounts, so PriceBalance falls back from
                // price_balance to item_sum to 0. Balance 200 with sum 1500 gives 200, balance 0
                // with sum 1500 gives 1500, and both null gives 0.
                var balanceIsNull = @item.Isprice_balanceNull() || @item.price_balance == 0;
                var sumIsNull = @item.Isitem_sumNull() || @item.item_sum == 0;
                var sum = balanceIsNull ? (sumIsNull ? 0 : @item.item_sum) : @item.price_balance;
                newItem.GroupID = @item.group_id;
                newItem.Mortagee = !@item.Isitem_depositNull() && @item.item_deposit;
                newItem.Name = @item.IsnameNull() ? string.Empty : @item.name;
                newItem.PricePermanent = @item.Isprice_permanentNull() ? 0 : @item.price_permanent;
                newItem.PriceEstimation = @item.Isprice_estimationNull() ? 0 : @item.price_estimation;
                newItem.PriceBalance = sum;
                newItem.Quantity = @item.IsquantityNull() ? 0 : @item.quantity;
                newItem.Gname = @item.Isg_nameNull() ? string.Empty : @item.g_name;
                newItem.Unit = @item.IsvalutaNull() ? string.Empty : @item.valuta;
                result.Add(newItem);
                newItem = new MassObjectModel();
            }
            _log.InfoFormat("Найдено {0} объектов", result.Count);
            return result;
        }

        #endregion


    }
}
