/*
 * Sets up the Excel variant of the deals import window. It expects an .xlsx file chosen in a
 * single-file dialog, offers an example template and shows the subject column. Its description is
 * empty, so the view hides the description. Reading is done by ImportExcelModel, which ImportModel
 * creates anew on each get.
 */
using System;
using System.Windows.Forms;
using log4net;
using GALRIRIX.ZALTARIX.UI.DealsImport.Excel.model;
using GALRIRIX.ZALTARIX.UI.DealsImport.Interfaces;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.Excel
{
    /// <summary>
    /// Contains realization interfaces for import sdelkku from excel file
    /// </summary>
    class ExcelDealsImport : IDealsImport
    {
        public string ExampleFileName
        {
            get { return ("Импорт сделок (пример шаблона).xlsx"); }
        }
        public bool IsShowColumnSubject
        {
            get { return true; }
        }
        public IImportModel ImportModel
        {
            // A new model on each get; the view keeps the one it reads in its constructor, so its
            // event subscriptions stay on that instance.
            get { return new ImportExcelModel(); }
        }
        public string Description
        {
            get { return string.Empty; }
        }

        public string FileExtension
        {
            get { return ".xlsx"; }
        }

        public string GetDealsJsonGetDealsFromFile(IImportModel importModel, string filePath)
        {
            return importModel.GetJsonDealsFromFile(filePath);
        }

        public ILog _log = LogManager.GetLogger(typeof(ExcelDealsImport));
        /// <summary>
        /// Return file chose by user with file extension
        /// </summary>
        /// <returns></returns>
        public string ChooceFileAndReturnName()
        {
            // The name stays empty on cancel or when the dialog throws; the error is logged and
            // the view treats the empty result as no file chosen.
            var fileName = string.Empty;
            var ofd = new OpenFileDialog
            {
                Multiselect = false,
                Filter = @"Файлы excel (*.xlsx) | *.xlsx"
            };

            try
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    _log.InfoFormat("Выбран xlsx файл: {0}", ofd.FileName);
                    fileName = ofd.FileName;
                }
                return fileName;
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка чтения xlsx файла: {0}", ex.Message);
                return fileName;
            }
        }
    }
}
