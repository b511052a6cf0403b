/*
 * Main window that shows pages in a Frame (_PageContent) and switches between it and the loading,
 * blocked and error blocks. Construction sets navigation lookups, command bindings, frame events
 * and an SMain DataContext, then sends a debtor list built from every financial analysis to the
 * license server. On load it opens either the config page or the node and arguments saved in the
 * host config; on closing it rewrites detail-page nodes to their parent pages so the next start
 * can restore them, then saves window placement. An update notification shows a dialog that
 * follows the window's bottom-right corner as it moves or resizes.
 */
using log4net;

namespace GALRIRIX.ZALTARIX.UI
{
    using GALRIRIX.ZALTARIX.UI.Dialog;
    using GALRIRIX.ZALTARIX.UI.Reports;
    using GALRIRIX.BLL;
    using GALRIRIX.FA.License.LicenseOnline.Controllers;
    using GALRIRIX.FA.License.LicenseOnline.Updater;
    using GALRIRIX.FA.License.ServerLicense.Models;
    using GALRIRIX.UIBase;
    using GALRIRIX.UIKernel;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using System.Web.UI;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using ZALTARIX.Reports;
    using Interopt.Services.Master;
    using Xceed.Wpf.DataGrid;
    using Xceed.Wpf.DataGrid.Views;
    using System.Windows.Data;

    public partial class WMain : WMainBase, IComponentConnector
    {
        /// <summary>
        /// Created on first read and cached; the command wraps _PageContent, which exists only
        /// after InitializeComponent, so these properties are first read after it in the
        /// constructor.
        /// </summary>
        public CmdNavigationServiceHome CmdNavigationServiceHome
        {
            get
            {
                return _CmdNavigationServiceHome
                  ?? (_CmdNavigationServiceHome = GetCmdNavigationServiceHome());
            }
        }
        private CmdNavigationServiceHome
        GetCmdNavigationServiceHome()
        {
            return new CmdNavigationServiceHome(this._PageContent);
        }

        public CmdNavigationServiceBack CmdNavigationServiceBack
        {
            get
            {
                return _CmdNavigationServiceBack
                  ?? (_CmdNavigationServiceBack = GetCmdNavigationServiceBack());
            }
        }
        private CmdNavigationServiceBack
        GetCmdNavigationServiceBack()
        {
            return new CmdNavigationServiceBack(this._PageContent);
        }

        public CmdNavigationServiceForward CmdNavigationServiceForward
        {
            get
            {
                return _CmdNavigationServiceForward
                  ?? (_CmdNavigationServiceForward = GetCmdNavigationServiceForward());
            }
        }
        private CmdNavigationServiceForward
        GetCmdNavigationServiceForward()
        {
            return new CmdNavigationServiceForward(this._PageContent);
        }

        private Section DefaultSection
        {
            get { return Navigation.SFinAnalyze; }
        }

        public WMain()
        {
            // Static lookups on the base class are set before InitializeComponent so anything the
            // XAML triggers can already resolve nodes.
            WMainBase.NavigationGetByUri = Navigation.GetByUri;
            WMainBase.NavigationGetByNode = Navigation.GetByNode;
            
            System.Windows.Forms.Application.EnableVisualStyles();

            InitializeComponent();

            CommandBindings.AddRange(MainCommands.CommandBindings as System.Collections.ICollection);
            Locale.Instance.SetCurThreadUICulture();

            Closed += WMain_Closed;

            _PageContent.LoadCompleted += this.PageContent_LoadCompleted;
            // Multicast handlers run in subscription order, so the update check follows
            // PageContent_LoadCompleted after every completed page load.
            _PageContent.LoadCompleted += (s, e) =>
            {
                Updater.Instance.CheckUpdate();
            };

            _PageContent.Navigating += this.PageContent_Navigating;
            SizeChanged += WMain_SizeChanged;
            LocationChanged += WMain_LocationChanged;
            PreviewTextInput += WMain_PreviewTextInput;
            // The same SMain instance is the window's DataContext and the MainState read by the
            // rest of the window.
            _state = new SMain();
            DataContext = _state;

            CommandBindings.Add(this.CmdNavigationServiceBack.Binding);
            CommandBindings.Add(this.CmdNavigationServiceForward.Binding);
            CommandBindings.Add(this.CmdNavigationServiceHome.Binding);

            Updater.Instance.DistibutionUpdateIsReady += DistibutionUpdateIsReady;

            // Runs synchronously while the window is being built; any exception is caught and
            // logged, so a failed upload does not stop the window from opening.
            SaveDebtorsOnServer();
        }

