/*
 * Shows the startup and login window and drives App.InitApp off the UI thread before handing over
 * to the main window. On Loaded it BeginInvokes App.OnAppInit with itself, so InitApp can report
 * progress through SetProgress. The completion callback returns to the dispatcher and chooses to
 * start the main window, close, or wire keys and run. Closing it while no other main window has
 * taken over calls App.CloseMain.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using log4net;
using GALRIRIX.ZALTARIX.UI;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.FA.App {
  /// <summary>
  /// Interaction logic for Splash.xaml
  /// </summary>
  public partial class Splash : INotifyPropertyChanged {
    private static ILog _log = LogManager.GetLogger( typeof( App ) );
    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged(String name) {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(name));
    }

    private Boolean _issettings;
    /// <summary>
    /// True for the Splash(true) opened for admin login; InitApp then skips the one-time setup.
    /// </summary>
    public Boolean IsSettings { get { return _issettings; } }

    public Splash() {
      InitializeComponent();
      _log.InfoFormat("************** ENTRY POINT ***********************");

      Icon = BitmapFrame.Create(new Uri("pack://application:,,,/app-logo.ico"));
      Loaded += SplashForm_Loaded;
      Closed += Splash_Closed;

      // The wait cursor stays until the init callback sets the arrow.
      AppCursor.SetWait();

      // Lets the window's bindings read Progress, Product and Version.
      DataContext = this;
    }
    public Splash(Boolean issettings)
      : this() {
      _issettings = issettings;
    }

    private void SplashForm_Loaded(object sender, RoutedEventArgs e) {
      _log.InfoFormat("-splash form loaded-");
      IAsyncResult result = null;

      AsyncCallback ac = ar => {
        // EndInvoke yields InitApp's boolean result; InitApp catches its own exceptions.
        Boolean appinitresult = App.Current.OnAppInit.EndInvoke(result);
        try {
          Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Invoker(() => {
            AppCursor.SetArrow();
            // Home not initialized goes straight to RunMain. A settings splash runs. A successful
            // init adds the Enter/Escape keys, switches to the login state and runs. A failed init
            // closes, and because this splash is still the main window, Splash_Closed calls
            // CloseMain.
            if (!Home.Instance.IsInit) {
              _log.Info("instance is init. Run main started");
              RunMain();
            } else {
              if (_issettings) {
                _log.Info("_issettings. Run started");
                Run();
              } else {
                if (appinitresult) {
                  _log.Info("appinitresult. Run started");
                  KeyDown += Splash_KeyDown;

                  SetVisiblePanel(SplashPanel.Login);

                  Run();
                } else
                  Close();
              }
            }
          }));
        }
        catch (Exception ex) {
          _log.InfoFormat("{0}", ex.Message);
          throw;
        }
      };
      result = App.Current.OnAppInit.BeginInvoke(this, ac, null);
    }

    /// <summary>
    /// Errors are shown and swallowed, leaving the splash open so Ok, Enter or the link can try
    /// again.
    /// </summary>
    private void Run() {
      try {
        _log.InfoFormat("Run started");
        RunMain();
      }
      catch (Exception ex) {
        _log.InfoFormat("Ошибка в вызове функции :{0}", ex.Message);
        _log.Error(ex);
        Alert.Error(ex);
      }
    }

    /// <summary>
    /// App.RunMain must set MainWindow to WMain before Close. Otherwise Splash_Closed would see
    /// this splash as the main window and call CloseMain.
    /// </summary>
    private void RunMain() {
      try {
        _log.InfoFormat("-app starting-");
        App.Current.RunMain();
      }
      catch (Exception ex) {
        _log.InfoFormat("-app starting error :{0}", ex.Message);
        throw;
      }
      Close();
      try {
        _log.InfoFormat("-main window showing-");
        Application.Current.MainWindow.Show();
      }
      catch (Exception ex) {
        _log.InfoFormat("main window error :{0}", ex.Message);
        throw;
      }
    }

    public enum SplashPanel {
      Loaded, Login
    }
    private String _Progress = String.Empty;
    public String Progress {
      get { return _Progress; }
      set {
        _Progress = value;
        OnPropertyChanged("Progress");
      }
    }

    #region iData Members
    public String Product {
      get { return String.Format(@"{0} {1}, «Северные программные решения»", (char)169, DateTime.Now.Year); }
    }
    public String Version {
      get {
        // ToString(4) prints all four version parts, e.g. 3.1.0.7.
        return Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL
          ? String.Format("«ТРИАЛ» Версия {0}", Home.PRODUCT_VERSION.ToString(4))
          : String.Format("«ПРО» Версия {0}", Home.PRODUCT_VERSION.ToString(4));
      }
    }

    /// <summary>
    /// Called from InitApp's pool thread; BeginInvoke posts the update to the UI thread without
    /// waiting and appends an ellipsis.
    /// </summary>
    public void SetProgress(String name) {
      _log.Info("Инициализация прогрессбара");
      try {
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Invoker(() => {
          Progress = name + "…";
        }));
      } catch(Exception ex) {
        _log.InfoFormat("Ошибка при инициализации прогрессбара {0}", ex.Message); ;
        throw;
      }
    }
    #endregion
    /// <summary>
    /// Only the cursor changes: wait for Loaded, arrow for Login.
    /// </summary>
    public void SetVisiblePanel(SplashPanel pnl) {
      if (pnl == SplashPanel.Loaded)
        AppCursor.SetWait();
      else
        AppCursor.SetArrow();
    }

    private void bCancel_Click(object sender, RoutedEventArgs e) {
      Close();
    }

    private void bOk_Click(object sender, RoutedEventArgs e) {
      Run();
    }

    private void Splash_KeyDown(object sender, KeyEventArgs e) {
      // This handler is attached only after a successful init.
      if (e.Key == Key.Return)
        Run();

      if (e.Key == Key.Escape)
        Close();
    }

    private void Splash_Closed(object sender, EventArgs e) {
      // MainWindow is null or still this splash when no main window was installed, so the session
      // is ended.
      if ((Application.Current.MainWindow == null) || (Application.Current.MainWindow == this))
        App.Current.CloseMain();
    }

    private void LinkLabel_Click(object sender, RoutedEventArgs e) {
      Run();
    }
  }
}
