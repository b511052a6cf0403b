/*
 * Runs the import window, with the given IDealsImport supplying the file dialog, description,
 * template name and the model that reads the file. Opening a file clears the list, creates a
 * BackgroundWorker whose work is StartImportAsync and hands it to a modal ProgressForm. Each
 * DealHasReaded event from the model is queued to the UI thread through the dispatcher, and the
 * text the model returns is kept in ImportResult. The import button later passes that text to
 * BankrupsyJsonFabric for the current financial analysis, and its success event fills the status
 * line. PathToFile, ImportResult and ImportedDels carry state between these steps.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using Interop.Services.Deals.Models;
using GALRIRIX.ZALTARIX.UI.DealsImport.Interfaces;
using GALRIRIX.ZALTARIX.UI.DealsImport.DealEventArgs;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI.DealsImport
{
    /// <summary>
    /// Provide functional for import deals from file
    /// </summary>
    public partial class DealsImportView : Window
    {
        /// <summary>
        /// Both are taken once in the constructor, so every file opened in this window is read by
        /// the same model instance and its event subscriptions.
        /// </summary>
        private IDealsImport _dealsImport;
        private IImportModel _importModel;

        #region Properties

        /// <summary>
        /// Contains full path to file, that we read
        /// </summary>
        public string PathToFile { get; set; }
        public BackgroundWorker Worker { get; set; }
        /// <summary>
        /// Gets or sets data in Json format that we are read
        /// </summary>
        public string ImportResult { get; set; }
        public string PathToXlsxTemplateFile { get; set; }
        /// <summary>
        /// Gets deals that imported for DealsEntity
        /// </summary>
        public string ImportedDels { get; private set; }

        #endregion

        public ILog _log = LogManager.GetLogger(typeof(DealsImportView));

        /// <summary>
        /// Default constructor view. DealsImport provides choice of file and object, that provide logic for import deals
        /// and must contains interface IImportModel.
        /// </summary>
        /// <param name="dealsImport"> </param>
        public DealsImportView(IDealsImport dealsImport)
        {
            InitializeComponent();
            // Lets the window's XAML bindings read this window's own properties, such as
            // Description and DescriptionVisibility.
            DataContext = this;
            ShowInTaskbar = false;
            Owner = Application.Current.MainWindow;
            _dealsImport = dealsImport;
            _importModel = dealsImport.ImportModel;

            if (!_dealsImport.IsShowColumnSubject)
            {
                HideSubjectColumn();
            }
            // An empty example name means there is no template to offer, as in the bank statement
            // import, so the link is hidden while keeping its layout space.
            if (_dealsImport.ExampleFileName == string.Empty)
            {
                OpenTemplate.Visibility = Visibility.Hidden;
            }
        }

        public string Description
        {
            get { return _dealsImport.Description; }
        }

        /// <summary>
        /// Collapsed takes no layout space, so an empty description leaves no gap in the window.
        /// </summary>
        public Visibility DescriptionVisibility 
        {
            get
            {
                if (String.IsNullOrEmpty(Description)) return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// The subject column is not removed; its width is added to the counterparty column and
        /// then set to zero, so the total stays the same, e.g. widths 200 and 150 become 350 and 0.
        /// Nothing changes unless both headers are found.
        /// </summary>
        private void HideSubjectColumn()
        {
            var gridView = listViewImport.View as GridView;
            var indexSubjectCol = GetColumnIndexByName(gridView, "предмет");
            var indexBankrottCol = GetColumnIndexByName(gridView, "контрагент");
            if (indexSubjectCol != -1 && indexBankrottCol != -1)
            {
                gridView.Columns[indexBankrottCol].Width = gridView.Columns[indexBankrottCol].Width + gridView.Columns[indexSubjectCol].Width;
                gridView.Columns[indexSubjectCol].Width = 0; 
            }
        }

        /// <summary>
        /// Compares the header's ToString text with the name, both lowercased and trimmed; the
        /// first match wins and -1 means no column matched.
        /// </summary>
        private int GetColumnIndexByName(GridView grid, string name)
        {
            foreach (GridViewColumn column in grid.Columns)
            {
                if (column.Header.ToString().ToLower().Trim() == name.ToLower().Trim())
                {
                    return grid.Columns.IndexOf(column);
                }
            }
            return -1;
        }

        public void BankrupsyFabricOnDealsHasSuccessfullImportedToDataBase(object sender, DealsHasSucussfullImportedEventArgs e)
        {
            // The status box is updated through its dispatcher, so this handler works when the
            // event is raised off the UI thread.
            TextBoxStatus.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => TextBoxStatus.Text = $"Готово! {e.Message}"));
            _log.InfoFormat("Импорт успешно завершен: {0}", e.Message);
        }

        /// <summary>
        /// Log error message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Event arguments with message</param>
        public void DealsImportOnDealHasError(object sender, DealsReadingErrorEventsArgs e)
        {
            _log.ErrorFormat("Ошибка импорта сделки {0}", e.ErrorMsg);
        }

        public void DealsImportOnDealsHasReadedSuccuefull(object sender, DealsReadingHasCompleteEventsArgs dealsReadingHasCompleteEventsArgs)
        {
        }

        /// <summary>
        /// Add new ListViewItem when deals file are readed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Instance <see cref="DealReadedEventsArgs"/></param>
        public void DealsImportOnDealHasReaded(object sender, DealReadedEventsArgs e)
        {
            // Rows arrive from the worker thread, so each is queued to the UI thread at background
            // priority; the args object becomes the item and the list scrolls to the newest one.
            listViewImport.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                            new Action(() =>
                                                            {
                                                                listViewImport.Items.Add(e);
                                                                listViewImport.ScrollIntoView(listViewImport.Items[listViewImport.Items.Count - 1]);
                                                            }));
        }

        #region Logic

        /// <summary>
        /// Read file and deserialize him to collection Deals
        /// </summary>
        private void StartImportAsync()
        {
            _log.Info("Начинаю процесс чтения файла");
            // Removing before adding keeps one subscription per handler on the reused model;
            // without it every new file would add another call per row, and rows would appear
            // twice or more.
            _importModel.DealHasReaded -= DealsImportOnDealHasReaded;
            _importModel.DealHasError -= DealsImportOnDealHasError;
            _importModel.DealsHasReadedSuccuefull -= DealsImportOnDealsHasReadedSuccuefull;
            _importModel.DealHasReaded += DealsImportOnDealHasReaded;
            _importModel.DealHasError += DealsImportOnDealHasError;
            _importModel.DealsHasReadedSuccuefull += DealsImportOnDealsHasReadedSuccuefull;

            // Runs on the worker thread and returns only when the whole file is read; the result
            // is what the import button sends later.
            ImportResult = _dealsImport.GetDealsJsonGetDealsFromFile(_importModel, PathToFile);
        }

        #endregion

        /// <summary>
        /// Import delas to DataBase
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImportToDbButton_OnClick(object sender, RoutedEventArgs e)
        {
            // An empty list means nothing has been read yet, so the user is told the expected file
            // extension instead of importing.
            if (!listViewImport.HasItems)
            {
                System.Windows.Forms.MessageBox.Show($"Импорт данных производится из файла формата {_dealsImport.FileExtension}.{Environment.NewLine}Выберите файл для импорта с помощью кнопки Открыть файл и затем нажмите Импортировать.", "Импорт сделок");
                return;
            }
            // The state of the window owning the button gives the financial analysis id and its
            // variables, and the analysis gives the periods used by the fabric.
            var window = MainCommand.MyState<SFinAnaliz>(sender);
            var finanaliz = GALRIRIX.BLL.Home.Instance.FinAnalizFacade.GetById<GALRIRIX.BLL.CFinAnalysis>(window.MyArgs.FinAnalysisId);
            var dealsModul = new BankrupsyJsonFabric(new BankrupsyReportArgs(finanaliz, window.SCreateFA.CtxFinAnalysis.FAVariables, GALRIRIX.BLL.Home.Instance.PeriodFacade.GetByFinAnalysis(finanaliz)));
            // The handler is attached before ImportDeals, so a success event raised during that
            // call is still received.
            dealsModul.DealsHasSuccessfullImportedToDataBase += BankrupsyFabricOnDealsHasSuccessfullImportedToDataBase;
            dealsModul.ImportDeals(ImportResult);
            // Exposes the text that was sent for import.
            ImportedDels = ImportResult;
        }

        /// <summary>
        /// Read data from files and output him in List
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenXlsxButton_OnClick(object sender, RoutedEventArgs e)
        {
            // An empty path means the dialog was cancelled or failed; then the list and status
            // keep their previous contents.
            PathToFile = _dealsImport.ChooceFileAndReturnName();
            if (PathToFile != string.Empty)
            {
                _log.InfoFormat("Выбран файл: {0}", PathToFile);
                listViewImport.Items.Clear();
                TextBoxStatus.Text = string.Empty;
                // A new worker is created for each file, so work handlers attached to earlier
                // workers do not run again.
                Worker = new BackgroundWorker();
                Worker.DoWork += (o, args) => StartImportAsync();
                var progressForm = new ProgressForm(Window.GetWindow(this), "Читаю файл...", Worker);
                progressForm.ShowDialog();
            }
        }

        private void OpenTemplate_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The template is opened only if the file exists, because creating it can fail and
            // still return a path.
            var pathToTemplate = CreateFileAndGetPath();
            if (File.Exists(pathToTemplate))
            {
                // Process.Start with a file path opens it in the program associated with its
                // extension.
                System.Diagnostics.Process.Start(pathToTemplate);
            }
        }

        /// <summary>
        /// Writes the embedded template bytes under the ExampleFileName name into a 'tpl' folder
        /// beside the executing assembly and returns that path. An existing file is kept as it is.
        /// When writing fails, the error text is shown and the path is still returned.
        /// </summary>
        private string CreateFileAndGetPath()
        {
            string targetFolder = Path.Combine((Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), "tpl");
            string filename = _dealsImport.ExampleFileName;
            if (targetFolder != null)
            {
                string fullPath = Path.Combine(targetFolder, filename);
                byte[] bytes = Properties.Resources.Импорт_сделок__пример_шаблона_;
                if (!File.Exists(fullPath))
                {
                    try
                    {
                        Directory.CreateDirectory(targetFolder);
                        File.WriteAllBytes(fullPath, bytes);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }
                return fullPath;
            }
            return null;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
