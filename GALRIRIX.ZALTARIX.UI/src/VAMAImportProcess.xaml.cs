/*
 * Dialog that runs the financial analysis import: on load it prepares the importer of its
 * SFinAnalysisLoad data context and hands it to the worker view, and it reports itself busy while
 * that importer is busy.
 */
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VAMAImportProcess.xaml
    /// </summary>
    public partial class VAMAImportProcess : VDialog
    {
        private SFinAnalysisLoad MyState
        {
            get { return this.DataContext as SFinAnalysisLoad; }
        }
        /// <summary>
        /// Заголовок диалога.
        /// </summary>
        public override string Title
        {
            get { return _title; }
        }

        public override bool IsBusy
        {
            get
            {
                // Reads DataContext on every call, so it needs the data context to be an
                // SFinAnalysisLoad with an Importer.
                return MyState.Importer.IsBusy;
            }

        }

        private string _title = @"Импортирование данных";
        
        /// <summary>
        /// Конструктор.
        /// </summary>
        public VAMAImportProcess(string title)
        {
            _title = title;
            InitializeComponent();
        }

        protected override void VDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Turns off both scroll bars of the nearest enclosing ScrollViewer, if there is one,
            // before the base load logic runs.
            ScrollViewer viewer = WPFParentFinder.TryFindParent<ScrollViewer>(this);
            if (viewer != null)
            {
                viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            base.VDialog_Loaded(sender, e);

            // The importer is initialised first and only then handed to the worker view to run.
            MyState.InitImport();
            _workerView.Start(MyState.Importer);

        }
    }
}
