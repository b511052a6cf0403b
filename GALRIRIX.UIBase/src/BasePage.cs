/*
 * Base page class that builds its state object through the overridable CreateState and uses it as
 * DataContext and title source. It loads data into that state either on a background worker or on
 * the calling thread. Either way, it reports the outcome by raising a bubbling routed event,
 * loaded or load error, through the dispatcher. It also collects command bindings from its
 * overridable action lists, shows or hides sections by code, and gives the navigation journal a
 * snapshot built from its state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using log4net;
using System.Windows;

namespace GALRIRIX.UIBase
{
    public class BasePage : Page, INotifyPropertyChanged, IProvideCustomContentState
    {
        /// <summary>
        /// Used as the property name when BaseState changes; BasePage_PropertyChanged compares
        /// against it to attach to the new state's PropertyChanged.
        /// </summary>
        public const string ESTATE = "State";
        private static ILog _log = LogManager.GetLogger(typeof(BasePage));

        #region My properties

        public virtual bool ShowBackButton
        {
            get { return false; }
        }

        public virtual ICommand CommandToBackPage
        {
            get { return null; }
        }

        public virtual string BackButtonTooltip
        {
            get { return string.Empty; }
        }

        public virtual void Leave()
        {

        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Invoke runs the assignment synchronously on the application dispatcher. Any exception,
        /// including one thrown while reaching Application.Current, is logged and not rethrown.
        /// </summary>
        protected void SetWindowTitle(string title)
        {
            try
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    Application.Current.MainWindow.Title = title;
                }));
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        #endregion

        #region Loader

        /// <summary>
        /// Both events bubble, so handlers on ancestor elements of the page receive the load
        /// outcome; IsError decides which of the two is raised.
        /// </summary>
        public static readonly RoutedEvent PageDataLoadedEvent =
            EventManager.RegisterRoutedEvent("PageDataLoadedEvent",
                                             RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BasePage));

        public static readonly RoutedEvent PageDataLoadErrorEvent =
            EventManager.RegisterRoutedEvent("PageDataLoadErrorEvent",
                                             RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BasePage));


        #endregion

        #region Constructor

        /// <summary>
        /// One worker per page, and it allows cancellation; LoadAsync uses it and ignores new
        /// requests while it is running.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();

        public BasePage()
        {
            WeakReferences.Instance.Add(this);
            _log.DebugFormat("Creating new instance of page...");

            // With KeepAlive, WPF navigation keeps this page instance in the journal and reuses it
            // when the user goes back, instead of creating a new one.
            KeepAlive = true;
            // Subscribed before BaseState is assigned below, so the setter's ESTATE notification
            // reaches BasePage_PropertyChanged and hooks the state's Title changes.
            PropertyChanged += BasePage_PropertyChanged;

            _worker.DoWork += _LoadDataWorker_DoWork;
            _worker.RunWorkerCompleted += _LoadDataWorker_RunWorkerCompleted;
            _worker.WorkerSupportsCancellation = true;

            // CreateState is virtual and runs the derived override before the derived constructor
            // body. When it returns null, the Title is not set and no state handler is attached.
            BaseState = CreateState();
            DataContext = BaseState;
            if (BaseState != null)
            {
                Title = BaseState.Title;
            }

            Loaded += OnBasePageLoaded;
        }

        public virtual void OnBasePageLoaded(object sender, RoutedEventArgs e )
        {
        }

        #endregion

        protected virtual SBaseState CreateState()
        {
            return null;
        }
         
        #region IL Interface

        public void Load(Arguments args)
        {
            LoadAsync(args);
        }

        /// <summary>
        /// When the worker is already busy, the call returns at once and its args are dropped;
        /// nothing is queued.
        /// </summary>
        public void LoadAsync(Arguments args)
        {
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// LoadData runs on the calling thread and any exception is kept in LoadingException rather
        /// than thrown. The outcome event is still posted at Normal priority, after this method
        /// returns.
        /// </summary>
        public void LoadSync(Arguments args)
        {
            _log.DebugFormat("Starting direct loading...");
            LoadingException = null;
            try
            {
                BaseState.LoadData(args);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                LoadingException = ex;
            }

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Invoker)(() =>
            {
                RaiseEvent(
                    new RoutedEventArgs(IsError ? PageDataLoadErrorEvent : PageDataLoadedEvent, this));
            }));
        }

        #endregion

        #region Batch loader

        /// <summary>
        /// Runs on a background thread. An exception from LoadData is not caught here;
        /// BackgroundWorker passes it to the completed handler as e.Error.
        /// </summary>
        private void _LoadDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            _log.DebugFormat("Starting batch worker...");
            LoadingException = null;
            // If the worker argument is not an Arguments instance, the 'as' cast passes null to
            // LoadData.
            BaseState.LoadData(e.Argument as Arguments);
        }

        /// <summary>
        /// BackgroundWorker raises this on the synchronization context that started it. The event
        /// is posted at Loaded priority, so it fires after pending layout and render work.
        /// </summary>
        private void _LoadDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _log.DebugFormat("Worker stopped");

            if (e.Error != null)
            {
                _log.Error(e.Error);
                LoadingException = e.Error;
            }

            _log.DebugFormat("Raising 'page data load/error' event'...");
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Invoker)(() =>
                                                                          {
                                                                              RaiseEvent(
                                                                                  new RoutedEventArgs(
                                                                                      IsError
                                                                                          ? PageDataLoadErrorEvent
                                                                                          : PageDataLoadedEvent, this));
                                                                          }       
                    ));     
        }

        #endregion

        #region Events

        private void BasePage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ESTATE && BaseState != null)
            {
                BaseState.PropertyChanged += BaseState_PropertyChanged;
            }
        }

        /// <summary>
        /// Only a change to Title is handled. The update is posted through the page dispatcher
        /// because the state may raise it from the worker thread during LoadData.
        /// </summary>
        private void BaseState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Title")
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Invoker)(() =>
                {
                    Title = BaseState.Title;
                }));
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Cleared at the start of each load and set when LoadData throws, so it reflects only the
        /// latest load.
        /// </summary>
        public Exception LoadingException { get; private set; }

        public bool IsError
        {
            get { return LoadingException != null; }
        }
        private SBaseState _state;

        /// <summary>
        /// Each assignment raises the ESTATE notification, which subscribes the page to the new
        /// state's PropertyChanged when the state is not null.
        /// </summary>
        public virtual SBaseState BaseState
        {
            get { return _state; }
            set
            {
                _state = value;
                OnPropertyChanged(ESTATE);
            }
        }

        public Node Node { get; set; }
        
        public virtual IList<UIAction> Actions
        {
            get { return null; }
        }

        public virtual IList<UIAction> ActionsOnList
        {
            get { return null; }
        }

        public virtual UIAction ActionPrevCard
        {
            get { return null; }
        }

        public virtual UIAction ActionNextCard
        {
            get { return null; }
        }

        public virtual ListCollectionView ActionsListCards
        {
            get { return null; }
        }

        public virtual object CurrentActionCard
        {
            get { return null; }
        }

        public virtual void ActionListCardChange(object item)
        {
            
        }
        /// <summary>
        /// True only when Actions is non-null and has at least one item.
        /// </summary>
        public virtual bool IsActions 
        {
            get { return Actions != null && Actions.Count > 0; }
        }

        public virtual IList<UIAction> HideActions
        {
            get { return null; }
        }

        public virtual string SearchPlaceholder
        {
            get { return string.Empty; }
        }

        public virtual IEnumerable<UIAction> ToolsMenu
        {
            get { return null; }
        }
        #endregion

        #region Actions

        /// <summary>
        /// Builds a new list on every read. While the state is blocked, Actions and HideActions add
        /// nothing; the list, card navigation and tools actions always contribute. For example,
        /// with the state blocked and two tools actions, the list holds only bindings from
        /// ActionsOnList, the prev and next card actions and those two tools actions.
        /// </summary>
        public IList<CommandBinding> ActionCommandBindings
        {
            get
            {
                var bindings = new List<CommandBinding>();

                if (!BaseState.IsBlocked)
                {
                    SafeGatherBindings(Actions, bindings);
                    SafeGatherBindings(HideActions, bindings);
                }
                
                SafeGatherBindings(ActionsOnList, bindings);

                SafeGatherBindings(ActionPrevCard, bindings);
                SafeGatherBindings(ActionNextCard, bindings);

                SafeGatherBindings(ToolsMenu, bindings);

                return bindings;
            }
        }

        /// <summary>
        /// Both overloads treat a null list or a null action as contributing nothing, so overrides
        /// may keep returning null.
        /// </summary>
        private void SafeGatherBindings(IEnumerable<UIAction> actions, IList<CommandBinding> bindings)
        {
            if (actions != null)
            {
                actions.ForEach(action => action.GatherBindings(bindings));
            }
        }
        private void SafeGatherBindings(UIAction action, IList<CommandBinding> bindings)
        {
            if (action != null)
            {
                action.GatherBindings(bindings);
            }
        }
        #endregion

        #region Sections

        /// <summary>
        /// Does nothing when no section has the given code; ShowSection behaves the same way.
        /// </summary>
        public virtual void HideSection(string section)
        {
            PageSection ps = GetPageSection(section);
            if (ps != null)
            {
                ps.HideSection();
            }
        }

        public virtual void ShowSection(string section)
        {
            PageSection ps = GetPageSection(section);
            if (ps != null)
            {
                ps.ShowSection();
            }
        }

        private PageSection GetPageSection(string code)
        {
            // Matches Desc.Code with string equality; if several sections share a code, the first
            // in the list wins.
            return _pageSections.FirstOrDefault(s => s.Desc.Code == code);
        }

        /// <summary>
        /// Every section gets the state as DataContext in a first pass, so no section loads before
        /// all of them are bound.
        /// </summary>
        protected virtual void LoadSections()
        {
            _pageSections.ForEach(s => s.DataContext = BaseState);
            foreach (PageSection ps in _pageSections)
            {
                ps.Load(  );
            }
        }

        protected List<PageSection> _pageSections;

        #endregion

        #region IProvideCustomContentState Members

        /// <summary>
        /// Called by WPF navigation when the page is left; the returned object goes into the
        /// journal entry.
        /// </summary>
        public CustomContentState GetContentState()
        {
            return new PageContentState(BaseState);
        }

        #endregion
    }

    /// <summary>
    /// Journal entry for a BasePage. The stored args are built from the page state at the moment
    /// the page is left, and are applied again when that entry is navigated to.
    /// </summary>
    [Serializable]
    internal class PageContentState : CustomContentState
    {
        public PageArgs args;
        public PageContentState(SBaseState state)
        {
            args = new PageArgs(state);
        }

        public override void Replay(NavigationService navigationService,
            NavigationMode mode)
        {
            // Replays onto the page now shown by the navigation service, which the cast expects to
            // be a BasePage.
            args.Replay((navigationService.Content as BasePage).BaseState);
        }
    }
}
