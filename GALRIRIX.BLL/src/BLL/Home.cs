/*
 * Application-wide home object, created lazily as a thread-safe singleton. It sets database
 * connection values, registers this product's facades and fronts the licence context for status,
 * module checks, request packages and support keys. Most licence calls are serialized on _lockLic,
 * and the licence context is replaced whenever online registration reports success. Init closes
 * the main session, checks the licence, connects, checks the database version and records the
 * outcome in _initialized and _connected. Database upgrades come from a chain of SQL scripts, each
 * moving one minor version, and are run by an UpdateDBFA worker.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using GALRIRIX.FA.License;
using GALRIRIX.FA.License.ServerLicense.Models;
using GALRIRIX.FA.License.LicenseOnline.Controllers;
using System.ComponentModel;
using GALRIRIX.FA.License.LicenseOnline;
using GALRIRIX.License;

namespace GALRIRIX.BLL
{
    public class Home : BaseHome
    {
        /// <summary>
        /// Volatile so that the double-checked read in Instance sees a fully assigned reference.
        /// </summary>
        private static volatile Home _instance;
        private static volatile object _lock = new object();
        private static volatile object _lockLic = new object();
        
        public const string OWNER_COMPANY_FOR_COPYRIGHTS_TEXT = "ООО «Пример»";

        public const string SUPPORT_EMAIL_TEXT = "support@vendor.example";
        public const string INFO_EMAIL_TEXT = "info@vendor.example";

        /// <summary>
        /// Keys passed as the first RegModule argument in FillModules.
        /// </summary>
        private static string DOCTPL = "YIRTFGB";
        private static string PROCTPL = "MZQBYIV";
        private static string FLOITEMS = "PMDXWCB";

        public const string PRODUCT_NAME_TEXT = "FАнализ";
        /// <summary>
        /// Static and shared by all code. Its default value means the trial edition.
        /// </summary>
        public static PRODUCT_TYPES PROGRAM_TYPE;

        public static string GetProgramEditionText()
        {
            // Any non-default product type reports Pro; only the default value reports Trial.
            return (Home.PROGRAM_TYPE != default(PRODUCT_TYPES) ? "Pro" : "Trial");
        }

        /// <summary>
        /// Builds a new dictionary on each access. PRODUCT_VERSION picks its entry with the latest
        /// date, and IsLegalVersion looks up that entry's release date.
        /// </summary>
        private static Dictionary<Version, DateTime> ReleaseVersions
        {
            get
            {
                return new Dictionary<Version, DateTime>()
                {
                    {new Version(1, 9, 0, 0  ), new DateTime(2020, 04, 20) },
                    {new Version(1, 9, 0, 1  ), new DateTime(2020, 04, 20) },
                    {new Version(2, 0, 0, 0  ), new DateTime(2020, 08, 18) },
                    {new Version(2, 1, 0, 0  ), new DateTime(2020, 11, 17) },
                    {new Version(2, 2, 0, 0  ), new DateTime(2021, 04, 13) },
                    {new Version(2, 3, 0, 0  ), new DateTime(2021, 08, 3) },
                    {new Version(2, 4, 0, 0  ), new DateTime(2026, 1, 27) }
                };
            }
        }
        /// <summary>
        /// Computed once, when the type is initialized. Adding an entry with a later date than all
        /// others makes it the product version.
        /// </summary>
        public static Version PRODUCT_VERSION = ReleaseVersions.OrderBy(d => d.Value).Last().Key;

        public static string GetCompanyCopytightsText
        {
            get
            {
                // Uses the current year at the moment of each read.
                return string.Format(String.Format("© {0}, {1}", DateTime.Now.Year, OWNER_COMPANY_FOR_COPYRIGHTS_TEXT));
            }
        }

        #region BaseClass
        public override void Initialize()
        {
            // The database version set here matches the final step (2.3 to 2.4) in
            // InitUpdateDBList.
            DBVERSION = new CSystemInfo(2, 4);

            BaseHome._log.InfoFormat("-db version:{0}.{1}-", DBVERSION.DbVersionMajor, DBVERSION.DbVersionMinor);

            COMPANY_NAME = "GALRIRIX";
            PRODUCT_NAME = "FA";
            DEFAULT_DBNAME = "fa";

            DBPASSWORD = "<DB_PASSWORD>";

            BaseHome._log.InfoFormat("-setting db connection variables-");
            ConfigFileName = Settings.Instance.ConfigFileName;

            // ConfigDir is derived from the file name, so it follows whatever path Settings
            // supplies.
            ConfigDir = Path.GetDirectoryName(ConfigFileName);

            BaseHome._log.InfoFormat("- Config file name {0} -", ConfigFileName);


        }

        public override void Initialize(string dbType, string dbPath, string fmRoot)
        {
            // Runs the parameterless setup first and then overrides the database type and path.
            this.Initialize();

            DBTYPE = dbType;
            DBPATH = dbPath;
        }

        public static Home Instance
        {
            get
            {
                try
                {
                    // Double-checked locking: the outer test skips the lock after creation, and
                    // the inner test stops a second thread that was waiting on the lock from
                    // creating another instance.
                    if (_instance == null)
                    {
                        lock (_lock)
                        {
                            if (_instance == null)
                                _instance = new Home();
                        }
                    }
                    return _instance;
                }
                catch (Exception e)
                {
                    // Errors during creation are shown to the user (message and stack, plus the
                    // inner exception's) and then rethrown with the original stack.
                    MessageBox.Show(e.Message);
                    MessageBox.Show(e.StackTrace);
                    if (e.InnerException != null)
                    {
                        MessageBox.Show(e.InnerException.Message);
                        MessageBox.Show(e.InnerException.StackTrace);
                    }
                    throw;
                }
            }
        }

        //статус(ы) регистрации
        public string Status
        {
            get
            {
                return GetRegStatus();
            }
        }

        //статус(ы) регистрации
        public bool IsStatusOk
        {
            get
            {
                // Reads the licence state under _lockLic, like the other licence-backed
                // properties.
                lock (_lockLic)
                    return _licenseContext.HasValidLicence(BaseHome.Version);
            }
        }

        public bool IsShowInfo
        {
            get
            {
                lock (_lockLic)
                    return GALRIRIX.License.LicenceContext.IsShowDetails();
            }
        }

        public bool IsShowDate
        {
            get
            {
                lock (_lockLic)
                    return GALRIRIX.License.LicenceContext.IsShowDateInfo();
            }
        }

        public bool IsShowInfoSup
        {
            get
            {
                lock (_lockLic)
                    return GALRIRIX.License.LicenceContext.IsShowDetailsSup();
            }
        }

        public override bool HasValidSupport
        {
            get
            {
                return _licenseContext.HasValidSupport();
            }
        }

        /// <summary>
        /// Created when the type is initialized. The registration handler set up in the constructor
        /// replaces it later.
        /// </summary>
        private static LicenseContextBase _licenseContext = LicenseSource.GetLicenseSource();

        private Home()
        {
            //Перезагружаем лицензию при успешной регистрации в облаке
            LicenseOnlinePublicController.RegistrationSuccessComplited += () =>
            {
                _licenseContext = LicenseSource.GetLicenseSource();
            };

            ReinitFacades();
        }

        /// <summary>
        /// Base facades are registered first, then this product's six, each keyed by its own type.
        /// </summary>
        protected override void ReinitFacades()
        {
            //выделение памяти под фабрики
            base.ReinitFacades();
            _facades.Add(typeof(FPeriod), new FPeriod(this));
            _facades.Add(typeof(FFactorValues), new FFactorValues(this));
            _facades.Add(typeof(FFinAnaliz), new FFinAnaliz(this));
            _facades.Add(typeof(FBalanceOptions), new FBalanceOptions(this));
            _facades.Add(typeof(FAccountData), new FAccountData(this));            
            _facades.Add(typeof(FSettings), new FSettings(this)); 
        }

        public override void ReloadSession()
        {
            bool _hasValidLicence = false;
            lock (_lockLic)
                _hasValidLicence = _licenseContext.HasValidLicence(BaseHome.Version);
            if (_hasValidLicence)
                base.ReloadSession();
        }

        private Nullable<Guid> _activeFinAnalysisId;

        public Nullable<Guid> ActiveFinAnalysisId
        {
            get
            {
                // Only a missing value triggers the lookup. A found id is cached until set again,
                // while a null result is retried on the next read.
                if (!_activeFinAnalysisId.HasValue)
                {
                    GALRIRIX.UIBase.FinAnalysisArgs finAnali = GALRIRIX.UIBase.AppConfig.Instance.HostConfig.ActiveArgs as GALRIRIX.UIBase.FinAnalysisArgs;
                    _activeFinAnalysisId = finAnali != null ? finAnali.FinAnalysisId : (Nullable<Guid>)null;
                }

                return _activeFinAnalysisId;
            }
            set
            {
                _activeFinAnalysisId = value;
            }
        }

        /// <summary>
        /// Инициализировать соединение с базами данных
        /// </summary>
        /// <returns>инициализирован ли, нет ли</returns>
        public override void Init()
        {
            try
            {
                CloseMainSession();
                // The state is reset before the attempt, so if anything below throws, the object
                // ends up disconnected.
                SystemInfo = null; _initialized = false; _connected = false;

                new ProductConfiguration(BaseHome.Product, BaseHome.Version, string.Empty);

                lock (_lockLic)
                    _initialized = _licenseContext.HasValidLicence(BaseHome.Version);
                _connected = this.Initialize(true);
                // Both connection and licence must hold, and the database version must be valid.
                // Example: licence valid and connected but version invalid gives _initialized
                // false and _connected true.
                _initialized = _connected && _initialized && this.IsValidDBVersion;
            }
            catch (Exception ex)
            {
                // On any exception both flags are cleared and the error is logged rather than
                // thrown.
                _connected = false; _initialized = false; SystemInfo = null;
                BaseHome._log.Error("Ошибка при подключении к базе данных", ex);
            }
        }

        private ProductConfiguration GetConfiguration()
        {
            return new ProductConfiguration(BaseHome.Product, BaseHome.Version, string.Empty);
        }

        /// <summary>
        /// Заполняем перечень модулей
        /// </summary>
        /// <returns></returns>
        protected override Dictionary<string, RegModule> FillModules()
        {
            // Three modules, keyed by their name constants, with the code, name and description
            // passed to each RegModule.
            return new Dictionary<string, RegModule>
            {
                {DOCTPL_Name,new RegModule(DOCTPL,DOCTPL_Name,DOCTPL_Info)},
                {PROCTPL_Name,new RegModule(PROCTPL,PROCTPL_Name,PROCTPL_Info)},
                {FLOITEMS_Name,new RegModule(FLOITEMS,FLOITEMS_Name,FLOITEMS_Info)}
            };
        }

        public static string DOCTPL_Info  = "Модуль «Пользовательские шаблоны документов» — дополнительный подраздел программы, который позволяет создавать пользовательские шаблоны и генерировать по ним документы.";
        public static string PROCTPL_Info = "Модуль «Пользовательские шаблоны планов работ» — дополнительный подраздел программы, который позволяет создавать пользовательские проекты процедур и мероприятия.  Т.е. можно создавать свои проекты и планы мероприятий, которые вам удобно использовать в повседневной практике.";
        public static string FLOITEMS_Info = "Модуль «Делопроизводство» — дополнительный раздел программы, который позволяет вести реестры входящих и исходящих документов, печатать конверты и уведомления, настраивать нумерацию входящих и исходящих отправлений, автоматически регистрировать в делопроизводстве сгенерированные программой документы.";

        public override Hashtable GetActiveManagers()
        {
            // Only valid licences are added, keyed by registrar name. Hashtable.Add throws
            // ArgumentException if two valid licences share a name.
            Hashtable res = new Hashtable();
            lock (_lockLic)
            {
                //license
                foreach (GALRIRIX.License.LicenceInfo li in GALRIRIX.License.LicenceContext.GetLicenceList())
                {
                    if (li.Valid)
                        res.Add(li.RegistrarName, li);
                }
            }
            return res;
        }

        protected override bool ModProbeByKey(string key)
        {
            // Module checks run under the licence lock, as other licence reads do.
            lock (_lockLic)
                return GALRIRIX.License.LicenceContext.ModProbe(key);
        }

        public string RequestText()
        {
            using (StringWriter sw = new StringWriter())
            {
                lock (_lockLic)
                {
                    //перезагружаем данные
                    this.InitRequests();
                    //license
                    ArrayList al = new ArrayList();
                    // The package holds a single manager info built with false, together with the
                    // current product configuration.
                    al.Add(_licenseContext.CreateManagerInfo(false));
                    sw.Write(GALRIRIX.FA.License.DeveloperSink.CreateCustomerPackage(al, this.GetConfiguration()));
                }
                return sw.ToString();
            }
        }

        public void UpdateKey(string pkg)
        {
            lock (_lockLic)
            {
                //оживляем данные
                this.InitRequests();
                //license
                _licenseContext.ApplyDeveloperPackage(pkg);
                //обнуляем кэш ModProbe
                this.ResetCashModProbe();
            }
        }

        private void InitRequests()
        {
            //предварительно забиваем имеющимися значениями
            Hashtable ht = new Hashtable();
            foreach (GALRIRIX.FA.License.LicenceInfo li in _licenseContext.GetLicenceList())
            {
                ht.Add(li.RegistrarName, li);
            }
        }

        private void CreateManagerInfo(string lastname, string middlename, string firstname)
        {
            GALRIRIX.FA.License.DeveloperSink.CreateCustomerPackage(new ArrayList() { _licenseContext.CreateManagerInfo(true) }, this.GetConfiguration());
        }

        private string GetRegStatus()
        {
            lock (_lockLic)
                return _licenseContext.GetStatus();
        }

        /// <summary>
        /// The steps chain consecutive versions, with major rolling from 1.9 to 2.0. For example, a
        /// database at 1.8 reaches 2.4 through the six steps from 1.8--1.9 to 2.3--2.4.
        /// </summary>
        public override IEnumerable<ScriptUpdateDB> InitUpdateDBList()
        {
            yield return new ScriptUpdateDB(new CSystemInfo(1, 0), new CSystemInfo(1, 1), "1.0--1.1.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 1), new CSystemInfo(1, 2), "1.1--1.2.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 2), new CSystemInfo(1, 3), "1.2--1.3.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 3), new CSystemInfo(1, 4), "1.3--1.4.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 4), new CSystemInfo(1, 5), "1.4--1.5.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 5), new CSystemInfo(1, 6), "1.5--1.6.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 6), new CSystemInfo(1, 7), "1.6--1.7.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 7), new CSystemInfo(1, 8), "1.7--1.8.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 8), new CSystemInfo(1, 9), "1.8--1.9.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(1, 9), new CSystemInfo(2, 0), "1.9--2.0.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(2, 0), new CSystemInfo(2, 1), "2.0--2.1.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(2, 1), new CSystemInfo(2, 2), "2.1--2.2.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(2, 2), new CSystemInfo(2, 3), "2.2--2.3.sql");
            yield return new ScriptUpdateDB(new CSystemInfo(2, 3), new CSystemInfo(2, 4), "2.3--2.4.sql");
        }

        public override BackgroundWorker CreateUpdateDBWorker()
        {
            IEnumerable<ScriptUpdateDB> updates = InitUpdateDBList();
            // DEFAULT_DBNAME is passed as the backup prefix and DBVERSION as the target version.
            return new UpdateDBFA(DBPATH, DBNAME, DBTYPE, DBPASSWORD, DEFAULT_DBNAME, DBVERSION, updates, this);
        }

        #endregion

        public override bool IsLegalVersion
        {
            get
            {
                // Only the date parts are compared. Support ending the day before the current
                // version's release date gives false, and ending on that day gives true.
                DateTime supportDate = _licenseContext.GetSupportDate().Date;
                DateTime releaseDate = ReleaseVersions[PRODUCT_VERSION].Date;

                if (supportDate < releaseDate )
                    return false;

                return true;
            }
        }

        public ProxySettings GetProxySettings()
        {
            return LicenseOnlinePublicController.GetProxySettings();
        }

        public license_unpacked UnpackedOnlineLicense
        {
            get
            {
                // Returns null when the licence context is not an online one.
                if (!(_licenseContext is ILicenseOnline))
                    return null;

                return (_licenseContext as ILicenseOnline).UnpackedLicense;
            }
        }

        public bool HasValidLicence
        {
            get
            {
                return _licenseContext.HasValidLicence(BaseHome.Version);
            }
        }

        public bool ApplySupportKey(string key)
        {
            // Hyphens are removed, so a key entered as AAAA-BBBB is applied as AAAABBBB.
            return _licenseContext.ApplySupportKey(key.Replace("-", string.Empty));
        }

        public string ContractNumber
        {
            get
            {
                lock (_lockLic)
                {
                    string _contractNumber = _licenseContext.GetContractNumber();
                    return _contractNumber;
                }
            }
        }
    }
}
