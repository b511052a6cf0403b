/*
 * Turns a report's HTML string into an output document in two steps that a subclass supplies:
 * write the HTML to disk, then build the final document from it. GenerateReport runs those steps
 * in that order. The helpers here support them: they build the file name from the report type,
 * point image placeholders at temp copies of two chart images, and write a filelist.xml beside the
 * HTML with those images copied in. OutputFilePath, Content and DocumentName are the state the two
 * steps share, so the first step must set what the second reads.
 */
using GALRIRIX.FA.Interop.Services;
using Word = Microsoft.Office.Interop.Word;
using System;
using System.IO;
using System.Linq;
using Interop.Services;
using System.Text.RegularExpressions;
using log4net;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;


namespace Interop.Services.Deals.ReportGenerator
{
    public abstract class BaseDocumentWriter
    {

        protected abstract void WriteContentToHtmlFile();

        public abstract void CreateOutputhDocument();

        protected string OutputFilePath { get; set; }
        protected string Content { get; set; }
        protected string DocumentName { get; set; }
        protected string SecretDocumentName { get; set; }

        /// <summary>
        /// The logger is typed to BaseDocumentWriter, so messages from subclasses are also logged
        /// under this type's name.
        /// </summary>
        public ILog log = LogManager.GetLogger(typeof(BaseDocumentWriter));

        private static Random random = new Random();

        private ReportType _reportType;
        /// <summary>
        /// The document name is stored as given and only becomes a file name when a subclass calls
        /// FormatDocumentName.
        /// </summary>
        protected BaseDocumentWriter(string content, string documenName, ReportType reportType)
        {
            Content = content;
            DocumentName = documenName;
            SecretDocumentName = CreateRandomString();
            _reportType = reportType;
        }

