/*
 * Reads deals from a chosen xlsx file into JSON, shows them row by row, and then writes that JSON
 * to the database. Choosing a file resets the window, then a BackgroundWorker whose DoWork runs
 * StartImportAsync is handed to a modal ProgressForm. ImportModel raises events during the read,
 * and the handlers here queue list and button updates through each control's Dispatcher. The
 * import button is enabled only by the read-complete event, and its click passes the stored
 * ImportResult to BankrupsyJsonFabric. A separate link writes the embedded template workbook next
 * to the assembly and opens it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using Excel = Microsoft.Office.Interop.Excel;
using Label = System.Windows.Controls.Label;
using Path = System.IO.Path;
using GALRIRIX.ZALTARIX.UI.ExcelImport.model;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.UIKernel.Model;
using FA.Core.Calculations.Calculations.Bankrupsy;
using FA.Interfaces;
using FA.Interfaces.Reports;
using Interop.Services.Deals.Models;
using GALRIRIX.BLL.Core;
using System.Linq;
using log4net;

namespace GALRIRIX.ZALTARIX.UI.ExcelImport
{
    /// <summary>
    /// Логика взаимодействия для ExcellImportView.xaml
    /// </summary>
    public partial class ExcellImportView: Window
    {
        public ImportModel ImportModel { get; set; }
        public string PathToXlsxFile { get; set; }
        public BackgroundWorker Worker { get; set; }
        /// <summary>
        /// JSON from the last completed read and the only input to the database import; it is set
        /// to null when a new file is chosen and stays null until StartImportAsync returns.
        /// </summary>
        public string ImportResult { get; set; }
        public string PathToXlsxTemplateFile { get; set; }

        public ILog _log = LogManager.GetLogger(typeof (ExcellImportView));

        public ExcellImportView()
        {
            InitializeComponent();
            ShowInTaskbar = false;
            Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// Raised by BankrupsyJsonFabric after the database write. It shows the message and
        /// disables the import button so the same JSON cannot be imported twice from this window.
        /// </summary>
        public void BankrupsyFabricOnDealsHasSuccessfullImportedToDataBase(object sender, DealsHasSucussfullImportedEventArgs e)
        {
            TextBoxStatus.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                    () =>
                    {
                        TextBoxStatus.Text = string.Format("Готово! {0}", e.Message);
                    }));

            ImportToDbButton.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                    () =>
                    {
                      ImportToDbButton.IsEnabled = false;
                    }));

            _log.InfoFormat("Импорт успешно завершен: {0}", e.Message);
        }

        /// <summary>
        /// Read errors are only logged; the list and the status box are not updated.
        /// </summary>
        public void DealsImportOnDealHasError(object sender, DealsReadingErrorEventsArgs e)
        {
            _log.ErrorFormat("Ошибка импорта сделки {0}", e.ErrorMsg);
        }

        /// <summary>
        /// The only handler that enables the import button after a file is chosen, so the button
        /// stays disabled until every row has been read.
        /// </summary>
        public void DealsImportOnDealsHasReadedSuccuefull(object sender,
            DealsReadingHasCompleteEventsArgs dealsReadingHasCompleteEventsArgs)
        {
            ImportToDbButton.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                    () =>
                    {
                        ImportToDbButton.IsEnabled = true;
                    }));
        }

        /// <summary>
        /// The event args object itself becomes the list item, so the list's columns bind to its
        /// properties. BeginInvoke queues the add on the list's thread because the event is raised
        /// from the reading thread.
        /// </summary>
        public void DealsImportOnDealHasReaded(object sender, DealReadedEventsArgs e)
        {
            listViewImport.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                () =>
                {
                    listViewImport.Items.Add(e);
                    listViewImport.ScrollIntoView(listViewImport.Items[listViewImport.Items.Count - 1]);
                }));
        }

        /// <summary>
        /// Runs as the worker's DoWork handler, off the UI thread, so every event handler it
        /// subscribes must marshal to the UI. A fresh ImportModel per read ensures handlers from an
        /// earlier file never stay attached.
        /// </summary>
        private void StartImportAsync()
        {
            _log.Info("Начинаю процесс чтения xlsx файла");
            ImportModel = new ImportModel();
            ImportModel.DealHasReaded += DealsImportOnDealHasReaded;
            ImportModel.DealHasError += DealsImportOnDealHasError;
            ImportModel.DealsHasReadedSuccuefull += DealsImportOnDealsHasReadedSuccuefull;
            ImportResult = ImportModel.GetDealsJsonGetDealsFromExcelFile(PathToXlsxFile);
        }

        private void ImportToDbButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Runs after a successful read, when ImportResult holds the JSON.
            var facade = MainCommand.MyState<SFinAnaliz>(sender);

            CFinAnalysis fin = Home.Instance.FinAnalizFacade.GetById<CFinAnalysis>( facade.MyArgs.FinAnalysisId);

            BankrupsyJsonFabric bankrupsyFabric = new BankrupsyJsonFabric(new BankrupsyReportArgs(fin, facade.SCreateFA.CtxFinAnalysis.FAVariables, Home.Instance.PeriodFacade.GetByFinAnalysis(fin)));
            // Subscribed before ImportDeals so the success message is not missed.
            bankrupsyFabric.DealsHasSuccessfullImportedToDataBase += BankrupsyFabricOnDealsHasSuccessfullImportedToDataBase;

            ImportToDbButton.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
               new Action(
                   () =>
                   {
                       ImportToDbButton.IsEnabled = true;
                   }));

            bankrupsyFabric.ImportDeals(ImportResult);


        }

        private void OpenXlsxButton_OnClick(object sender, RoutedEventArgs e)
        {
            var fileDialog = new System.Windows.Forms.OpenFileDialog()
            {
                Multiselect = false,
                Filter = @"Файлы excel (*.xlsx) | *.xlsx"
            };

            try
            {
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _log.InfoFormat("Выбран xlsx файл: {0}", fileDialog.FileName);

                    // Clears the previous file's rows, status and JSON before the new read starts,
                    // so an import cannot mix two files.
                    listViewImport.Items.Clear();
                    TextBoxStatus.Text = string.Empty;
                    ImportToDbButton.IsEnabled = false;
                    ImportResult = null;

                    PathToXlsxFile = fileDialog.FileName;

                    // A new worker per file, so DoWork has a single StartImportAsync handler.
                    Worker = new BackgroundWorker();
                    Worker.DoWork += (o, args) => StartImportAsync();

                    // The modal ProgressForm is given the worker. An exception thrown inside
                    // DoWork is captured by BackgroundWorker and not rethrown into the catch
                    // below.
                    var pf = new ProgressForm(GetWindow(this), @"Читаю xlsx файл...", Worker);
                    pf.ShowDialog();
                }
            }
            catch(Exception err)
            {
                _log.ErrorFormat("Ошибка чтения xlsx файла: {0}", err.Message);
            }
        }

        private void OpenTemplate_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The file is opened with its associated application only if it exists, so a failed
            // write in CreateFileAndGetPath shows its message and opens nothing.
            var pathToTemplate = CreateFileAndGetPath();
            if (File.Exists(pathToTemplate))
            {
                System.Diagnostics.Process.Start(pathToTemplate);
            }
        }

        /// <summary>
        /// Create folder tpl in the bin directory and save xlsx template file into it
        /// </summary>
        /// <returns>Path to file from bin foleder</returns>
        private string CreateFileAndGetPath()
        {
            // The tpl folder sits beside the executing assembly, not the current directory.
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "tpl");
            var fileName = @"Импорт сделок (пример шаблона).xlsx";

            if (path != null)
            {
                var pathToFile = Path.Combine(path, fileName);
                var resource = GALRIRIX.ZALTARIX.UI.Properties.Resources.Импорт_сделок__пример_шаблона_;

                // An existing copy is never overwritten, so edits a user makes to the template
                // remain until the file is deleted.
                if (!File.Exists(pathToFile))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                        File.WriteAllBytes(pathToFile, resource);
                    }
                    catch (Exception e)
                    {
                        // On failure the path is still returned; the caller's File.Exists check
                        // stops the open.
                        System.Windows.Forms.MessageBox.Show(e.Message);
                    }
                }

                return pathToFile;
            }
            return null;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
