/*
 * A WPF window that runs a caller-supplied BackgroundWorker and shows its progress. Loading the
 * window starts the worker. Each progress report updates the bound CurrentValue and the progress
 * bar. Completion closes the window through the dispatcher. Close requests are refused while the
 * worker is busy.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace GALRIRIX.UIBase
{
    public partial class ProgressFormWithPercentage : Window, INotifyPropertyChanged
    {
        private readonly BackgroundWorker _worker;
        private int _currentValue;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged once for each given name, and does nothing when no handler is
        /// attached.
        /// </summary>
        public void OnPropertyChanged(params string[] names)
        {
            foreach (var name in names)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public ProgressFormWithPercentage(Window owner, string message, BackgroundWorker worker)
        {
            InitializeComponent();
            DataContext = this;

            Owner = owner;
            Message = message;
            _worker = worker;
            // These handlers are attached before Window_Loaded starts the worker, so no progress
            // or completion event is missed.
            _worker.RunWorkerCompleted += WorkerRunWorkerCompleted;
            _worker.ProgressChanged += _worker_ProgressChanged;
        }


        void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CurrentValue = e.ProgressPercentage;
            // The bar is set directly as well as through the bound CurrentValue, so a report of 40
            // sets both to 40.
            pBar.Value = e.ProgressPercentage;
        }

        public ProgressFormWithPercentage(Window owner, string message, BackgroundWorker worker, Size size)
            : this(owner, message, worker)
        {
            Width = size.Width;
            Height = size.Height;
        }

        public string Message { get; set; }
        public int CurrentValue
        {
            get { return _currentValue; }

            set
            {
                _currentValue = value;
                OnPropertyChanged("CurrentValue");
            }
        }


        private void WorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Close runs on the window's dispatcher thread.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Invoker(Close));
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws if the worker is already busy, so the caller must pass an idle
            // worker.
            _worker.RunWorkerAsync();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Any close request, including the user's, is cancelled while the worker runs; the
            // base OnClosing is not called.
            if (_worker != null && _worker.IsBusy)
                e.Cancel = true;
        }
    }
}