        private void SaveDebtorsOnServer()
        {
            try
            {
                List<debtor> lst = new List<debtor>();
                // Builds one debtor record per financial analysis, taking identifiers and name
                // from its debtor and the manager name from its serialized variables.
                foreach (GALRIRIX.BLL.CFinAnalysis current in Home.Instance.FinAnalizFacade.GetAll())
                {
                    debtor item = new debtor
                    {
                        inn = current.Deptor.INN,
                        ogrn = current.Deptor.OGRN,
                        okved = current.Deptor.Okved,
                        title = current.Deptor.Name,
                        period = current.Period,
                        procedure_type = current.ProcedureType.ToString(),
                        manager_name = this.GetManagerNameFromVariables(current.Variables)
                    };
                    lst.Add(item);
                }
                LicenseOnlinePublicController.SaveDebtorsOnServer(lst, GALRIRIX.BLL.Home.Instance.UnpackedOnlineLicense.license_id);
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, not the exception message.
                _log.Error(ex.StackTrace);
            }
        }

        private string GetManagerNameFromVariables(string variables)
        {
            // Null or empty variables give a null manager name without attempting to deserialize.
            if (string.IsNullOrEmpty(variables))
            {
                return null;
            }
            FinAnalysisVariables finAnalysisVariables = Serializer<FinAnalysisVariables>.DeSerialize(variables);
            // A null deserialization result also yields a null manager name instead of throwing.
            return finAnalysisVariables?.Manager;
        }

        private void DistibutionUpdateIsReady(string PathToInstaller)
        {
            // The dialog is created once with the first installer path; later notifications show
            // the same instance with that first path.
            if (_updateAvailableDialog == null)
            {
                _updateAvailableDialog = new UpdateAvailableDialog(PathToInstaller);
            }

            CalculatePositionForUpdateAvailableDialog();

            _updateAvailableDialog.Show();
        }

        private void CalculatePositionForUpdateAvailableDialog()
        {
            if (_updateAvailableDialog != null)
            {

                // Keeps the dialog 20 units inside the window's right and bottom edges; e.g. Left
                // 100, ActualWidth 800, dialog Width 300 gives 100 + (800 − 320) = 580, so its
                // right edge sits at 880 against the window's 900.
                _updateAvailableDialog.Left = this.Left + (this.ActualWidth - (_updateAvailableDialog.Width + 20));
                _updateAvailableDialog.Top = this.Top + (this.ActualHeight - (_updateAvailableDialog.Height + 20));
            }
        }

        /// <summary>
        /// Null until the first update notification; the size and location handlers do nothing
        /// until then.
        /// </summary>
        private UpdateAvailableDialog _updateAvailableDialog;
        private void WMain_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculatePositionForUpdateAvailableDialog();
        }

        private void WMain_LocationChanged(object sender, EventArgs e)
        {
            CalculatePositionForUpdateAvailableDialog();
        }

        private void WMain_Initialized(object sender, EventArgs e)
        {
            // Restores saved window placement on Initialized, before Loaded runs.
            AppConfig.Instance.HostConfig.WMain.Restore(this);
        }

        private void WMain_Loaded(object sender, RoutedEventArgs e)
        {
            if (SMainBase.IsConfigView)
            {
                VisibilityForAdmin();
            }

            // The timer starts before the config check, so it runs in both the config and the
            // normal branch.
            StartTimer();

            _log.Debug("Window loaded.");

            // An uninitialised database forces config mode just as an explicit config view does,
            // and the config page is loaded with no arguments.
            if (Home.Instance.IsInit == false || SMainBase.IsConfigView)
            {
                _log.Debug("Database is not configuring, going to settings page...");
                SMainBase.IsConfigView = true;

                LoadPage(Navigation.Config, null);
                return;
            }
            else
            {
                _log.Info("Window loaded. Restoring last current tag...");
                _log.Info("Window loaded. Restoring last page...");

                string nodeName = AppConfig.Instance.HostConfig.ActiveNode;
                // This else branch is reached only when IsConfigView is false, so the flag is true
                // exactly when the saved node is the config page.
                bool definedChangingConfig = (nodeName == Navigation.GetByNode(Navigation.Config))
                                             && (!SMainBase.IsConfigView);

                // An empty, unknown or config node falls back to the default node of SFinAnalyze
                // with the current state's arguments; otherwise the saved node opens with the
                // saved arguments.
                if (nodeName == string.Empty
                 || Navigation.GetByName(nodeName) == null
                 || definedChangingConfig)
                {
                    LoadPage(DefaultSection.DefaultNode, MainState.Args);
                }
                else
                {
                    LoadPage(Navigation.GetByName(nodeName),
                             AppConfig.Instance.HostConfig.ActiveArgs as Arguments);
                }
            }

            SetTitle();
        }

