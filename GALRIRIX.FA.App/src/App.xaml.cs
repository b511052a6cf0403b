/*
 * Runs the WPF application's lifecycle around a splash-then-main-window flow. The constructor
 * brings an already running copy of the same executable to the front and exits, registers the
 * online licensing callbacks, and sets InitApp as the init delegate. OnStartup and App_Startup set
 * global config, culture, logging and the unregister flag. A Splash window then runs OnAppInit on
 * a pool thread: it sets up the report library, database, scheduler and user settings, and queues
 * creation of WMain on the dispatcher. Splash calls RunMain to make WMain the main window. When
 * WMain closes, settings are saved and the window Tag decides between shutdown and a new Splash,
 * and App_Exit closes the database session unless startup failed or this was an unregister run.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;
using log4net.Config;
using GALRIRIX.ZALTARIX.UI;
using GALRIRIX.ZALTARIX.UI.Dialog;
using GALRIRIX.BLL;
using GALRIRIX.FA.License.LicenseOnline;
using GALRIRIX.ReportLib;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.FA.App {
  public partial class App {
    private static ILog _log = LogManager.GetLogger( typeof( App ) );
    /// <summary>
    /// Returns whether initialization succeeded; Splash calls it through BeginInvoke/EndInvoke, so
    /// the target runs off the UI thread.
    /// </summary>
    internal delegate Boolean AppInitDelegate(Splash splashWindow);
    /// <summary>
    /// Passed to AppConfig.Instance.ConfigureTypes on every InitApp run, always before
    /// LoadHostConfig.
    /// </summary>
    private static Type[] KNOWN_TYPES = {
                                          typeof (ConfigHost), typeof (CardArgs),
                                          typeof (DependProcListArgs), typeof (FinAnalysisArgs),
                                          typeof (FValuesListArgs), typeof (FactorArgs)
                                        };
    /// <summary>
    /// Set when InitApp catches an exception; App_Exit then skips closing the main session.
    /// </summary>
    private Boolean _hasInitError;
    /// <summary>
    /// True when the first command-line argument contains UNREGISTER in any letter case; App_Exit
    /// then returns at once.
    /// </summary>
    private Boolean isUnregister;
    /// <summary>
    /// Set by RunMain and cleared by CloseMain; RunSaveSettings hands it to ApplicationExitWorker.
    /// </summary>
    private Boolean isLogined;
    /// <summary>
    /// True only around the creation of the logout Splash; while true, InitApp skips the one-time
    /// report, database and scheduler setup.
    /// </summary>
    private Boolean isLogout;
    internal AppInitDelegate OnAppInit;
    /// <summary>
    /// Built on the dispatcher at the end of InitApp; RunMain installs it as MainWindow and
    /// CloseMain closes it.
    /// </summary>
    private WMain window;
    /// <summary>
    /// Для доступа к приложение из других сборок
    /// </summary>
    public static App Current {
      // Null if the running Application is not this App type.
      get { return Application.Current as App; }
    }
    /// <summary>
    /// Конструктор
    /// </summary>
    public App() {
      Process curProcess = Process.GetCurrentProcess();
      String procName = curProcess.MainModule.ModuleName;
      // Uppercasing only for the search makes ".exe" match in any case, e.g. "Fa.Exe" becomes
      // "Fa".
      procName = procName.Substring(0, procName.ToUpper().IndexOf(".EXE"));
      // Поиск запущенного приложения + активация окна запущенного приложения 
      Process[] procCollection = Process.GetProcessesByName(procName);
      foreach (Process proc in procCollection) {
        // Processes can share a name without being this program, so the full executable path must
        // also match.
        if ((proc.Id != curProcess.Id) && (proc.MainModule.FileName == curProcess.MainModule.FileName)) {
          WinApi.SetForegroundWindow(proc.MainWindowHandle);
          WinApi.ShowWindow(proc.MainWindowHandle, 4);
          // Environment.Exit ends this process before any window or licensing setup happens.
          Environment.Exit(0);
          return;
        }
      }

      LicenseSource.SetLicenseMethodBuilder(LicenseOnlineBuilder.PrepareLicenseMethodBuilder());

      // Splash reads this delegate in its Loaded handler, so it must be set before the first
      // Splash loads.
      OnAppInit = InitApp;
    }
    #region Методы обработки событий приложения и окон
    /// <summary>
    /// Fills the global config before base.OnStartup raises the Startup event, so startup handlers
    /// already see product, version, language and program type.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e) {
      _log.InfoFormat("-prepare application variables-");
      // ЛИЦЕНЗИЯ
      Xceed.Chart.Licenser.LicenseKey = "<XCEED_CHART_LICENSE_KEY>";
      AppConfig.ConfigDir = "Northsoft\\FA";
      AppConfig.Language = Locale.Instance.Language;
      Assembly executing = Assembly.GetExecutingAssembly();
      // Takes the first AssemblyProductAttribute and throws if the assembly declares none.
      AppConfig.Product = (executing.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0] as AssemblyProductAttribute).Product;
      AppConfig.Version = executing.GetName().Version.ToString();
      Home.PROGRAM_TYPE = PRODUCT_TYPES.TRIAL;
      // Overriding LanguageProperty metadata makes every element format with the locale's
      // language; WPF allows one override per type, so this may run only once per process.
      FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), 
        new FrameworkPropertyMetadata(Locale.Instance.Language));
      FrameworkContentElement.LanguageProperty.OverrideMetadata(typeof(TextElement), 
        new FrameworkPropertyMetadata(Locale.Instance.Language));

      base.OnStartup(e);
    }
    private void App_Startup(object sender, StartupEventArgs e) {
      // initializing log4net
      XmlConfigurator.Configure();
      AppDataConfigStorage.InitDirectory();

      // For example "/unregister" uppercases to "/UNREGISTER", which contains the keyword, so the
      // flag is true; with no arguments it is false.
      isUnregister = (e.Args.Length > 0) && (e.Args[0].ToUpper().IndexOf("UNREGISTER") >= 0);
      if (isUnregister) {
        _log.Info("");
        _log.Info("***************** Unregister ******************************");
        _log.Info("");
        Application.Current.Shutdown();
      }
      _log.Info("");
      _log.Info("***************** Application started ******************************");
      _log.Info("");

      Xceed.Wpf.DataGrid.Licenser.LicenseKey = "<XCEED_DATAGRID_LICENSE_KEY>";
    }

    /// <summary>
    /// Started once per process from InitApp; RunMain adds jobs to it and DoFinalize cancels it.
    /// </summary>
    private void InitScheduler() {
      _log.InfoFormat("-sheduler started-");
      Scheduler.Run();
    }
    /// <summary>
    /// Реализация асинхронной инициализации
    /// </summary>
    /// <param name="splash">Окно балвенства</param>
    private Boolean InitApp(Splash splash) {
      // Runs on a pool thread, so all UI work goes through splash.SetProgress or the Dispatcher.
      // The one-time setup runs only when this is neither a logout restart nor the settings
      // splash. Any exception is logged, shown with Dispatcher.Invoke (which blocks this thread
      // until the alert returns), and recorded in _hasInitError before false is returned.
      try {
        if (!isLogout && !splash.IsSettings) {
          //общие настройки
          splash.SetProgress("Инициализация генератора документов");
          InitReportLib();

          //база данныз
          splash.SetProgress("Инициализация доступа к базе данных");
          InitDB();

          //планировщик
          splash.SetProgress("Инициализация планировщика");
          InitScheduler();

          SetAttributeHyperlink();
        }
        //пользовательские настройки
        splash.SetProgress("Восстановление пользовательских настроек");
        AppConfig.Instance.ConfigureTypes(KNOWN_TYPES);
        AppConfig.Instance.LoadHostConfig();

        // On a re-login the main session already exists and is reloaded, not rebuilt.
        if (Home.Instance.IsInit) {
          _log.InfoFormat("-Main session has been reloaded-");
          Home.Instance.ReloadMainSession();
        }
        //главное окно
        splash.SetProgress("Загрузка основного окна приложения");
        // WMain is a WPF window and must be built on the UI thread. The Splash completion callback
        // is queued later at the same Normal priority, so window is set before RunMain reads it.
        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Invoker(() => {
          window = CreateWMain();
        }));
        return true;
      }
      catch (Exception ex) {
        _log.Error(ex);
        _log.InfoFormat("{0}", ex.Message);
        // Only an exact, case-sensitive match of the trimmed message gets the database warning;
        // every other message gets the generic error dialog.
        if (String.Compare(ex.Message.Trim(), "cannot open connection", StringComparison.Ordinal) == 0) {
          Dispatcher.Invoke(DispatcherPriority.Normal, new Invoker(() => {
            Alert.Warning(Current.MainWindow, "База данных не найдена или повреждена");
          }));
        } else
          Dispatcher.Invoke(DispatcherPriority.Normal, new Invoker(() => {
            Alert.Error(ex);
          }));
        _hasInitError = true;
        return false;
      }
    }
    /// <summary>
    /// Called by Splash after a successful init; the Splash closes and then shows
    /// Current.MainWindow, which this sets to the WMain queued in InitApp.
    /// </summary>
    public void RunMain() {
      isLogined = true;
      Current.MainWindow = window;

      if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL) {
        Scheduler.AddJob(new TrialReminderJob());
      }
    }
    private void StopScheduler() {
      Scheduler.CancelAsync();
    }
    /// <summary>
    /// Errors while stopping are only logged, so the shutdown that follows in window_Closing still
    /// runs.
    /// </summary>
    private void DoFinalize() {
      try {
        StopScheduler();
      }
      catch (Exception e) {
        _log.Error(e);
      }
    }
    /// <summary>
    /// The closing window's Tag picks the next step. Null finalizes and shuts down. CMD_LOGOUT
    /// opens a Splash with isLogout set, skipping one-time init. CMD_LOGOUT_ERROR opens a plain
    /// Splash, so full init runs again. CMD_LOGINADMIN opens a settings Splash. Any other Tag only
    /// saves settings.
    /// </summary>
    private void window_Closing(object sender, CancelEventArgs e) {
      // Settings are saved on every close route except when the config view is active.
      if (!SMainBase.IsConfigView)
        RunSaveSettings();

      Window wnd = (Window)sender;
      if (wnd.Tag == null) {
        DoFinalize();
        Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
        return;
      }
      if (wnd.Tag.ToString() == WMainBase.CMD_LOGOUT) {
        isLogout = true;
        wnd.Tag = null;
        Application.Current.MainWindow = new Splash();
        Application.Current.MainWindow.Show();
        isLogout = false;
        return;
      }
      if (wnd.Tag.ToString() == WMainBase.CMD_LOGOUT_ERROR) {
        wnd.Tag = null;
        Application.Current.MainWindow = new Splash();
        Application.Current.MainWindow.Show();
        return;
      }

      if (wnd.Tag.ToString() != WMainBase.CMD_LOGINADMIN)
        return;

      wnd.Tag = null;
      Application.Current.MainWindow = new Splash(true);
      Application.Current.MainWindow.Show();
    }

    /// <summary>
    /// Stores the product version in the host config, shows the trial reminder modally in trial
    /// mode, then passes the exit worker to a modal ProgressForm; ShowDialog holds the Closing
    /// handler until that form closes.
    /// </summary>
    private void RunSaveSettings() {
      AppConfig.Instance.HostConfig.VersionMajor = Home.PRODUCT_VERSION.Major;
      AppConfig.Instance.HostConfig.VersionMinor = Home.PRODUCT_VERSION.Minor;

      if (Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL) {
        (new TrialReminder()).ShowDialog();
      }
      ApplicationExitWorker worker  = new ApplicationExitWorker(window, window.MainState, Home.Instance, isLogined);
      
      ProgressForm indicator =
        new ProgressForm(Application.Current.MainWindow, "Подождите, идет завершение работы...", worker);
      indicator.ShowDialog();
    }

    /// <summary>
    /// Clears isLogined before closing, so the settings save started by window_Closing runs as
    /// logged out.
    /// </summary>
    public void CloseMain() {
      isLogined = false;
      if (window != null)
        window.Close();
    }
    /// <summary>
    /// Инициализация данных
    /// </summary>
    private void InitDB() {
      // Values from appSettings become only the defaults of the UI settings; DOCACHE always
      // defaults to "no".
      GALRIRIX.UIBase.SettingsProvider.Initialize("Northsoft\\FA");
      GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.Properties["DBTYPE"].DefaultValue = ConfigurationManager.AppSettings["DB.TYPE"];
      GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.Properties["DBPATH"].DefaultValue = ConfigurationManager.AppSettings["DB.PATH"];
      GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.Properties["DOCACHE"].DefaultValue = "no";
      GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.Properties["CACHETYPE"].DefaultValue = ConfigurationManager.AppSettings["CACHETYPE"];
      GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.Properties["INITLISTENERS"].DefaultValue = ConfigurationManager.AppSettings["INITLISTENERS"];

      // When both the stored database type and path are empty, the database settings are reset.
      if ((GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.DBTYPE.Length == 0) && (GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.DBPATH.Length == 0)) {
        _log.InfoFormat("data base has been reset");
        GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.DBReset();
      }
      GALRIRIX.BLL.Settings.Instance.ConfigFileName = GALRIRIX.UIBase.SettingsProvider.SettingsFileName;
      // Connection values are copied into Home between Initialize and Init.
      Home.Instance.Initialize();
      
      Home.DBTYPE = GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.DBTYPE;
      Home.DBPATH = GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.DBPATH;
      Home.DOCACHE = GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.DOCACHE;
      Home.CACHETYPE = GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.CACHETYPE;
      Home.INITLISTENERS = GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.INITLISTENERS;
      _log.InfoFormat("DB: {0}", Home.DBPATH);
      Home.Instance.Init();
      GALRIRIX.UIKernel.Settings.Instance.Home = Home.Instance;
      // Caching counts as on only when DOCACHE is exactly "yes".
      _log.Info(Home.DOCACHE == "yes" ? "CACHE: ON" : "CACHE: OFF");

      if (!Home.Instance.IsInit && Home.Instance.IsStatusOk && Home.Instance.IsValidDBVersion) {
        Dispatcher.Invoke(DispatcherPriority.Normal, new Invoker(() => {
          Alert.Warning(Current.MainWindow, "Ошибка при инициализации базы данных.\nПроверьте правильность настроек программы!");
        }));
      }
    }

    /// <summary>
    /// Uses a "fa_temp" folder under the system temp path and creates it when missing. A failure is
    /// logged and shown as a warning but not rethrown, so InitApp continues without document
    /// generation.
    /// </summary>
    private void InitReportLib() {
      System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;
      String currPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      _log.InfoFormat("Начинаю работу с файловым хранилищем {0}", currPath);
      Config.TheInstance.TmpDir = Path.Combine(Path.GetTempPath(), "fa_temp");
      Config.TheInstance.AppPrefix = "FA";
      try {
        if (!Directory.Exists(Config.TheInstance.TmpDir)) {
          _log.InfoFormat("Создаю директорию {0}", Config.TheInstance.TmpDir);
          Directory.CreateDirectory(Config.TheInstance.TmpDir);
        }
        DocumentFactory.TheInstance.Reset();
      } catch (Exception ex) {
        _log.InfoFormat("Report lib error {0}", ex.Message);
        _log.Error("Ошибка при инициализации генератора документов", ex);
        Dispatcher.Invoke(DispatcherPriority.Normal, new Invoker(() => {
          Alert.Warning(Current.MainWindow, "Ошибка при инициализации генератора документов.\nФункция создания документов будет недоступна!");
        }));
      }
    }

    private void SetAttributeHyperlink() {
      // Marks Hyperlink's Command and CommandParameter as hidden from designer serialization
      // through XamlSetter, after BindingSave(true).
      XamlSetter.BindingSave(true);
      XamlSetter.SetAttribute(typeof(Hyperlink),
        new[] { "Command", "CommandParameter" },
        new System.Attribute[] {
          new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
          new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)
        }
      );
    }
    /// <summary>
    /// Создание главного окна
    /// </summary>
    private WMain CreateWMain() {
      WMain window = new WMain();
      // Every way of closing the main window goes through window_Closing, which saves settings and
      // picks the next step from the Tag.
      window.Closing += window_Closing;
      window.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/app-logo.ico"));
      _log.DebugFormat("WMain creating completed");
      return window;
    }
    /// <summary>
    /// Обработка ошибок
    /// </summary>
    private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
      // Marking the exception handled keeps the application running after any UI-thread exception,
      // which is only reported.
      e.Handled = true;
      if (String.Compare(e.Exception.Message.Trim(), "cannot open connection", StringComparison.Ordinal) == 0) {
        _log.Error(e.Exception);
        Alert.Warning(Current.MainWindow, "База данных не найдена или повреждена");
      } else {
        // For other errors, a missing database gets a connection warning; otherwise the full error
        // dialog is shown.
        if (!Home.Instance.IsDataBaseExist) {
          _log.Error("Нет связи с базой данных!", e.Exception);
          Alert.Warning(Current.MainWindow, "Нет связи с базой данных!");
        } else 
          Alert.Error(e.Exception);
      }
    }
    
    /// <summary>
    /// Skips closing the main session for unregister runs and after a failed init.
    /// </summary>
    private void App_Exit(object sender, ExitEventArgs e) {
      if (isUnregister) {
        return;
      }
      if (_hasInitError) {
        _log.Info("Application finished with init error");
        return;
      }
      _log.Info("Начинаю закрывать соединение с базой данных...");
      Home.Instance.CloseMainSession();
    }
    #endregion
  }
}