        /// <summary>
        /// If the HTML step throws, the document step is skipped. Any exception is logged by
        /// message only and then swallowed, so callers get no sign of failure.
        /// </summary>
        public void GenerateReport()
        {
            try
            {
                WriteContentToHtmlFile();
                CreateOutputhDocument();
            }
            catch (Exception ex)
            {

                log.ErrorFormat("Ошибка генерации отчета: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Enumerable.Repeat yields the 36-character alphabet 36 times, and one random character is
        /// picked from each copy, giving 36 uppercase Latin letters and digits.
        /// </summary>
        private string CreateRandomString() { return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".Length).Select(s => s[random.Next(s.Length)]).ToArray()); }

        /// <summary>
        /// Both images are copied, overwriting older copies, only when both keys are found.
        /// GetImageFilesPath as shown always returns both keys, so File.Copy throws if a source
        /// image is missing.
        /// </summary>
        protected void CopyImageFilesToTempFolder()
        {
            string imgGmatFilePath;
            string imgPrirostFilePath;

            var isSuccessGmat = InteropPathHelper.GetImageFilesPath().TryGetValue("gmat", out imgGmatFilePath);
            var isSuccessPrirost = InteropPathHelper.GetImageFilesPath().TryGetValue("prirost", out imgPrirostFilePath);

            if (isSuccessPrirost && isSuccessGmat)
            {
                File.Copy(imgGmatFilePath, Path.Combine(GetTempFolderPath(), "gmat.png"), true);
                File.Copy(imgPrirostFilePath, Path.Combine(GetTempFolderPath(), "prirost.png"), true);
            }
        }

        private void CopyImageFilesToFilesFolder(string fileFolderPath)
        {
            string imgGmatFilePath;
            string imgPrirostFilePath;

            var isSuccessGmat = InteropPathHelper.GetImageFilesPath().TryGetValue("gmat", out imgGmatFilePath);
            var isSuccessPrirost = InteropPathHelper.GetImageFilesPath().TryGetValue("prirost", out imgPrirostFilePath);

            if (isSuccessPrirost && isSuccessGmat)
            {
                File.Copy(imgGmatFilePath, Path.Combine(fileFolderPath, "gmat.png"), true);
                File.Copy(imgPrirostFilePath, Path.Combine(fileFolderPath, "prirost.png"), true);
            }
        }

        /// <summary>
        /// Any existing filelist.xml in path is overwritten. The main-file entry is "../" plus
        /// filename as given plus ".html". The images are listed both as image and as o:File
        /// entries, then copied into the same folder.
        /// </summary>
        protected void WriteToFileListXml(string path, string filename)
        {

            StreamWriter wr = File.CreateText(Path.Combine(path, "filelist.xml"));

            wr.WriteLine("<xml xmlns:o=\"urn:schemas-microsoft-com:office:office\">");

            wr.WriteLine("<o:MainFile HRef=\"../" + filename + ".html\"/>");
            wr.WriteLine("<o:File HRef=\"colorschememapping.xml\"/>");
            wr.WriteLine("<o:File HRef=\"header.html\"/>");
            wr.WriteLine("<o:File HRef=\"filelist.xml\"/>");

            wr.WriteLine("<image HRef=\"gmat.png\"/>");
            wr.WriteLine("<image HRef=\"prirost.png\"/>");

            wr.WriteLine("<o:File HRef=\"gmat.png\"/>");
            wr.WriteLine("<o:File HRef=\"prirost.png\"/>");

            wr.WriteLine("</xml>");
            wr.Flush();
            wr.Close();

            CopyImageFilesToFilesFolder(path);
        }

        /// <summary>
        /// Only exact, case-sensitive matches of the placeholder tags are replaced, ids "gma" and
        /// "prirost" with the space before the slash. Each becomes an img whose src is the absolute
        /// temp-folder path, where CopyImageFilesToTempFolder must place the file.
        /// </summary>
        protected string OverrideImageTag(string content)
        {

            var gmatImgString = @"<img id=""gma"" />";
            var gmatPath = @"<img src=""" + Path.Combine(GetTempFolderPath(), "gmat.png") + @""" />";

            var priostrImgString = @"<img id=""prirost"" />";
            var priostPath = @"<img src=""" + Path.Combine(GetTempFolderPath(), "prirost.png") + @""" />";

            return content.Replace(gmatImgString, gmatPath).Replace(priostrImgString, priostPath);
        }


        protected string GetTempFolderPath()
        {
            return Path.GetTempPath();
        }


        protected void OpenPdfFile(string pathToPdfFile)
        {
            System.Diagnostics.Process.Start(pathToPdfFile);
        }

        /// <summary>
        /// Keeps only the characters the pattern matches and joins them: digits, Cyrillic А–я
        /// (which excludes Ё and ё), the pipe, and the A–z range, which also covers the ASCII signs
        /// between Z and a, such as the underscore. For example, "Дело №5 (2020)" becomes
        /// "Дело52020".
        /// </summary>
        private string NameStringReplaser(string path)
        {
            string result = string.Empty;
            Regex regex = new Regex(@"[0-9А-я|0-9A-z]");
            result = regex
                .Matches(path)
                .Cast<Match>()
                .Aggregate(result, (current, m) => current + m.Value);


            return result;
        }

        /// <summary>
        /// The result is prefix_cleanedName-ms, where ms is the current UTC millisecond (0–999).
        /// For example, a Deals report for "Дело №5" at millisecond 347 gives
        /// "Заключение_о_сделках_Дело5-347"; an unmapped report type gives a name starting with an
        /// underscore.
        /// </summary>
        protected string FormatDocumentName(string namePart)
        {
            // Секретная часть 
            int secret = DateTime.UtcNow.Millisecond;

            // Префикс.
            string reportPrefix = GetDocumentPrefix(_reportType);

            // Собираем имя файла.
            string docName = string.Format("{0}_{1}-{2}", reportPrefix, NameStringReplaser(namePart), secret);

            return docName;
        }

        /// <summary>
        /// Only Deals and AnalysisCounterpartys have a prefix; any other value yields an empty
        /// string.
        /// </summary>
        private string GetDocumentPrefix(ReportType reportType)
        {
            if (reportType == ReportType.Deals)
            {
                return "Заключение_о_сделках";
            }

            if (reportType == ReportType.AnalysisCounterpartys)
            {
                return "Анализ_контрагентов";
            }

            return string.Empty;
        }
    }

}