        protected override void ShowBalanceImportForm(SMainBase state)
        {
            // The flag is cleared before the Rosstat balance command runs, so one request triggers
            // the import only once.
            if (state.Page.GetType() == typeof(PFinAnaliz) && MasterScriptingContext.IsNeedShowFormImportBalances)
            {
                MasterScriptingContext.IsNeedShowFormImportBalances = false;
                PFinAnaliz.CmdGetBalancesFromRosstat.Executed(state, null);
            }
        }

        private void SetTitle()
        {
            if (SMainBase.IsConfigView)
                Title = string.Format("Финансовый анализ (Режим настройки приложения)");
        }

        private void WMain_Closing(object sender, CancelEventArgs e)
        {
            _log.Debug("Window closing. Saving last page in config...");
            // Rewrites the saved node before window placement is stored, so the next WMain_Loaded
            // opens a page its saved arguments can describe.
            FixedPageToRestoring();

            AppConfig.Instance.HostConfig.WMain.Save(this);
            ClearNavigationPages();
        }

        private void FixedPageForFactorValues()
        {
            FValuesListArgs fValueArgs = AppConfig.Instance.HostConfig.ActiveArgs as FValuesListArgs;
            // The saved period id leads to its analysis; if the args are not FValuesListArgs this
            // throws before anything is changed, and FixedPageToRestoring logs it, leaving the
            // node as saved.
            CPeriod cperiod = Home.Instance.PeriodFacade.GetPeriodById(fValueArgs.PeriodId);
            AppConfig.Instance.HostConfig.ActiveArgs = new FinAnalysisArgs(cperiod.FinAnalysis.Id);
            AppConfig.Instance.HostConfig.ActiveNode = "FinAnalizCard";
        }

        private void FixedPageForSettings()
        {
            AppConfig.Instance.HostConfig.ActiveNode = "FinAnalizCard";
        }

        private void FixedPageForDeptor()
        {
            AppConfig.Instance.HostConfig.ActiveNode = "Deptors";
        }

        private void FixedPageForFactorCard()
        {
            FactorArgs factorArgs = AppConfig.Instance.HostConfig.ActiveArgs as FactorArgs;
            // A factor card is restored as the card of the analysis it belongs to, keeping that
            // analysis id.
            AppConfig.Instance.HostConfig.ActiveArgs = new FinAnalysisArgs(factorArgs.FinAnalysisId);
            AppConfig.Instance.HostConfig.ActiveNode = "FinAnalizCard";
        }

