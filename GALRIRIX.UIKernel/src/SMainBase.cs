/*
 * Main-screen state holding the current section, node, arguments and page. The window calls
 * Initialize(page, args, node) after each page load, which records them and moves the
 * current-section flag to the new section. The Section and Page setters raise change
 * notifications, and PageLoaded raises a separate notification once the page data is shown.
 */
using System.Windows.Threading;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    public class SMainBase : SBaseState
    {
        private static ILog _log = LogManager.GetLogger(typeof(SMainBase));
        private delegate void VoidHandler();

        public const string ESECTION = "Section";
        public const string EPAGE = "Page";
        public const string EPAGELOADED = "PageLoaded";

        Section _section;
        Node _node;
        Arguments _args;
        BasePage _page;
        public Section Section { get { return _section; } private set { _section = value; OnPropertyChanged(ESECTION); } }
        public Node Node { get { return _node; } private set { _node = value; } }
        public Arguments Args { get { return _args; } private set { _args = value; } }
        
        public BasePage Page { get { return _page; } private set { _page = value; OnPropertyChanged(EPAGE); } }


        private static BaseHome Home => Settings.Instance.Home;
        
        private static bool _isConfigView = false;
        public static bool IsConfigView
        {
            // Reports true while the home is not initialized, whatever the stored flag says.
            get { return _isConfigView || !Home.IsInit; }
            set { _isConfigView = value; }
        }

        protected SMainBase()
        {
            OnPropertyChanged("State");
            InitUIKernelCommands();
        }

        public virtual void Initialize(Node node)
        {
            Node = node;
        }

        public void Initialize(BasePage page, Arguments args, Node node)
        {
            Page = page;
            Args = args;
            Initialize(node);
            // Clearing the previous section first leaves only the new one marked current;
            // node.Section must not be null.
            if (Section != null)
                Section.IsCurrent = false;
            Section = node.Section;
            Section.IsCurrent = true;
        }

        protected virtual void InitUIKernelCommands()
        {
            
        }
        
        public void PageLoaded()
        {
            _log.Debug("Raise 'PageLoaded' event");
            OnPropertyChanged(EPAGELOADED);
        }
        
        public static void DoEvents()
        {
            // Invoking an empty delegate at Background priority on this thread's dispatcher makes
            // it process queued higher-priority work before returning.
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background,
                new VoidHandler(delegate { }));
        }
    }
}
