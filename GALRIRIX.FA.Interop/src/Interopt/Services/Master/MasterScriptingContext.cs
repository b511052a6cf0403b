/*
 * Exposed to COM as the master form's bridge: it gathers data for a counterparty by tax number and
 * holds the edited counterparty model. StartCreationProcess records status messages, loads
 * balances and objects through two loaders, and reports progress through static events.
 * UpdateCurrentCounterparyPackage, the two field setters and getModelForApplication exchange the
 * model with the client as JSON or by property name. All state, including the model, the status
 * messages and the flags, is static, so every instance and every event subscriber sees the same
 * values.
 */
using Interopt.Services.Interfaces;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services;
using GALRIRIX.FA.Interop.Services.Loaders;
using GALRIRIX.FA.Interop.Services.Master.Models;
using GALRIRIX.FA.Interop.Services.Rosstat;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using GALRIRIX.Interop.Loaders;

namespace Interopt.Services.Master
{
    /// <summary>
    /// The instances raised in this file leave both Name and Status unset.
    /// </summary>
    public class ProcessEventArgs
    {
        public String Name { get; set; }
        public String Status { get; set; }
    }

    /// <summary>
    /// Payload carrying the balance list the loader returned for the tax number.
    /// </summary>
    public class RosstatBalancesFindedEventArgs
    {
        public List<BalancesByDateModel> BalancesByDate { get; set; }

        public RosstatBalancesFindedEventArgs(List<BalancesByDateModel> balancesByDate)
        {
            BalancesByDate = balancesByDate;
        }

    }

    /// <summary>
    /// Payload carrying the object list the second loader returned.
    /// </summary>
    public class ObjectImportEventsArgs
    {
        public List<MassObjectModel> AmaObjects { get; set; }

        public ObjectImportEventsArgs(List<MassObjectModel> amaObjects)
        {
            AmaObjects = amaObjects;
        }
    }


    [ComVisible(true)]
    public class MasterScriptingContext : IObfuscate
    {
        #region Логгер
        private static readonly ILog _log =
       LogManager.GetLogger(typeof(MasterScriptingContext));
        #endregion

        #region Закрепленные объекты

        //key - источник , value - сообщение
        private static Dictionary<string, LoaderMessage> _messagesDictionary
            = new Dictionary<string, LoaderMessage>();

        /// <summary>
        /// The field is static, so replacing the dictionary through this setter changes it for
        /// every instance.
        /// </summary>
        public static Dictionary<string, LoaderMessage> Statuses
        {
            get
            {
                return _messagesDictionary;
            }
            set
            {
                _messagesDictionary = value;
            }
        }


        #endregion

        #region Экшины и ивенты
        /// <summary>
        /// Events are static, so a handler attached once fires for calls made through any instance
        /// until it is removed.
        /// </summary>
        public delegate void DataFeedHasCompleeted(object sender, ProcessEventArgs args);
        public static event DataFeedHasCompleeted OnDataFeedHasCompleeted;

        public delegate void DataFeedHasStarted(object sender, ProcessEventArgs args);
        public static event DataFeedHasStarted OnDataFeedProcessStartedEvent;


        public delegate void MassObjectsHasImported(object sender, ObjectImportEventsArgs args);
        public static event MassObjectsHasImported OnAmaObjecthasImportedEvent;


        public delegate void RosstatBalancesFinded(object sender, RosstatBalancesFindedEventArgs args);
        public static event RosstatBalancesFinded OnRosstatBalancesFindedEvent;

        #endregion

        #region StartCreationProcess()

        /// <summary>
        /// Returns the last balance that the data service holds for the tax number, as JSON, or an
        /// empty string when it holds none.
        /// </summary>
        public string StartCreationProcess(string inn)
        {
            _log.Info("Начался процесс анализа данных");

            JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

            // The debtor-data message is stored under its own key before any loading starts.
            FillMessagesDict("Пробили", new LoaderMessage()
            {
                Title = "Найдены данные по должнику",
                Date = "",
                Description = "(поиск по «Пробили.ру»)"
            });


            // This event is raised without a null check, so a handler must be attached before the
            // method runs. The same holds for the import event below.
            OnDataFeedProcessStartedEvent(typeof(MasterScriptingContext), new ProcessEventArgs());

            var rosstatLoader = new GALRIRIX.Interop.Loaders.RosstatLoader();
            var amaLoader = new AmaLoader();
            // The same list instance goes to the found event and supplies the return value.
            var balancesDates = rosstatLoader.getLoadedItems(inn);
            var balancesHandler = OnRosstatBalancesFindedEvent;
            if (balancesHandler != null)
            {
                balancesHandler(typeof(GALRIRIX.Interop.Loaders.RosstatLoader), new RosstatBalancesFindedEventArgs(balancesDates));
            }
            // Set every time, even when no balances were found.
            IsNeedShowFormImportBalances = true;


            var amaObjects = amaLoader.getLoadedItems(inn);
            // Objects are announced only when the loader reports messages; otherwise they are
            // loaded but not passed on.
            if (amaLoader.isMessageExists)
            {
                OnAmaObjecthasImportedEvent(typeof(GALRIRIX.Interop.Loaders.RosstatLoader), new ObjectImportEventsArgs(amaObjects));

                // Every message goes under one key, so only the last one remains in Statuses.
                amaLoader.Messages.ForEach((LoaderMessage mess) =>
                {
                    FillMessagesDict("Объекты км", mess);
                });
            }
            // The completed event is raised at the end of the run.
            var completedHandler = OnDataFeedHasCompleeted;
            if (completedHandler != null)
            {
                completedHandler(typeof(GALRIRIX.Interop.Loaders.RosstatLoader), new ProcessEventArgs());
            }
            _log.Info("Завершен процесс анализа данных");

            // The last entry in loader order is returned; for three dates, that is the one at
            // index 2.
            if (balancesDates.Count > 0)
            {
                return serializer.Serialize(balancesDates[balancesDates.Count - 1]);
            }

            return String.Empty;

        }
        #endregion

