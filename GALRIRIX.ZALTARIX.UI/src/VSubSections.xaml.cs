/*
 * Sub-section panel that is its own DataContext and exposes the section action list and the
 * current page's list actions for binding. Once loaded it follows the main window's SMain state: a
 * "Section" change takes ActionsOnList from the current page, sets SectionActions to a fixed
 * static list of three navigation actions and raises ShedulerView, while "PageLoaded" only raises
 * ShedulerView. It also listens for IsCurrent changes on the SFinAnalyze section.
 */
namespace GALRIRIX.ZALTARIX.UI
{
    using GALRIRIX.ZALTARIX.UI.Reports;
    using GALRIRIX.BLL;
    using GALRIRIX.UIBase;
    using GALRIRIX.UIKernel;
    using System.Collections;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Логика взаимодействия для VSubSections.xaml
    /// </summary>
    public partial class VSubSections : VBase, IComponentConnector
    {
        private IList<SectionAction> _sectionActions;
        private IList<UIAction> _actionsOnList;
        /// <summary>
        /// Static list shared by every instance; it is typed as non-generic IList but holds a
        /// List&lt;SectionAction&gt;, which is why the cast in MainState_PropertyChanged succeeds.
        /// Each entry runs MainCommands.GoSubSections with its own section.
        /// </summary>
        private static IList GFinAnalyze =
          new List<SectionAction>
          {
                NewAction("Финансовый анализ",Navigation.SFinAnalyze),
                NewAction("Контрагенты",Navigation.SParties),
                NewAction("Настройки",Navigation.SUsers)
          };

        private SMain MainState
        {
            get
            {
                // Reads the parent's DataContext, so it works only once the view is in the tree; a
                // non-FrameworkElement parent throws, and a DataContext other than SMain yields
                // null.
                return (Parent as FrameworkElement).DataContext as SMain;
            }
        }
        public IList<SectionAction> SectionActions
        {
            get
            {
                return _sectionActions;
            }
            set
            {
                _sectionActions = value;
                OnPropertyChanged("SectionActions");
            }
        }
        public IList<UIAction> ActionsOnList
        {
            get
            {
                return _actionsOnList;
            }
            set
            {
                _actionsOnList = value;
                OnPropertyChanged("ActionsOnList");
                // IsVisibleSeparator is raised together with the list so any binding on it is
                // re-evaluated whenever the actions change.
                OnPropertyChanged("IsVisibleSeparator");
            }
        }
        public VSubSections()
        {

            InitializeComponent();
            // Subscribed on a static section object, so the handler is tied to
            // Navigation.SFinAnalyze rather than to this view's state.
            Navigation.SFinAnalyze.PropertyChanged += new PropertyChangedEventHandler(this.Section_PropertyChanged);
            DataContext = this;
        }
        private void VSubSections_Loaded(object sender, RoutedEventArgs e)
        {
            #region log
            _log.DebugFormat("Changing DataContext", new object[0]);
            #endregion
            // MainState depends on Parent, which is only available after loading, so the
            // subscription is made here rather than in the constructor.
            this.MainState.PropertyChanged += new PropertyChangedEventHandler(MainState_PropertyChanged);
            DataContext = this;
            UpdatePanels();
        }
        private void MainState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Section")
            {
                ActionsOnList = MainState.Page.ActionsOnList;
                // The as-cast returns the static list itself, so every instance shows the same
                // three actions.
                SectionActions = GFinAnalyze as IList<SectionAction>;
                UpdatePanels();
            }
            if (e.PropertyName == "PageLoaded")
            {
                UpdatePanels();
            }
        }
        private void UpdatePanels()
        {
            UpdateShedulerView();
        }
        private void UpdateShedulerView()
        {
            // Only raises the notification; no field changes, so bindings on ShedulerView simply
            // re-read it.
            OnPropertyChanged("ShedulerView");
        }
        private static SectionAction NewAction(string name, Section g)
        {
            return new SectionAction(name, MainCommands.GoSubSections, g);
        }

        private void Section_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Section section = sender as Section;
            // Acts only when a section has just become current; a sender that is not a Section
            // would make this throw.
            if (e.PropertyName == "IsCurrent" && section.IsCurrent)
            {
                // When the section that became current is not SFinAnalyze, SFinAnalyze's own
                // IsCurrent flag is cleared.
                if (Navigation.SFinAnalyze != section)
                {
                    Navigation.SFinAnalyze.IsCurrent = false;
                }
            }
        }

        #region log4net
        private static log4net.ILog _log
      = log4net.LogManager.GetLogger(typeof(VSubSections));
        #endregion
    }
}
