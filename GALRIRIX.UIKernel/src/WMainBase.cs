/*
 * Base navigation window that drives the page life cycle of the main screen. Navigating shows a
 * loading screen. When the frame finishes loading, the window works out the node and arguments for
 * the page, hooks its data-loaded and load-error events, and loads it. It then records the active
 * node in the host configuration and hands page, arguments and node to the main state. Data events
 * either reveal the page and rebind its commands, show a blocked or error view, or return home
 * when the object is gone. Visual switching and panel enabling are virtual no-op hooks, and an
 * idle-time check can shut the application down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Threading;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    public class WMainBase : NavigationWindow, IProvideCustomContentState
    {
        /// <summary>
        /// Both static lookups are called without a null check during LoadCompleted, so they must
        /// be assigned before the first page finishes loading.
        /// </summary>
        public static GetByUri NavigationGetByUri;
        public static GetByNode NavigationGetByNode;
        public static String CMD_LOGOUT = "LOGOUT";
        public static String CMD_LOGOUT_ERROR = "LOGOUTERROR";
        public static string CMD_LOGINADMIN = "LOGINADMIN";
        protected static ILog _log = LogManager.GetLogger(typeof(WMainBase));
        /// <summary>
        /// A WinForms control created with the window and exposed through WinFormsControl.
        /// </summary>
        private System.Windows.Forms.Control _helpform = new System.Windows.Forms.Control();
        protected IState _state;

        protected IList<CommandBinding> _bindings;
        /// <summary>
        /// Tick count of the last idle check; starting at construction time delays the first check
        /// by the full interval.
        /// </summary>
        private long g_LastDataCheck = DateTime.Now.Ticks;
        protected bool _removeBackEntry;
        protected DateTime _loadstart;
        protected bool _isNavigate;

        public bool IsLoading
        {
            get { return GetIsLoading(); }
        }
        public SMainBase MainState
        {
            get { return _state as SMainBase; }
        }
        public System.Windows.Forms.Control WinFormsControl
        {
            get { return _helpform; }
        }

        protected void StartTimer()
        {
            // No timer is created: the check runs on each dispatcher idle notification and decides
            // by elapsed time whether to act.
            ComponentDispatcher.ThreadIdle += ComponentDispatcher_ThreadIdle;
        }

        void ComponentDispatcher_ThreadIdle(object sender, EventArgs e)
        {
            try
            {
                CheckConnectionStatus();
            }
            catch (OutOfMemoryException exc)
            {
                // Unsubscribing first stops further idle checks; the alert and shutdown are queued
                // on the dispatcher rather than run inside the idle handler.
                ComponentDispatcher.ThreadIdle -= ComponentDispatcher_ThreadIdle;
                _log.FatalFormat(@"Произошел сбой в фоновом потоке", exc);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Invoker(() =>
                    {                        
                        Alert.Warning(Application.Current.MainWindow, "В программе произошла ошибка.\nПриложение будет закрыто.");
                        Application.Current.Shutdown();
                    }
                ));
                
            }            
        }

        private void CheckConnectionStatus()
        {
            // проверять раз в 20 секунд
            if (Math.Abs(DateTime.Now.Ticks - g_LastDataCheck) > 200000000)
            {
                // 200,000,000 ticks at 100 ns each is 20 s, and Math.Abs also fires when the clock
                // moves back by more than that. Shutdown needs a finished page, a current node, a
                // non-config page and IsShowDate true; the base IsShowDate returns false.
                if (!IsLoading && MainState.Node != null && !IsConfigPage() && IsShowDate())
                {
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                        new Invoker(() =>
                        {
                            Alert.Warning(Application.Current.MainWindow,
                                "Дата запуска программы не совпадает с требуемой.\nПриложение будет закрыто!");
                            Application.Current.Shutdown();
                        }
                    ));
                }
                // Reset after each interval whether or not the shutdown was queued.
                g_LastDataCheck = DateTime.Now.Ticks;
            }
        }



        protected void SetInputBindings(FrameworkElement obj, InputBindingCollection bindings)
        {
            // Children that are not FrameworkElements arrive here as null and end that branch of
            // the walk.
            if (obj == null)
            {
                return;
            }
            // An element already holding this very collection is left alone. Every other element
            // has its bindings cleared and refilled from it, and then its visual children are
            // visited.
            if (obj.InputBindings != null && obj.InputBindings != bindings)
            {
                obj.InputBindings.Clear();
                obj.InputBindings.AddRange(bindings);
            }
            var cnt = System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < cnt; ++i)
            {
                FrameworkElement element =
                    System.Windows.Media.VisualTreeHelper.GetChild(obj, i) as FrameworkElement;
                SetInputBindings(element, bindings);
            }
        }

        protected void SetPageCommands()
        {
            // The previous page's bindings are removed first so commands do not pile up across
            // pages; MainState.Page must already be set.
            if (_bindings != null)
            {
                foreach (var binding in _bindings)
                {
                    this.CommandBindings.Remove(binding);
                }
            }
            _bindings = MainState.Page.ActionCommandBindings;
            this.CommandBindings.AddRange(_bindings as ICollection);
            InputBindingCollection bindings1 = MainState.Page.InputBindings;
            SetInputBindings(this, bindings1);
            // Asks WPF to re-query CanExecute so buttons reflect the new command set.
            CommandManager.InvalidateRequerySuggested();
        }

        public virtual void LoadPage(Node node)
        {
            LoadPage(node, null);
        }

        /// <summary>
        /// The base version does nothing; the one-argument overload forwards here with null
        /// arguments.
        /// </summary>
        public virtual void LoadPage(Node node, Arguments args)
        {
        }

        protected void PageContent_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Back and forward set _isNavigate so LoadCompleted rebuilds node and arguments from
            // the journal page instead of from ExtraData.
            if (e.NavigationMode == NavigationMode.Back)
            {
                _log.Debug("");
                _log.Debug("=== NavBack ====");
                _isNavigate = true;
            }
            else if (e.NavigationMode == NavigationMode.Forward)
            {
                _log.Debug("");
                _log.Debug("=== NavFwd ====");
                _isNavigate = true;
            }
            else
            {
                _log.Debug("Navigation to the next page...");
            }

            // The loading screen is shown synchronously unless GetIsLoading already reports
            // loading.
            if (!IsLoading)
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Invoker)ShowLoadingPage);
        }

        protected void PageContent_LoadCompleted(object sender, NavigationEventArgs e)
        {
            _log.Debug("Initializing loaded page...");
            // Set by the load-error handler so the page whose object vanished is dropped from the
            // back stack.
            if (_removeBackEntry)
            {
                this.NavigationService.RemoveBackEntry();
                _removeBackEntry = false;
            }
            BasePage page = (sender as Frame).Content as BasePage;
            Pair pair = e.ExtraData as Pair;
            // Journal navigation carries no ExtraData, so the pair is rebuilt from the page. It
            // uses the page's own node when the URI is null, or else the node found for the URI,
            // plus the page's saved arguments.
            if (_isNavigate && pair == null && page != null && page.BaseState != null)
            {
                pair = new Pair(e.Uri == null ? page.Node : NavigationGetByUri(e.Uri), page.BaseState.Arguments);
            }
            Arguments args = null;
            Node node = pair != null ? pair.First as Node : null;
            // Without a node from the pair, the main state's current node is kept.
            if (node == null)
            {
                node = this.MainState.Node;
            }
            this.MainState.Initialize(node);
            if (page.Node != null || pair != null)
            {
                page.Node = page.Node ?? (pair.First as Node);
                // The page's own arguments win when the page already has them, when there is no
                // pair, or on back and forward navigation; otherwise the pair's second item is
                // used when it is Arguments.
                if (page.BaseState.Arguments != null || pair == null || _isNavigate)
                {
                    args = page.BaseState.Arguments;
                }
                else
                {
                    args = pair.Second == null ? null : pair.Second as Arguments;
                }
            }
            else
            {
                // With neither a page node nor a pair, the page takes the main state's node and
                // the host's last active arguments.
                page.Node = this.MainState.Node;
                args = (Arguments)AppConfig.Instance.HostConfig.ActiveArgs;
            }

            // Removing before adding keeps each handler registered once, even when the same page
            // instance loads again.
            page.RemoveHandler(BasePage.PageDataLoadedEvent,
                new RoutedEventHandler(this.WMain_PageDataLoaded));
            page.AddHandler(BasePage.PageDataLoadedEvent,
                new RoutedEventHandler(this.WMain_PageDataLoaded));
            page.RemoveHandler(BasePage.PageDataLoadErrorEvent,
                new RoutedEventHandler(this.WMain_PageDataLoadError));
            page.AddHandler(BasePage.PageDataLoadErrorEvent,
                new RoutedEventHandler(this.WMain_PageDataLoadError));

            // The page loads before the host records its active node and arguments, and before the
            // main state is initialized, which raises the Section and Page notifications.
            page.Load(args);
            ConfigHost host = AppConfig.Instance.HostConfig;
            host.ActiveNode = NavigationGetByNode(page.Node);
            host.ActiveArgs = args;
            page.BaseState.PropertyChanged += BaseState_PropertyChanged;
            this.MainState.Initialize(page, args, page.Node);

            _log.Debug("Initialization complete.");
            _isNavigate = false;
        }

        protected virtual void ShowBalanceImportForm(SMainBase state) { }

        private void WMain_PageDataLoaded(object sender, RoutedEventArgs e)
        {
            // Error pages are handled by the load-error event instead.
            if (this.MainState.Page.IsError)
                return;

            // A blocked page gets the block view, with sub-actions disabled, instead of its
            // content.
            if (this.MainState.Page.BaseState.IsBlocked)
            {
                _log.Debug("Page blocked");
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Invoker) ShowBlock);
                return;
            }

            _log.Debug("Page data loaded OK");
            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Invoker)CloseLoadingPage);

        }

        private void WMain_PageDataLoadError(object sender, RoutedEventArgs e)
        {
            if (!this.MainState.Page.IsError)
                return;
            _log.Debug("Page data loaded with ERROR!");
            // A missing object sends the user to the home node and marks the current back entry
            // for removal on the next load; other errors show the error view asynchronously.
            if (this.MainState.Page.LoadingException is ObjectNotFoundException)
            {
                _log.WarnFormat("Карточка запрашиваемого объекта не найдена!\nВозможно объект был удален.");
                _removeBackEntry = true;
                MainCommands.GoNode.Execute(Navigation.Home, this);
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Invoker)ShowError);

            }
        }

        private void BaseState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new data source re-enables all three panels, queued on the dispatcher.
            if (e.PropertyName == "DataSource")
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                            new Invoker(() => EnablePanels(true, true, true)));
            }
        }

        private void ShowError()
        {
            _log.Debug("Start showing error state into the screen...");
            VisibleBlockError();
            // Actions and header stay enabled but sub-actions are disabled; page commands are not
            // rebound.
            EnablePanels(true, false, true);
            AppCursor.SetArrow();
        }

        private void ShowBlock()
        {
            _log.Debug("Start showing blocked state into the screen...");
            VisibleBlocked();
            SetPageCommands();
            EnablePanels(true, false, true);
            // PageLoaded is raised even for a blocked page, after its commands are bound.
            MainState.PageLoaded();
            AppCursor.SetArrow();

        }

        protected void ShowLoadingPage()
        {
            // Start time for the duration logged in CloseLoadingPage; all panels stay disabled
            // until loading ends.
            _loadstart = NowProvider.Instance.Now;
            _log.Debug("Start showing loading screen...");
            AppCursor.SetWait();
            VisibleLoading();
            EnablePanels(false, false, false);
            WeakReferences.Instance.Print();
        }

        private void CloseLoadingPage()
        {
            _log.Debug("Start closing loading screen and showing real page...");
            // The order is: show content, bind the page's commands, enable panels, raise
            // PageLoaded, then give subclasses the import-form hook and log the load time.
            VisiblePageContent();
            SetPageCommands();
            EnablePanels(true, true, true);
            MainState.PageLoaded();
            AppCursor.SetArrow();
            ShowBalanceImportForm(MainState);
            _log.DebugFormat("Load page: '{0}'", NowProvider.Instance.Now - _loadstart);
        }

        protected virtual bool GetIsLoading()
        {
            // The base answers false, so every navigation shows the loading screen.
            return false;
        }

        protected virtual bool IsConfigPage()
        {
            return false;
        }

        protected virtual bool IsShowDate()
        {
            // The base answers false, so the idle date check never shuts the application down
            // unless this is overridden.
            return false;
        }

        protected virtual void EnablePanels(bool enabledAction, bool enabledSubAction, bool enableHeaderPanel = true)
        {
        }
        protected virtual void VisibleBlockError()
        {
        }
        protected virtual void VisibleBlocked()
        {
        }
        protected virtual void VisibleLoading()
        {
        }
        protected virtual void VisiblePageContent()
        {
        }

        public virtual Frame GetPageContent()
        {
            return null;
        }
        public CustomContentState GetContentState()
        {
            // Returns a state whose Replay does nothing, so journal entries made from it restore
            // no content.
            return new WMainContentState(this);
        }

        /// <summary>
        /// Удалить все записи о прошлых страницах
        /// </summary>
        protected void ClearNavigationPages()
        {
            // The pushed entry is removed too: the loop pops until CanGoBack is false, leaving the
            // back stack empty.
            this.NavigationService.AddBackEntry(GetContentState());
            while (NavigationService.CanGoBack)
            {
                NavigationService.RemoveBackEntry();
            }
        }
    }

    [Serializable]
    class WMainContentState : CustomContentState
    {
        /// <summary>
        /// Set by the constructor; Replay does not use it.
        /// </summary>
        private NavigationWindow window;
        public WMainContentState(NavigationWindow window)
        {
            this.window = window;
        }

        public override void Replay(NavigationService navigationService, NavigationMode mode)
        {
        }
    }
}