        private void FixedPageToRestoring()
        {
            try
            {
                // E.g. ActiveNode "FactorCard" with FactorArgs for analysis 7 becomes
                // "FinAnalizCard" with FinAnalysisArgs(7); node names not listed are kept as
                // saved.
                switch (AppConfig.Instance.HostConfig.ActiveNode)
                {
                    case "FactorValues":
                        FixedPageForFactorValues();
                        break;
                    case "FinSettings":
                        FixedPageForSettings();
                        break;
                    case "DeptorCard":
                        FixedPageForDeptor();
                        break;
                    case "FactorCard":
                        FixedPageForFactorCard();
                        break;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        #region WMainBase abstracts impl

        protected override bool GetIsLoading()
        {
            // Loading is inferred from whether the loading block is currently visible.
            return _VLoad.Visibility == Visibility.Visible;
        }

        protected override bool IsConfigPage()
        {
            return MainState.Node.PageUri == Navigation.Config.PageUri;
        }

        protected override bool IsShowDate()
        {
            return Home.Instance.IsShowDate;
        }

        protected override void VisibleBlockError()
        {
            // The error block is the only one shown without the page header.
            VisibleBlock(_VError, false);
        }

        protected override void VisibleBlocked()
        {
            VisibleBlock(_VBlocked);
        }

        protected override void VisibleLoading()
        {
            VisibleBlock(_VLoad);
        }

        protected override void VisiblePageContent()
        {
            VisibleBlock(_PageContent);
        }

        public override Frame GetPageContent()
        {
            return _PageContent;
        }
        #endregion

        #region public access

        public override void LoadPage(Node node)
        {
            LoadPage(node, null);
        }

        public override void LoadPage(Node node, Arguments args)
        {
            _log.Debug("");
            _log.DebugFormat("Start loading page '{0}'", node.PageUri);
            // Requesting the analysis list while it is already the current node is ignored.
            if (this.MainState.Node == node && node.PageUri == Navigation.PFinAnalysisList.PageUri)
            {
                _log.Info("Tryind to back in ain window from Main window");
                return;
            }
            AppCursor.SetWait();
            // Dispatcher.Invoke is synchronous, so the loading block is visible before navigation
            // starts.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Invoker(ShowLoadingPage));

            var oldPage = _PageContent.Content as BasePage;
            // The old page is told it is being left before the frame navigates away.
            if (oldPage != null) oldPage.Leave();

            // For the same page URI a fresh page instance is loaded and navigated to as an object;
            // the Pair passes node and arguments to the page as navigation extra data.
            if (oldPage != null && oldPage.Node.PageUri == node.PageUri)
            {
                var page = Application.LoadComponent(node.PageUri) as BasePage;
                _PageContent.Navigate(page, new Pair(node, args));
            }
            else
                _PageContent.Navigate(node.PageUri, new Pair(node, args));

        }
        #endregion

        private void VisibilityForAdmin()
        {
            _Status.Visibility = Visibility.Collapsed;
            _Splitter.Visibility = Visibility.Collapsed;
        }

        private void VisibleBlock(UIElement block, bool visible_header = true)
        {
            // Collapses every block except the target and then shows the target, so exactly one of
            // the four is visible afterwards.
            if (_PageContent != block) _PageContent.Visibility = Visibility.Collapsed;
            if (_VLoad != block) _VLoad.Visibility = Visibility.Collapsed;
            if (_VBlocked != block) _VBlocked.Visibility = Visibility.Collapsed;
            if (_VError != block) _VError.Visibility = Visibility.Collapsed;

            // The blocked view takes its blocking type from the current page's state when a page
            // exists.
            if (block == _VBlocked && MainState.Page != null)
            {
                this._VBlocked.Type = MainState.Page.BaseState.TypePageBlocking;
            }

            block.Visibility = Visibility.Visible;
            _PageHeader.Visibility = visible_header ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void EnablePanels(bool enabledAction, bool enabledSubAction, bool enableHeaderPanel = true)
        {
            // The sub-action panel is shown only when requested, a page is loaded and that page
            // has actions.
            _SubActionPanel.Visibility =
                enabledSubAction && MainState != null && MainState.Page != null && MainState.Page.IsActions
                    ? Visibility.Visible : Visibility.Collapsed;

            _PageHeader.Visibility = enableHeaderPanel ? Visibility.Visible : Visibility.Collapsed;
        }

        #region command handling

        private void CommandBindingRefresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Refresh is ignored while a page is loading.
            if (IsLoading) return;

            _log.Debug("");
            _log.Debug("=== REFRESH ====");

            try
            {
                SBaseState currentState = MainCommand
                  .MainState(sender)
                  .Page
                  .BaseState;

                // The session is reloaded only outside the config page and only when the status is
                // OK.
                if ((!(currentState is SConfig)) && (Home.Instance.IsStatusOk))
                {
                    Home.Instance.ReloadSession();
                }

                // On grid pages new Arguments replace both the saved and the page's arguments;
                // otherwise the current item is stored in the static SGridBase.LastSelectedItem
                // before the frame refreshes.
                if (currentState is SGridBase)
                {
                    if (e.Parameter is Arguments)
                    {
                        var refreshArgs = e.Parameter as Arguments;
                        AppConfig.Instance.HostConfig.ActiveArgs =
                          refreshArgs;
                        MainCommand
                          .MainState(sender)
                          .Page
                          .BaseState
                          .Arguments = refreshArgs;
                    }
                    else
                    {
                        SGridBase.LastSelectedItem =
                          (currentState as SGridBase).CurrentItem;
                    }
                }
                _PageContent.Refresh();
            }
            catch (Exception ex)
            {
                _log.Error("Refresh error", ex);

                // Errors are logged and shown as a warning instead of propagating out of the
                // command.
                Alert.Warning(Application.Current.MainWindow, "При обновлении страницы произошла ошибка.\nСмотрите протокол работы программы!");
            }
        }

        private void CommandBindingNavigate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Blocks navigation while loading or before the database is initialised; otherwise the
            // event args are left untouched.
            if (IsLoading || !Home.Instance.IsInit)
            {
                e.CanExecute = false;
                e.Handled = true;
            }
        }
        #endregion
        #region text input events handlers
        private void WMain_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typing on the factor values list never moves focus.
            if (_SubActionPanel._search.State is SFactorValuesList)
            {
                return;
            }

            // Text typed anywhere inside this window outside a TextBox moves focus to the search
            // box, but only while the search box is visible.
            if (sender is WMain
              || e.OriginalSource is WMain
              || WPFParentFinder.TryFindParent<WMain>(e.OriginalSource as DependencyObject) != null)
            {
                if (!(e.OriginalSource is TextBox)
                   && _SubActionPanel._search.IsVisible)
                {
                    _SubActionPanel._search.SetFocus();
                }
            }
        }
        #endregion
        private void WMain_Closed(object sender, EventArgs e)
        {
            // Removes all command bindings when the window closes, including the navigation
            // commands added in the constructor.
            CommandBindings.Clear();
        }

        private CmdNavigationServiceHome _CmdNavigationServiceHome;
        private CmdNavigationServiceBack _CmdNavigationServiceBack;
        private CmdNavigationServiceForward _CmdNavigationServiceForward;
    }
}
