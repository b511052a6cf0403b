/*
 * Dialog that runs the import of procedure objects: on load it prepares the importer of its
 * SProceduresLoad data context and starts it in the worker view, and it reports itself busy as
 * long as that importer is busy.
 */
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VAMAImportProcessMass.xaml
    /// </summary>
    public partial class VAMAImportProcessMass : VDialog
    {
        private SProceduresLoad MySate
        {
            get { return this.DataContext as SProceduresLoad; }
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
                // The data context is cast again on every call, so it must be an SProceduresLoad
                // with an Importer whenever the busy state is asked for.
                return MySate.Importer.IsBusy;
            }

        }

        private string _title = @"Импортирование объектов КМ";

        /// <summary>
        /// Конструктор.
        /// </summary>
        public VAMAImportProcessMass(string title)
        {
            _title = title;
            InitializeComponent();
        }

        protected override void VDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Both scroll bars of the nearest enclosing ScrollViewer are turned off, when one
            // exists, before the base load runs.
            ScrollViewer viewer = WPFParentFinder.TryFindParent<ScrollViewer>(this);
            if (viewer != null)
            {
                viewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                viewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            base.VDialog_Loaded(sender, e);

            // InitImport is called before Start, so the importer is set up before the worker view
            // runs it.
            MySate.InitImport();
            _workerView.Start(MySate.Importer);

        }
    }
}
