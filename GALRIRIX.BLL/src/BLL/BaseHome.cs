/*
 * Holds process-wide database settings and session access for the business layer. Static settings
 * such as DBTYPE, DBPATH, DOCACHE and CACHETYPE feed InitConfiguration, which builds or reuses a
 * shared NHibernate Configuration. Initialize(true) then builds a session factory, hands it to the
 * SessionFactory singleton, and reads CSystemInfo so the version checks can compare it with
 * DBVERSION. Session and transaction calls forward to SessionFactory.Instance, and facades live in
 * a static table keyed by type. Module licensing goes through ModProbe, which caches per-name
 * answers from the abstract ModProbeByKey. GetModules reports them as CRegNode rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NHibernate;
using Iesi.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Microsoft.VisualBasic.Devices;
using System.Reflection;
using System.Management;
using System.ComponentModel;
using NHibernate.Cfg;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// One row of GetModules output: Status comes from ModProbe and Desc is text chosen from
    /// Status.
    /// </summary>
    public class CRegNode
    {
        public string Name { get; set; }
        public bool Status { get; set; }
        public string Desc { get; set; }
        public string Info { get; set; }
    }

    /// <summary>
    /// Read-only after construction. Name is matched, ignoring case, by ModProbeInit, and Key is
    /// what gets passed to ModProbeByKey.
    /// </summary>
    public class RegModule
    {
        public string Key { get; private set; }
        public string Name { get; private set; }
        public string Info { get; private set; }

        public RegModule(string key, string name, string info)
        {
            Key = key;
            Name = name;
            Info = info;
        }
    }

    public abstract class BaseHome
    {
        public const string INDEXNAME = "Индексы";
        public const string FILEINDEXNAME = "ФХ";
        public const string DB_INDEX_BASE_NAME = "БД";
        public const string DB_INDEX_NAME = @"..\БД";

        public static string DOCTPL_Name = "Пользовательские шаблоны документов";
        public static string PROCTPL_Name = "Пользовательские шаблоны планов работ";
        public static string FLOITEMS_Name = "Делопроизводство";
       
        

        /// <summary>
        /// Per-instance cache of ModProbe answers keyed by the exact name string. Every access is
        /// done under a lock on this dictionary, and ResetCashModProbe empties it.
        /// </summary>
        private Dictionary<string, bool> _cash_ModProbe = new Dictionary<string, bool>();
        protected static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(BaseHome));

        protected static string MSG_DB_OK = "Нормальное";
        protected static string MSG_DB_NEEDUPDATE = "Требуется обновление";
        public static string MSG_DB_NEEDUPDATE_SUP = "Требуется обновление. Для обновления базы данных необходимо активировать техническую поддержку.";
        protected static string MSG_DB_NEW = "Используется новая база данных, необходимо обновить программу";
        protected static string MSG_DB_NOTFOUND = "База данных не найдена";
        public static string MSG_ERROR = "Ошибка соединения";
        public static string MSG_NEEDREG = "Требуется регистрация";
        public static int MSG_EXPIRED_TIME = 240;
        public static int MSG_OPER_EXPIRED_TIME = 720;

        /// <summary>
        /// Static, so every BaseHome instance shares one configuration. IsConfigInit and
        /// CreateDatabase test it, and InitConfiguration reuses or replaces it.
        /// </summary>
        protected static NHibernate.Cfg.Configuration _nhConfig = null;
        private static string _dbPath;

        /// <summary>
        /// Static and null until ReinitFacades runs; until then every facade getter throws
        /// NullReferenceException.
        /// </summary>
        protected static Hashtable _facades = null;


        protected bool _initialized;
        protected bool _connected;
        protected Dictionary<string, RegModule> _modules;

        public abstract bool HasValidSupport { get; }
        public abstract bool IsLegalVersion { get; }

        public static string DBNAME { get; set; }
        public static string DBTYPE { get; set; }
        public static string DBPATH
        {
            get { return _dbPath; }
            // File.GetAttributes throws if the path does not exist. A directory becomes _dbPath as
            // is, and for a file its containing directory is used.
            set
            {
                string path = value;
                FileAttributes attr = System.IO.File.GetAttributes(path);
                if (attr.HasFlag(FileAttributes.Directory))
                    _dbPath = path;
                else
                    _dbPath = System.IO.Path.GetDirectoryName(path);

                // File.Exists is false for a directory. So a folder path makes DBNAME the name
                // DatabaseTypes.GetFullName builds from DEFAULT_DBNAME, while a file path is used
                // as DBNAME directly. DBTYPE must be set before this setter runs.
                if (!File.Exists(path))
                    path = DatabaseTypes.GetFullName(path, DBTYPE, DEFAULT_DBNAME + ".data");
                DBNAME = path;
            }
        }
        public static string DOCACHE { get; set; }
        public static string CACHETYPE { get; set; }
        public static string INITLISTENERS { get; set; }

        public static CSystemInfo DBVERSION { get; protected set; }
        public static string DBPASSWORD { get; protected set; }

        public CSystemInfo SystemInfo { get; protected set; }

        protected static string COMPANY_NAME { get; set; }
        protected static string PRODUCT_NAME { get; set; }
        protected static string DEFAULT_DBNAME { get; set; }
        protected static string ConfigDir { get; set; }
        protected static string ConfigFileName { get; set; }

        #region Properties
        public bool IsInit { get { return _initialized; } }
        public bool IsConnected { get { return _connected; } }
        private bool IsConfigInit { get { return _nhConfig != null; } }
        /// <summary>
        /// Checks DBNAME as a file, so a directory name or a null DBNAME gives false.
        /// </summary>
        public bool IsDataBaseExist { get { return File.Exists(DBNAME); } }
        /// <summary>
        /// This check and the two that follow are all false while SystemInfo is null, that is,
        /// before Initialize(true) has read CSystemInfo.
        /// </summary>
        public bool IsValidDBVersion
        {
            get
            {
                return SystemInfo != null && SystemInfo == DBVERSION;
            }
        }
        public bool IsOldDBVersion
        {
            get
            {
                return SystemInfo != null && SystemInfo < DBVERSION;
            }
        }
        public bool IsNextDBVersion
        {
            get
            {
                return SystemInfo != null && SystemInfo > DBVERSION;
            }
        }
        /// <summary>
        /// An update is allowed only for an older database with valid support or a legal version.
        /// GetDBStatus uses this to choose between its two update messages.
        /// </summary>
        public bool IsValidUpdateDB
        {
            get
            {
                return IsOldDBVersion && (HasValidSupport || IsLegalVersion);
            }
        }
        public string StatusDB { get { return GetDBStatus(); } }

        #endregion

        public FPeriod PeriodFacade
        {
            // This getter and the ones below return null for any facade type that ReinitFacades
            // did not add. The base adds only FDocument, FParty and FReuqests.
            get { return (FPeriod)_facades[typeof(FPeriod)]; }
        }

        public FFactorValues FactorValuesFacade
        {
            get { return (FFactorValues)_facades[typeof(FFactorValues)]; }
        }

        public FFinAnaliz FinAnalizFacade
        {
            get { return (FFinAnaliz)_facades[typeof(FFinAnaliz)]; }
        }

        public FParty PartyFacade
        {
            get { return (FParty)_facades[typeof(FParty)]; }
        }

        public FDocument DocumentFacade
        {
            get { return (FDocument)_facades[typeof(FDocument)]; }
        }

        public FBalanceOptions BalanceOptionsFacade
        {
            get { return (FBalanceOptions)_facades[typeof(FBalanceOptions)]; }
        }

        public FAccountData AccountDataFacade
        {
            get { return (FAccountData)_facades[typeof(FAccountData)]; }
        }

        public FReuqests RequestsFacade
        {
            get { return (FReuqests)_facades[typeof(FReuqests)]; }
        }
        
        public FSettings SettingsFacade
        {
            get { return (FSettings)_facades[typeof(FSettings)]; }
        }

        protected static string Version
        {
            // GetCallingAssembly gives the assembly of the code calling this getter, not
            // necessarily this library.
            get { return Assembly.GetCallingAssembly().GetName().Version.ToString(); }
        }

        protected static string Product
        {
            get
            {
                // Indexing [0] throws IndexOutOfRangeException when the calling assembly has no
                // AssemblyProductAttribute.
                AssemblyProductAttribute aProduct = (AssemblyProductAttribute)Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];

                return aProduct.Product;
            }

        }

        public abstract void Initialize();
        public abstract Hashtable GetActiveManagers();
        protected abstract bool ModProbeByKey(string key);

        /// <summary>
        /// This property and CurrentTransaction read SessionFactory.Instance on each access, so
        /// they reflect any reload or edit-session switch made through it.
        /// </summary>
        public ISession CurrentSession
        {
            get { return SessionFactory.SessionCurrent; }
        }

        public ITransaction CurrentTransaction
        {
            get { return SessionFactory.CurrentTransaction; }
        }

        private GALRIRIX.BLL.SessionFactory SessionFactory
        {
            get { return GALRIRIX.BLL.SessionFactory.Instance; }
        }

        public void OpenMainSession()
        {
            SessionFactory.OpenMainSession();
        }

        public void CloseMainSession()
        {
            SessionFactory.CloseMainSession();
        }

        public void ReloadMainSession()
        {
            SessionFactory.ReloadMainSession();
        }

        public virtual void ReloadSession()
        {
            SessionFactory.ReloadSession();
        }

        public void BeginTransaction()
        {
            SessionFactory.BeginTransaction();
        }

        public void CommitTransaction()
        {
            SessionFactory.CommitTransaction();
        }

        public void RollbackTransaction()
        {
            SessionFactory.RollbackTransaction();
        }

        public void StartEdit()
        {
            SessionFactory.OpenEditSession();
        }

        public void CancelEdit()
        {
            SessionFactory.CloseEditSession();
        }

        /// <summary>
        /// The abstract Initialize runs first. DBTYPE is then set before DBPATH because the DBPATH
        /// setter passes DBTYPE to DatabaseTypes.GetFullName.
        /// </summary>
        public virtual void Initialize(string dbType, string dbPath, string fmRoot)
        {
            Initialize();
            DBTYPE = dbType;
            DBPATH = dbPath;
        }

        public abstract void Init();
        public abstract IEnumerable<ScriptUpdateDB> InitUpdateDBList();
        public abstract BackgroundWorker CreateUpdateDBWorker();


        /// <summary>
        /// Replaces the whole static table, so earlier facade instances are dropped for every
        /// BaseHome. FReuqests is built without a home.
        /// </summary>
        protected virtual void ReinitFacades()
        {
            _facades = new Hashtable();
            _facades.Add(typeof(FDocument), new FDocument(this));
            _facades.Add(typeof(FParty), new FParty(this));

            _facades.Add(typeof(FReuqests), new FReuqests());
        }

        /// <summary>
        /// FillModules runs on first access and its result is kept. The base version returns an
        /// empty dictionary.
        /// </summary>
        protected Dictionary<string, RegModule> Modules
        {
            get
            {
                if (_modules == null)
                    _modules = FillModules();
                return _modules;
            }
        }

        protected virtual Dictionary<string, RegModule> FillModules()
        {
           return new Dictionary<string, RegModule>(); 
        }

        /// <summary>
        /// A null or empty name counts as available without touching the cache. Any other name is
        /// computed once by ModProbeInit and served from the cache until ResetCashModProbe clears
        /// it.
        /// </summary>
        public bool ModProbe(string name)
        {
            if (string.IsNullOrEmpty(name)) { return true; }

            lock (_cash_ModProbe)
            {
                if (!_cash_ModProbe.ContainsKey(name))
                {
                    _cash_ModProbe.Add(name, ModProbeInit(name));
                }
                return _cash_ModProbe[name];
            }
        }

        /// <summary>
        /// If no dictionary key equals name, the module counts as available. Otherwise the first
        /// module whose Name matches ignoring case decides through ModProbeByKey with its Key.
        /// False is returned only when the key exists but no Name matches.
        /// </summary>
        private bool ModProbeInit(string name)
        {
            if (!Modules.ContainsKey(name))
                return true;

            foreach (RegModule m in Modules.Values)
            {
                if (m.Name.ToLower() == name.ToLower())
                {
                    return ModProbeByKey(m.Key);
                }
            }
            return false;
        }

        protected void ResetCashModProbe()
        {
            lock (_cash_ModProbe)
            {
                _cash_ModProbe.Clear();
            }
        }

        /// <summary>
        /// Each Status goes through ModProbe, so building this list also fills the cache.
        /// </summary>
        public IList<CRegNode> GetModules()
        {
            IList<CRegNode> list = new List<CRegNode>();
            foreach (RegModule m in Modules.Values)
            {
                CRegNode node = new CRegNode();
                node.Name = m.Name;
                node.Status = ModProbe(m.Name);
                node.Desc = node.Status ? "активирован" : "не активирован";
                node.Info = m.Info;
                list.Add(node);
            }
            return list;
        }

        #region Database creation methods

        /// <summary>
        /// Checks run in a fixed order: missing file, older version, newer version, then
        /// connection. Example: the file exists, SystemInfo is older than DBVERSION, and there is
        /// neither support nor a legal version, giving MSG_DB_NEEDUPDATE_SUP. With SystemInfo still
        /// null, no version check fires and the connection flag decides.
        /// </summary>
        private string GetDBStatus()
        {
            if (!IsDataBaseExist)
                return MSG_DB_NOTFOUND;

            if (IsOldDBVersion)
            {
                if(!IsValidUpdateDB)
                    return MSG_DB_NEEDUPDATE_SUP;

                return MSG_DB_NEEDUPDATE;
            }
            if (IsNextDBVersion)
            {
                return MSG_DB_NEW;
            }
            if (IsConnected)
                return MSG_DB_OK;
            return MSG_ERROR;
        }


        /// <summary>
        /// With checkdbfile false, only the configuration for DEFAULT_DBNAME is built and no
        /// session factory or version read happens. With true, the DBNAME file must exist and its
        /// version must equal DBVERSION.
        /// </summary>
        public bool Initialize(bool checkdbfile)
        {
            if (checkdbfile && !IsDataBaseExist)
            {
                _log.ErrorFormat("DBNAME: {0}, IsDataBaseExist: {1}", DBNAME, IsDataBaseExist);
                return false;
            }

            _log.DebugFormat("BLL: using database type '{0}'", DBTYPE);

            _nhConfig = InitConfiguration(DBTYPE, string.Empty, checkdbfile ? DBNAME : DEFAULT_DBNAME, string.Empty, DBPASSWORD);

            if (checkdbfile)
            {
                _log.DebugFormat("Initializing nhibernate session factory...");
                ISessionFactory _sessionFactory = _nhConfig.BuildSessionFactory();
                // Hands the new factory to the SessionFactory singleton, so CurrentSession on the
                // next line already uses this database.
                SessionFactory.InitSessionFactory(_sessionFactory);

                // Only the first CSystemInfo row is read. An empty table makes the [0] index
                // throw.
                SystemInfo = CurrentSession.CreateCriteria(typeof(CSystemInfo)).List<CSystemInfo>()[0];
                _log.InfoFormat("BLL: connected to database version {0}.{1}", SystemInfo.DbVersionMajor, SystemInfo.DbVersionMinor);
            }
            if (!checkdbfile)
            {
                return IsConfigInit;
            }
            return IsConfigInit && IsValidDBVersion;
        }

        private static NHibernate.Cfg.Configuration InitConfiguration(string dbtype, string host, string db, string user, string passwd)
        {
            try
            {
                string connString = DatabaseTypes.AccessConnectionString(host, db, user, passwd);
                // The existing configuration is reused when its stored connection string equals
                // the one computed above. Otherwise a new Configuration is built, replacing the
                // shared one.
                if (_nhConfig == null || _nhConfig.GetProperty("connection.connection_string") != connString)
                {
                    _nhConfig = new NHibernate.Cfg.Configuration();
                    string dialect = string.Empty;
                    string driver = string.Empty;
                    string conn_string = string.Empty;
                    string connProvider = "NHibernate.Connection.DriverConnectionProvider";
                    _log.DebugFormat("BLL: database '{0}' user '{1}'", db, user);

                    // Only "access" and "sqlce" are accepted. Any other value throws here, and
                    // that exception is handled by the catch block below along with any other
                    // error.
                    switch (dbtype)
                    {
                        case "access":
                            dialect = "NHibernate.JetDriver.JetDialect, NHibernate.JetDriver";
                            driver = "NHibernate.JetDriver.JetDriver, NHibernate.JetDriver";
                            conn_string = DatabaseTypes.AccessConnectionString(host, db, user, passwd);
                            break;
                        case "sqlce":
                            dialect = "NHibernate.Dialect.MsSqlCeDialect";
                            driver = "NHibernate.Driver.SqlServerCeDriver";
                            conn_string = DatabaseTypes.MSSQLCEConnectionString(host, db, user, passwd);
                            break;
                        default:
                            throw new BLLException("Не задан тип базы данных");
                    }

                    _nhConfig.SetProperty("dialect", dialect);
                    _nhConfig.SetProperty("connection.driver_class", driver);
                    _nhConfig.SetProperty("connection.connection_string", conn_string);
                    _nhConfig.SetProperty("connection.provider", connProvider);
                    _nhConfig.SetProperty("connection.autocommit", "false");

                    // to use lazy load
                    _nhConfig.SetProperty("proxyfactory.factory_class", "NHibernate.ByteCode.Castle.ProxyFactoryFactory, NHibernate.ByteCode.Castle");

                    // Limits NHibernate's outer-join fetching to one level.
                    _nhConfig.SetProperty("max_fetch_depth", "1");

                    // DOCACHE must be exactly "yes". The SysCache provider is set only when
                    // CACHETYPE is "syscache"; otherwise the second-level cache is switched on
                    // without a provider set here.
                    if (DOCACHE == "yes")
                    {
                        _nhConfig.SetProperty("cache.use_second_level_cache", "true");
                        _nhConfig.SetProperty("relativeExpiration", "600");
                        if (CACHETYPE == "syscache")
                            _nhConfig.SetProperty("cache.provider_class", "NHibernate.Caches.SysCache.SysCacheProvider, NHibernate.Caches.SysCache");
                    }
                    // Loads the mapping resources embedded in the GALRIRIX.BLL assembly, which is
                    // what makes CSystemInfo and the entities queryable.
                    _nhConfig.AddAssembly("GALRIRIX.BLL");
                }
                else
                {
                    _log.DebugFormat("Configuration loaded OK");
                }
                return _nhConfig;
            }
            catch (Exception e)
            {
                _log.InfoFormat("Ошибка базы данных {0}", e.Message);
                BLLException.Throw("Ошибка при инициализации базы данных", e, _log);
            }
            return null;
        }

        /// <summary>
        /// Does nothing when no configuration has been built yet. Otherwise it writes the schema
        /// script to ofile and passes script, export and justDrop straight to SchemaExport.Execute.
        /// </summary>
        public void CreateDatabase(bool createDropStatement, bool script, bool export, bool justDrop, bool format, string ofile)
        {
            _log.InfoFormat("Create schema '{0}'", ofile);

            if (IsConfigInit)
            {
                NHibernate.Tool.hbm2ddl.SchemaExport se = new NHibernate.Tool.hbm2ddl.SchemaExport(_nhConfig);
                se.SetDelimiter(";");
                se.SetOutputFile(ofile);
                if (!createDropStatement)
                {
                    // Empties SchemaExport's private dropSQL field by reflection, so the export
                    // has no drop statements left to emit.
                    se.GetType().GetField("dropSQL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(se, new string[0]);
                }
                se.Execute(script, export, justDrop);
            }
        }
        #endregion
    }
}
