/*
 * Sets up the bank-statement variant of the deals import window. It expects a plain-text file
 * picked in a single-file dialog, offers no example template and shows no subject column. The view
 * reads these properties once when it is built. It then calls ChooceFileAndReturnName and passes
 * the chosen path with ImportModel to GetDealsJsonGetDealsFromFile, which only forwards to the
 * model.
 */
using System;
using System.Windows.Forms;
using log4net;
using GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement.model;
using GALRIRIX.ZALTARIX.UI.DealsImport.Interfaces;

namespace GALRIRIX.ZALTARIX.UI.DealsImport.BankStatement
{
    public class BankStatementImport : IDealsImport
    {
        #region Parametrs

        public string ExampleFileName
        {
            get { return string.Empty; }
        }

        public bool IsShowColumnSubject
        {
            get { return false; }
        }

        public IImportModel ImportModel
        {
            // Each read builds a new model, so events attached to one instance are not seen on
            // another; the view reads it once in its constructor and keeps that instance.
            get { return new ImportBankStatementModel(); }
        }

        public string Description
        {
            get
            {
                return "Импорт банковской выписки, файл для импорта можно получить в банк-клиенте, формат файла .txt";
            }
        }

        public string FileExtension
        {
            get { return ".txt"; }
        }
                
        public ILog _log = LogManager.GetLogger(typeof(BankStatementImport));       

        #endregion

        #region  Implementation

        public string GetDealsJsonGetDealsFromFile(IImportModel importModel, string filePath)
        {
            return importModel.GetJsonDealsFromFile(filePath);
        }
                
        /// <summary>
        /// Return file chose by user with file extension
        /// </summary>
        /// <returns></returns>
        public string ChooceFileAndReturnName()
        {
            // The name stays empty when the dialog is cancelled or throws, and the view treats an
            // empty string as no file chosen.
            var fileName = string.Empty;
            var ofd = new OpenFileDialog
            {
                Multiselect = false,
                Filter = @"Файлы выписки (*.txt) | *.txt"
            };

            try
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    _log.InfoFormat("Выбран txt файл: {0}", ofd.FileName);
                    fileName = ofd.FileName;
                }
                return fileName;
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Ошибка чтения txt файла: {0}", ex.Message);
                return fileName;
            }
        }

        #endregion
    }
}
