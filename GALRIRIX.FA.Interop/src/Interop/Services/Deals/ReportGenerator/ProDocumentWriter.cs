/*
 * Builds the final report document from HTML by running it through a hidden Word instance. The
 * HTML step fixes the file name, writes the content with image tags pointing at temp copies of the
 * chart images, and copies those images. The document step has Word re-save that file as HTML,
 * adds filelist.xml and the images to the companion folder, and converts the HTML to a Word-format
 * file in the user storage folder. It then deletes both intermediate files and shows the result in
 * Word.
 */
using GALRIRIX.FA.Interop.Services;
using Word = Microsoft.Office.Interop.Word;
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;



namespace Interop.Services.Deals.ReportGenerator
{
    public class ProDocumentWriter : BaseDocumentWriter
    {
        protected override void WriteContentToHtmlFile()
        {

            // DocumentName is replaced by its formatted form, so the document step uses the final
            // name. OutputFilePath is that name in the temp folder, with no extension.
            try
            {
                // Форматируем имя документа.
                DocumentName = FormatDocumentName(DocumentName);
                // Выходной путь
                OutputFilePath = Path.Combine(System.IO.Path.GetTempPath(), DocumentName);

                File.WriteAllText(OutputFilePath, OverrideImageTag(Content), Encoding.UTF8);
                CopyImageFilesToTempFolder();
            }
            catch (Exception ex)
            {

                log.ErrorFormat("Ошибка создания HTML файла {0}: {1}", DocumentName, ex.Message);
                // Rethrown so that GenerateReport skips the document step and logs the failure
                // again.
                throw;
            }


        }

        public override void CreateOutputhDocument()
        {

            Word.Application wordApp = null;
            Word.Document intermediateWordDoc = null;
            try
            {
                var outputPath = string.Format("{0}.html", OutputFilePath);
                var resultOutPupPath = Path.Combine(InteropPathHelper.GetGalririxFaUserStoragePath(), DocumentName);

                wordApp = new Word.Application() { Visible = false };
                // Stops Word from asking to confirm a conversion when it opens the extensionless
                // HTML file.
                wordApp.Options.ConfirmConversions = false;

                intermediateWordDoc = wordApp.Documents.Open(OutputFilePath);

                intermediateWordDoc.SaveAs(outputPath, Word.WdSaveFormat.wdFormatHTML);

                intermediateWordDoc.Close();

                var filesFolder = Directory.Exists(string.Format("{0}.files", OutputFilePath)) ?
                    string.Format("{0}.files", OutputFilePath)   //с 2007 офиса
                   : string.Format("{0}_files", OutputFilePath); //для 2003 офиса 


                // filesFolder is already absolute, so Path.Combine returns it unchanged.
                WriteToFileListXml(Path.Combine(GetTempFolderPath(), filesFolder), outputPath);

                if (File.Exists(OutputFilePath))
                {
                    File.Delete(OutputFilePath);
                }

                // Marking the Normal template as saved keeps Word from prompting to save it.
                wordApp.NormalTemplate.Saved = true;
                var doc = wordApp.Documents.Open(outputPath);
                intermediateWordDoc = doc;

                // The Word-format copy goes to the user storage folder under DocumentName; the
                // intermediate HTML is deleted afterwards.
                doc.SaveAs(resultOutPupPath, Word.WdSaveFormat.wdFormatDocument);
                doc.Close();
                if (File.Exists(outputPath))
                {
                    File.Delete(outputPath);
                }

                // Word stays running and visible with the result open, and it is brought to the
                // front by its window caption.
                wordApp.Visible = true;
                wordApp.Documents.Open(resultOutPupPath);

                wordApp.Activate();
                Interaction.AppActivate(wordApp.Caption);


            }
            catch (Exception ex)
            {
                log.ErrorFormat("Ошибка создания документа {0}: {1}", DocumentName, ex.Message);
                throw;
            }
            finally
            {

                // By this point intermediateWordDoc refers to the second opened document. Both
                // references are released only when both were set, and Word itself is not quit.
                if (wordApp != null && intermediateWordDoc != null)
                {
                    Marshal.ReleaseComObject(intermediateWordDoc);
                    Marshal.ReleaseComObject(wordApp);
                }

                wordApp = null;
            }

            // Forces released COM wrappers to be finalized; this runs only when no exception was
            // thrown.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public ProDocumentWriter(string content, string documenName, ReportType reportType) : base(content, documenName, reportType) { }
    }


}
