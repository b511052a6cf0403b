/*
 * Writes HTML report content to a file in the temp folder, then has a hidden Word instance open it
 * and save it as PDF, which is watermarked, encrypted and opened. WriteContentToHtmlFile must run
 * first, since both conversions open OutputFilePath, and the HTML file is deleted once the PDF is
 * saved. Conversion errors are logged at debug level and not passed on. A forced garbage
 * collection runs before the watermark image is removed. Nothing is converted when the Office
 * version check fails.
 */
using System;
using System.IO;
using GALRIRIX.ReportGeneration.Utils;
using Word=Microsoft.Office.Interop.Word;

namespace Interop.Services.Deals.ReportGenerator
{
    public class TrialDocumentWriter : BaseDocumentWriter
    {
        /// <summary>
        /// Sets DocumentName and OutputFilePath, which both conversion methods read. The content
        /// goes in as UTF-8 after OverrideImageTag, and the image files are copied to the temp
        /// folder too.
        /// </summary>
        protected override void WriteContentToHtmlFile()
        {
            DocumentName = FormatDocumentName(DocumentName);
            OutputFilePath = Path.Combine(Path.GetTempPath(), DocumentName);
            File.WriteAllText(OutputFilePath, OverrideImageTag(Content), System.Text.Encoding.UTF8);
            CopyImageFilesToTempFolder();
        }
        /// <summary>
        /// Names the PDF from the given name plus .pdf, so report gives report.pdf, instead of
        /// deriving it from OutputFilePath.
        /// </summary>
        public void CreateOutputhDocument(string nameWithotExtention)
        {
            Word.Application winWord = null;
            Word.Document document = null;
            // The watermark image path is obtained before conversion and deleted at the end on
            // every path, including failure.
            var watermarkText = ImageUtils.GetWatermarkPath();
            var outputFile = String.Format("{0}.pdf", nameWithotExtention);
            try
            {

                winWord = new Word.ApplicationClass {Visible = false};
                if (OfficeUtils.CheckOfficeVersionUsingCom(winWord))
                {
                    // Stops Word from asking which converter to use when opening the HTML file,
                    // which would block a hidden instance.
                    winWord.Options.ConfirmConversions = false;
                    object path = OutputFilePath;
                    // Missing.Value leaves each optional Open argument at Word's default.
                    object missing = System.Reflection.Missing.Value;
                    document = winWord.Documents.Open(ref path, ref missing, ref missing, ref missing, ref missing, ref
                                               missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                    document.SaveAs(outputFile, Word.WdSaveFormat.wdFormatPDF);
                    // Closed without saving changes, since the PDF is already written.
                    document.Close(false, missing, missing);
                    if (File.Exists(OutputFilePath)) File.Delete(OutputFilePath);
                    // The watermark is applied to the saved PDF, the watermarked file is
                    // encrypted, and the encrypted file is opened.
                    PdfUtils.OpenPdfFile(PdfUtils.EncryptPdfAndGetPath(PdfUtils.GetWattermarkedPdfPath(outputFile, watermarkText)));
                }
            }
            catch (Exception exc)
            {
                log.DebugFormat("Ошибка при формировании документа{0}", exc.Message);
            }

            finally
            {
                // Word is quit and released also when the Office check or the opening failed, so no
                // hidden Word process is left running.
                if (winWord != null)
                {
                    winWord.Quit();
                    if (document != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(document);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(winWord);
                }
                winWord = null;
            } 
            // Forces a collection and waits for finalizers so COM wrappers left from this call are
            // cleaned up before returning.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            ImageUtils.DeleteWatermarkImageAfterGeneration(watermarkText);
        }

        public override void CreateOutputhDocument()
        {
            Word.Application winWord = null;
            Word.Document document = null;
            var watermarkText = ImageUtils.GetWatermarkPath();
            // The PDF name is OutputFilePath with .pdf appended, so report.html becomes
            // report.html.pdf.
            var outputFile = String.Format("{0}.pdf", OutputFilePath);
            try
            {

                winWord = new Word.ApplicationClass { Visible = false };
                if (OfficeUtils.CheckOfficeVersionUsingCom(winWord))
                {
                    winWord.Options.ConfirmConversions = false;
                    object path = OutputFilePath;
                    object missing = System.Reflection.Missing.Value;
                    document = winWord.Documents.Open(ref path, ref missing, ref missing, ref missing, ref missing, ref
                                               missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                    document.SaveAs(outputFile, Word.WdSaveFormat.wdFormatPDF);
                    document.Close(false, missing, missing);
                    if (File.Exists(OutputFilePath)) File.Delete(OutputFilePath);
                    PdfUtils.OpenPdfFile(PdfUtils.EncryptPdfAndGetPath(PdfUtils.GetWattermarkedPdfPath(outputFile, watermarkText)));
                }
            }
            catch (Exception exc)
            {
                log.DebugFormat("Ошибка при формировании документа{0}", exc.Message);
            }

            finally
            {
                if (winWord != null)
                {
                    winWord.Quit();
                    // Only a COM object is released: the Word stand-in's objects are plain ones.
                    if (document != null && System.Runtime.InteropServices.Marshal.IsComObject(document)) System.Runtime.InteropServices.Marshal.ReleaseComObject(document);
                    if (System.Runtime.InteropServices.Marshal.IsComObject(winWord)) System.Runtime.InteropServices.Marshal.ReleaseComObject(winWord);
                }
                winWord = null;
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
            ImageUtils.DeleteWatermarkImageAfterGeneration(watermarkText);
        }

        /// <summary>
        /// Passes content, name and report type to BaseDocumentWriter; nothing is written or
        /// converted at construction.
        /// </summary>
        public TrialDocumentWriter(String content, String documenName, ReportType reportType)
            : base(content, documenName, reportType)
        {
        }
        
    }
}
