/*
 * Decides whether bankruptcy estate data for the current debtor can be pulled from the data mart,
 * and fetches it. Access is checked once through the client's Auth call with the repository's
 * online license. The estate XML is then downloaded by the debtor's INN, deserialized and kept for
 * the life of the instance. IsHasMassObjectData depends on both of these steps, and
 * IsShowImportInstruction combines it with the manager name lookup. Failures are logged and turned
 * into empty strings, null or false rather than thrown, except in IsAlreadyImported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using System.Xml.Serialization;
using log4net;
using GALRIRIX.FA.Interop.Services.Datamart.Interfaces;
using GALRIRIX.FA.Interop.Services.Datamart.Model;
using GALRIRIX.FA.Interop.Services.Master.Models;

namespace GALRIRIX.FA.Interop.Services.Datamart.Import
{
    /// <summary>
    /// a. Отображать кнопку "Получить данные по должнику" в карточке менеджера 
    /// "Необходимо обновить сведения о составе должника", если:
    /// 1. есть лицензия на ВД
    /// 2. в (ВД) есть данные о ОРИ КМ (= ИКМ)
    /// 3. в АУ БД заполнено хоть одно поле в табл. массдокументов (= пусто или нет)
    /// Нажатие на кнопку должно приводить к заполнению таблицы массдокументов данными о ИКМ из ВД
    /// </summary>
    public class DatamartImportKM
    {
        private readonly DatamartClient.Interfaces.IDatamartClient _datamartClient;
        private readonly IDatamartRepository _datamartRepository;

        private static readonly ILog _log = LogManager.GetLogger(typeof(DatamartImportKM));
        /// <summary>
        /// Deserialized estate, filled on the first successful fetch and returned from then on
        /// without another request.
        /// </summary>
        private Оперативно_рабочая_информация_о_конкурсной_массе _bankruptcyEstateFromDatamart;
        /// <summary>
        /// The nullable flags act as caches: null means not yet computed, and once a value is set
        /// it is returned without calling the client again.
        /// </summary>
        private bool? _isHasMassObjectData;
        private bool? _isHasAccessDatamart;
        /// <summary>
        /// Only a non-empty name is kept, so an empty or null lookup result is requested again on
        /// the next read.
        /// </summary>
        private string _managerNameForDebtor;


        public DatamartImportKM(DatamartClient.Interfaces.IDatamartClient datamartClient, IDatamartRepository datamartRepository)
        {
            _datamartClient = datamartClient;
            _datamartRepository = datamartRepository;
        }

        /// <summary>
        /// Builds the link with fauth set to arguments prepared from the license id, email, debtor
        /// INN and "km". Returns an empty string when there is no license or when anything throws,
        /// for example when there is no current debtor.
        /// </summary>
        public string GetUrlToGo()
        {
            try
            {
                if (_datamartRepository.CurrentOnlineLicense == null)
                {
                    _log.Error("Витрина данных: не удалось получить данные о лицензии");
                    return string.Empty;
                }

                var arguments = _datamartClient.PrepareUrlArguments(_datamartRepository.CurrentOnlineLicense.license_id, _datamartRepository.CurrentOnlineLicense.email, "", _datamartRepository.CurrentDebtor.INN, "km", null);
                var url = _datamartClient.BaseAuthUrl + "?fauth=" + arguments;
                return url;
            }
            catch (Exception e)
            {
                _log.Error("Витрина данных: непредвиденная ошибка");
                _log.Error(e.StackTrace);
                return string.Empty;
            }
        }
        
        public Оперативно_рабочая_информация_о_конкурсной_массе GetBankruptcyEstateFromDatamart()
        {
            try
            {
                // This check comes first so no download is attempted without confirmed access, and
                // it runs the Auth call if that has not been made yet.
                if (!IsHasAccessDatamart) return null;

                if (_bankruptcyEstateFromDatamart == null)
                {
                    var bankruptcyEstateAsXml = _datamartClient.GetKM(_datamartRepository.CurrentDebtor.INN);
                    // An empty response returns null without being cached, so the next call asks
                    // the client again.
                    if (string.IsNullOrEmpty(bankruptcyEstateAsXml)) return null;
                    var xmlSerializer = new XmlSerializer(typeof(Оперативно_рабочая_информация_о_конкурсной_массе));
                    using (TextReader reader = new StringReader(bankruptcyEstateAsXml))
                    {
                        _bankruptcyEstateFromDatamart = (Оперативно_рабочая_информация_о_конкурсной_массе)xmlSerializer.Deserialize(reader);
                    }
                }
                return _bankruptcyEstateFromDatamart;
            }
            catch (Exception e)
            {
                _log.ErrorFormat("Витрина данных: ошибка при разборе XML (конкурсная масса), {0}", e.Message);
                _log.Error(e.StackTrace);
                return null;
            }

        }

        public bool IsHasMassObjectData
        {
            get
            {
                if (!IsHasAccessDatamart) return false;
                if (_datamartRepository.CurrentDebtor == null) return false;
                // A null estate, including one from a failed parse, is stored as false and not
                // retried for this instance.
                if (_isHasMassObjectData == null)
                {
                    var bankruptcyEstate = GetBankruptcyEstateFromDatamart();
                    _isHasMassObjectData = bankruptcyEstate != null;
                }
                return _isHasMassObjectData.Value;
            }
        }

        public bool IsHasAccessDatamart
        {
            get
            {
                try
                {
                    // Without a license the flag is forced to false, which also keeps the next
                    // step from dereferencing a null license.
                    if (_datamartRepository.CurrentOnlineLicense == null)
                    {
                        _isHasAccessDatamart = false;
                    }
                    if (_isHasAccessDatamart == null)
                    {
                        // When Auth returns, its answer is cached whether it is true or false, so
                        // it runs at most once per instance.
                        _isHasAccessDatamart = _datamartClient.Auth(_datamartRepository.CurrentOnlineLicense.license_id, _datamartRepository.CurrentOnlineLicense.email, null);
                    }
                    return _isHasAccessDatamart.Value;
                }
                catch (Exception e)
                {
                    _log.ErrorFormat("Ошибка проверки доступа к Винтрине данных:{0}", e.Message);
                    _log.Error(e.StackTrace);
                    return false;
                }
            }
        }
        
        public bool IsAlreadyImported
        {
            get
            {
                if (string.IsNullOrEmpty(_datamartRepository.CurrentFinAnalysis.MassObjectsJson)) return false;

                var serializer = new JavaScriptSerializer();
                // Lifts the serializer's default length limit so that a large stored list
                // deserializes instead of throwing.
                serializer.MaxJsonLength = Int32.MaxValue;
                var json = _datamartRepository.CurrentFinAnalysis.MassObjectsJson;
                var massObjects = serializer.Deserialize<List<MassObjectModel>>(json);
                // An empty JSON array counts as not imported, the same as an empty or missing
                // string.
                if (massObjects.Count == 0) return false;

                return true;
            }
        }
        /// <summary>
        /// ФИО менеджера, у которого он данные выгружены в текущей Витрине данных
        /// </summary>
        public string ManagerNameForDebtor
        {
            get
            {
                if (string.IsNullOrEmpty(_managerNameForDebtor))
                {
                    _managerNameForDebtor = _datamartRepository.GetManagerByCurrentDebtor();
                }
                return _managerNameForDebtor;
            }
        }

        /// <summary>
        /// Нужно показывать инструкцию про выгрузку информации по КМ в том случае, если
        /// IsHasMassObjectData == false
        /// ManagerNameForDebtor не пустое
        /// </summary>
        public bool IsShowImportInstruction
        {
            // True only when no estate data was obtained but a manager name is known. For example,
            // access denied makes IsHasMassObjectData false, and a non-empty name then gives true.
            // If estate data exists, the short-circuit skips the manager lookup entirely.
            get { return !this.IsHasMassObjectData && !string.IsNullOrEmpty(this.ManagerNameForDebtor); }
        }

        public string CurrentEmail
        {
            get
            {
                // Gives an empty string rather than null when there is no license.
                if (_datamartRepository.CurrentOnlineLicense != null)
                    return _datamartRepository.CurrentOnlineLicense.email;
                return string.Empty;
            }
        }

    }
}
