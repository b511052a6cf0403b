using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Progress form
    /// </summary>
    /// <seealso cref="System.Windows.Window" />
    public partial class ProgressForm
    {
        #region Field & Constructor
        /// <summary>
        /// The worker
        /// </summary>
        private readonly BackgroundWorker _worker;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressForm" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">the message</param>
        /// <param name="worker">the background worker</param>
        public ProgressForm(Window owner, string message, BackgroundWorker worker)
        {
            InitializeComponent();

            Owner = owner;
            LoadMessage.Message = message;
            _worker = worker;
            // This subscribes before Loaded starts the worker, so completion is never missed.
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressForm" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="message">the message</param>
        /// <param name="worker">the background worker</param>
        /// <param name="size">the windows's size</param>
        public ProgressForm(Window owner, string message, BackgroundWorker worker, Size size)
            : this(owner, message, worker)
        {
            // This runs after the chained constructor and overrides any size set in XAML. Values
            // are device-independent units.
            Width = size.Width;
            Height = size.Height;
        }
        #endregion

        #region private event handler
        /// <summary>
        /// Handles the RunWorkerCompleted event of the Worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs" /> instance containing the event data.</param>
        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker raises RunWorkerCompleted only after it stops reporting busy, so this
            // Close is not cancelled by OnClosing. The worker was started on the UI thread, so the
            // event usually arrives there already.
            Dispatcher.Invoke(DispatcherPriority.Normal,
                              new Invoker(delegate
                              {
                                  Close();
                              }));
        }

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starting here ties the task to showing the dialog. The worker must not already be
            // running, or RunWorkerAsync throws.
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Cancels closing the window while the worker is still busy.
        /// </summary>
        /// <param name="e">The <see cref="CancelEventArgs" /> instance containing the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // This stops the user from closing the window while the task runs. Once the task
            // completes, IsBusy is false and closing goes through.
            if (_worker != null && _worker.IsBusy)
            {
                e.Cancel = true;
            }
        }
        #endregion
    }
}