        #region Helpers


        /// <summary>
        /// Adds the entry or replaces an existing one, so each key holds only its newest message.
        /// </summary>
        private static void FillMessagesDict(string key, LoaderMessage mess)
        {

            if (!_messagesDictionary.ContainsKey(key))
            {
                _messagesDictionary.Add(key, mess);
            }
            else
            {
                _messagesDictionary[key] = mess;
            }

        }


        #endregion


        #region Установка свойств контрагента
        /// <summary>
        /// Looks up a public property of the shared model by exact name and assigns the string. A
        /// missing property (null PropertyInfo) or a non-string property throws inside the try and
        /// is only logged, leaving the model unchanged.
        /// </summary>
        public void saveFieldAsPackageByPropExternal(string newValue, string prop)
        {
            PropertyInfo propInfo = Counterparty.GetType().GetProperty(prop);


            try
            {
                propInfo.SetValue(Counterparty, newValue, null);

            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Same assignment as above, preceded by a call to the finance-analysis facade. An
        /// exception from that call is not caught here.
        /// </summary>
        public void updateFieldFromForm(string neValue, string prop)
        {
            PropertyInfo propInfo = Counterparty.GetType().GetProperty(prop);
            var finfacade = GALRIRIX.BLL.Home.Instance.FinAnalizFacade;

            finfacade.GetFinAnalysisForPFinAnalysisList();

            try
            {
                propInfo.SetValue(Counterparty, neValue, null);

            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }

        }
        #endregion


        #region Методы для вызова из формы.


        /// <summary>
        /// The shared model starts as an empty CounterpartyModel, so readers see a non-null model
        /// until something assigns null.
        /// </summary>
        private static CounterpartyModel counterparty = new CounterpartyModel();

        public static CounterpartyModel Counterparty
        {
            get
            {
                return counterparty;
            }
            set
            {
                counterparty = value;
            }
        }

        public static bool IsApplicationValid { get; set; }



        /// <summary>
        /// Swaps in the model sent by the client but carries over the previous model's balances and
        /// objects, so client JSON cannot replace them.
        /// </summary>
        public void UpdateCurrentCounterparyPackage(string jsonCounterparty)
        {
            var currentDates = Counterparty.BalancesByDate;
            var currentAmaObjects = Counterparty.AmaObjects;

            var cp = getCounterpartyFromExternalJson(jsonCounterparty);
            var finfacade = GALRIRIX.BLL.Home.Instance.FinAnalizFacade;

            finfacade.GetFinAnalysisForPFinAnalysisList();

            Counterparty = cp;

            Counterparty.BalancesByDate = currentDates;
            Counterparty.AmaObjects = currentAmaObjects;



        }

        /// <summary>
        /// Set by StartCreationProcess; nothing in this file resets it.
        /// </summary>
        public static bool IsNeedShowFormImportBalances = false;
        private CounterpartyModel getCounterpartyFromExternalJson(string jsonCounterparty)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            var cph = serializer.Deserialize<CounterpartyModel>(jsonCounterparty);

            return cph;
        }

        public string getModelForApplication()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

            // Serializes the whole shared model, balances and objects included, for the client.
            return serializer.Serialize(Counterparty);
        }

        public void setApplicationState(bool state)
        {
            IsApplicationValid = state;
        }

      

        #endregion


        #region IObfuscate

        /// <summary>
        /// Errors are logged at Info level and become an empty string, so a failure reads as an
        /// empty answer.
        /// </summary>
        public string makeRequestExternal(string type, string parameters)
        {
            var result = string.Empty;

            try
            {
                result = GALRIRIX.BLL.Home.Instance.RequestsFacade.GetRequestByType(type, parameters);
            }
            catch (Exception ex)
            {
                _log.InfoFormat("{0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Unlike in the report context, GetContent, SaveReportToDb and TraceLog throw
        /// NotSupportedException here.
        /// </summary>
        public string GetContent()
        {
            throw new NotSupportedException();
        }

        public void SaveReportToDb(string content)
        {
            throw new NotSupportedException();
        }

        public void TraceLog(string message)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
