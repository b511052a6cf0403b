/*
 * Connects a datamart client to a repository and hands out the import and export services built on
 * both. The constructor applies the repository's proxy settings to the client before any service
 * can be requested, so every service works through the same already configured client.
 */
using System;
using DatamartClient;
using DatamartClient.Interfaces;
using log4net;
using GALRIRIX.FA.Interop.Services.Datamart.Export;
using GALRIRIX.FA.Interop.Services.Datamart.Import;

namespace GALRIRIX.FA.Interop.Services.Datamart
{
    /// <summary>
    /// Работа с витриной данных
    /// </summary>
    public class DatamartController
    {
        private readonly IDatamartClient _datamartClient;
        private readonly Interfaces.IDatamartRepository _datamartRepository;
        private static ILog _log = LogManager.GetLogger(typeof(DatamartController));

        /// <summary>
        /// FromPrintFA is declared equal to PrintReport, so both names are the same value and
        /// cannot be told apart at run time.
        /// </summary>
        public enum ImportMassObjectFromDatamartSender { MenuItem, PrintReport, FromPrintFA = PrintReport }   

        #region Конструкторы

        /// <summary>
        /// The URL comes from the DataMartUrl app setting, which is null if reading the config
        /// failed.
        /// </summary>
        public DatamartController() : this(new Client(DatamartRepository.DatamartUrl), new DatamartRepository()) { }

        public DatamartController(IDatamartClient datamartClient, Interfaces.IDatamartRepository datamartRepository)
        { 
            _datamartClient = datamartClient;
            _datamartRepository = datamartRepository;

            PrepareProxySettings();
        }

        #endregion

        #region Методы

        /// <summary>
        /// Подготовка настроек прокси
        /// </summary>
        private void PrepareProxySettings()
        {
            try
            { 
                var proxySettings = _datamartRepository.GetProxySettings();
                // Proxy fields are copied only when settings exist and USE_PROXY is set; otherwise
                // the client keeps its own values.
                if (proxySettings != null && proxySettings.USE_PROXY)
                {
                    _datamartClient.ProxyHost = proxySettings.PROXY_ADDRESS;
                    // int.Parse throws on an empty or non-numeric port. The catch below logs it,
                    // leaving ProxyHost assigned but login and password not.
                    _datamartClient.ProxyPort = int.Parse(proxySettings.PROXY_PORT);
                    _datamartClient.ProxyLogin = proxySettings.PROXY_LOGIN;
                    _datamartClient.ProxyPassword = proxySettings.PROXY_PASSWORD;
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка при настройке прокси для клиента: {0}", ex.Message);
                _log.Error(ex.StackTrace);
            }
        }

        #endregion

        #region Сервисы

        /// <summary>
        /// Сервис импорта конкурсной массы
        /// </summary>
        public DatamartImportKM ImportKMService
        {
            // A new service object is built on each property read, and all of them share this
            // controller's client and repository.
            get { return new DatamartImportKM(_datamartClient, _datamartRepository); }
        }

        /// <summary>
        /// Сервис экспорта сделок
        /// </summary>
        public DatamartExportDeals ExportDealsService
        {
            get { return new DatamartExportDeals(_datamartClient, _datamartRepository); }
        }

        #endregion
    }
}
