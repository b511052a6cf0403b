/*
 * A page header that owns an SPageHeader as its DataContext. Once loaded, it subscribes to the
 * main state's PropertyChanged and copies the current page and its state into the header state.
 */
using System.ComponentModel;
using System.Windows;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика заголовка страницы
    /// </summary>
    public partial class VPageHeader : VBase
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public VPageHeader()
        {
            InitializeComponent();

            Loaded += VPageHeader_Loaded;
            DataContext = _mystate;
        }

        private SMainBase MainState
        {
            get
            {
                // No result is cached: each read searches for the WMain parent again, so the
                // control must be inside a WMain when this runs.
                WMain wMain = this.TryFindParent<WMain>();
                return wMain.MainState;
            }
        }

        SPageHeader _mystate = new SPageHeader();

        private void VPageHeader_Loaded(object sender, RoutedEventArgs e)
        {
            MainState.PropertyChanged += MainState_PropertyChanged;
        }

        private void MainState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Because && binds tighter than ||, a Page change counts only once this view is
            // loaded, while PageLoaded always refreshes the header.
            if (e.PropertyName == "Page" && IsLoaded || e.PropertyName == "PageLoaded") {
                _mystate.UpdateState(MainState.Page);
            }
        }
    }
}
