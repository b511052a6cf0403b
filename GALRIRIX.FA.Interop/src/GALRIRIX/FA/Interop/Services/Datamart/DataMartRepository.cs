/*
 * Supplies the datamart services with data taken from the global Home.Instance: the active
 * financial analysis, its debtor, the unpacked online license, proxy settings, and the datamart
 * URL from the app config. The analysis and debtor are fetched again on every property read, so
 * they always reflect whichever analysis is active at that moment. GetManagerByCurrentDebtor sends
 * the debtor's INN as a "manager-name-by-debtor" request and deserializes the JSON answer. It
 * returns the first full name, and any failure or empty answer comes back as an empty string.
 */
using System;
using DatamartClient.Interfaces;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.BLL.Domain;
using GALRIRIX.BLL.Domain.Structures;
using GALRIRIX.FA.Interop.Services.Datamart.Interfaces;
using GALRIRIX.FA.Interop.Services.Deals.Helpers;
using GALRIRIX.FA.License.ServerLicense.Models;
using System.Configuration;
using System.Linq;
using System.Web.Script.Serialization;

namespace GALRIRIX.FA.Interop.Services.Datamart
{
    /// <summary>
    /// Репозиторий для взаимодействия с витриной
    /// </summary>
    public class DatamartRepository : IDatamartRepository
    {
        #region Свойства

        private static ILog _log = LogManager.GetLogger(typeof(DatamartRepository));

        public CFinAnalysis CurrentFinAnalysis
        {
            get
            {
                var id = Home.Instance.ActiveFinAnalysisId;
                // A null ActiveFinAnalysisId means no analysis is open, and the facade is only
                // queried when an id is present.
                return id == null ? null : Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>(id.Value);
            }
        }

        public CParty CurrentDebtor
        {
            get { return CurrentFinAnalysis?.Deptor; }
        }

        public license_unpacked CurrentOnlineLicense
        {
            get { return Home.Instance.UnpackedOnlineLicense; }
        }

        /// <summary>
        /// Url витрины данных
        /// </summary>
        public static string DatamartUrl
        {
            get
            {
                // Any exception while reading the setting is logged and turned into null, so the
                // default DatamartController constructor receives null instead of an exception.
                try
                {
                    return ConfigurationManager.AppSettings["DataMartUrl"];
                }
                catch (Exception ex)
                {
                    _log.ErrorFormat("Ошибка получения url для витрины данных из конфига:{0}", ex.Message);
                    return null;
                }
           }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Получает имя (ФИО) АУ из аналитической части
        /// </summary>
        /// <returns></returns>
        public string GetManagerByCurrentDebtor()
        {
            try
            {
                // Each read of CurrentDebtor re-queries the facade, and here it is read twice:
                // once for this check and once for the INN.
                if (CurrentDebtor == null)
                {
                    return string.Empty;
                }

                // The length limit is raised to int.MaxValue so a large JSON answer does not
                // exceed the serializer's default maximum.
                var jss = new JavaScriptSerializer().SetMaxJsonLengthAsMaxValue();

                var debtorINN = CurrentDebtor.INN;
                var json = Home.Instance.RequestsFacade.GetRequestByType("manager-name-by-debtor", debtorINN);
                var collection = jss.Deserialize<ManagerNameParams[]>(json);

                // An empty array yields an empty string. When several names come back, only the
                // first element's FullName is used.
                if (collection.Count() == 0)
                {
                    return string.Empty;
                }

                return collection.ElementAt(0).FullName;
            }
            catch (Exception ex)
            {
                // Request and deserialization failures are logged with message and stack trace.
                // They return the same empty string as "no debtor" or "no match".
                _log.ErrorFormat("Ошибка получения АУ по должнику: {0}", ex.Message);
                _log.Error(ex.StackTrace);
                return string.Empty;
            }
        }

        public ProxySettings GetProxySettings()
        {
            return Home.Instance.GetProxySettings();
        }

        #endregion
    }
}
