/*
 * Configuration page that hosts the database, registration and update commands. The constructor
 * binds every command from ConfigCommands to the page and subscribes to the main window's
 * ContentRendered. When that event fires and USER_REQUEST_SENT is set, the CmdAppyKey wizard runs
 * with this page as sender. MyState exposes the SConfig that CmdCreateRequest reads through the
 * sender.
 */
using System;
using System.Windows;
using GALRIRIX.UIBase;


namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Настройка приложения
  /// </summary>
  public partial class PConfig : BasePage
  {
    #region Состояние

    public SConfig MyState
    {
      // Null when the base state is not an SConfig. CreateState below returns an SConfig for this
      // cast.
      get { return BaseState as SConfig; }
    }
    #endregion //Состояние
    /// <summary>
    /// Создать страницу с параметрами настроек
    /// </summary>
    public PConfig()
    {
      InitializeComponent();

      Loaded += PConfig_Loaded;
      // The bindings sit on this page, so command handlers receive the page as sender, which
      // CmdCreateRequest.CanExecute casts to PConfig.
      this.InitActions();
      Application.Current.MainWindow.ContentRendered += MainWindow_ContentRendered;


    }

    /// <summary>
    /// После загрузки активного окна, необходимо выполнить активацию ключа, если он поставлен
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainWindow_ContentRendered(object sender, EventArgs e)
    {
      // CmdCreateRequest sets this flag and CmdAppyKey clears it after a key is applied. Only the
      // flag and the product type are checked here. The database-version and iron-key conditions
      // of CmdAppyKey.CanExecute are not applied.
      if ((GALRIRIX.ZALTARIX.UI.Properties.Settings.Default.USER_REQUEST_SENT) && (BLL.Home.PROGRAM_TYPE != BLL.PRODUCT_TYPES.EMPTY))
      {
        Dispatcher.Invoke(new Action(() =>
          {
              // A fresh CmdAppyKey instance is called directly with null event args, which its
              // Executed does not read.
              new CmdAppyKey().Executed(this, null);
          }
          ));              
      }
    }

    private void PConfig_Loaded(object sender, RoutedEventArgs e)
    {
      MyState.PropertyChanged += MyState_PropertyChanged;
      
    }

    void MyState_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
    }

    void InitActions()
    {
      CommandBindings.Add(ConfigCommands.ChangeDB.Binding);
      CommandBindings.Add(ConfigCommands.Reset.Binding);
      CommandBindings.Add(ConfigCommands.CreateRequest.Binding);
      CommandBindings.Add(ConfigCommands.ApplyKey.Binding);
      CommandBindings.Add(ConfigCommands.RegApp.Binding);
      CommandBindings.Add(ConfigCommands.UpdateDB.Binding);
      CommandBindings.Add(ConfigCommands.ActivatingSupport.Binding);
      SetWindowTitle("Настройка приложения");
    }

    protected override SBaseState CreateState()
    {
      return new SConfig();
    }
  }
}
