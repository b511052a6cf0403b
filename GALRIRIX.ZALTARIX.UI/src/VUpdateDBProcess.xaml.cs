/*
 * Dialog that runs the database update. It reads its ISActionUpdateDB state from DataContext. On
 * load it has the state create its worker and passes that worker to the progress view. The busy
 * flag and cancellation both go to that same worker.
 */
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Interaction logic for VUpdateDBProcess.xaml
    /// </summary>
    public partial class VUpdateDBProcess : VDialog
    {
        public override string Title { get { return "Обновление базы данных"; } }

        /// <summary>
        /// DataContext must implement ISActionUpdateDB. Otherwise MyState is null and every member
        /// that uses it fails.
        /// </summary>
        private ISActionUpdateDB MyState { get { return DataContext as ISActionUpdateDB; } }

        public override bool IsBusy { get { return MyState.Worker.IsBusy; } }

        public VUpdateDBProcess()
        {
            InitializeComponent();
        }

        protected override void VDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Scrolling of an enclosing ScrollViewer is switched off, but only if such a parent is
            // found.
            ScrollViewer viewer = WPFParentFinder.TryFindParent<ScrollViewer>(this);
            if (viewer != null)
            {
                viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            base.VDialog_Loaded(sender, e);
            // InitWorker has to run before Start because the worker is created only there. IsBusy
            // depends on it as well.
            MyState.InitWorker();
            _workerView.Start(MyState.Worker);
        }

        public override void CancelBatch()
        {
            // CancelAsync only requests cancellation; the running update has to check for that
            // request and stop.
            MyState.Worker.CancelAsync();
        }
    }
}
