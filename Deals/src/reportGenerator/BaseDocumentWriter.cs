/*
 * Base for report writers that turn an HTML string into a finished document through a temp file.
 * GenerateReport runs the two abstract steps in a fixed order. First a subclass writes Content to
 * a temp file and sets DocumentName and OutputFilePath, then it builds the output document from
 * that file. The helpers swap the two image placeholder tags for paths to PNG copies in the temp
 * folder, copy those images where the HTML expects them, write a Word filelist.xml and build a
 * file name from the report name plus a millisecond stamp.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using log4net;

using Microsoft.Office.Interop.Word;

using GALRIRIX.ReportGeneration.Utils;

namespace Deals.reportGenerator
{
	public abstract class BaseDocumentWriter
	{
		#region log
		public ILog log = LogManager.GetLogger(typeof(BaseDocumentWriter));
		#endregion

		#region GenareteReport
		public string OutputFilePath { get; set; }
		public string Content { get; set; }
		public string DocumentName { get; set; }
		public string SecretDocumentName { get; set; }
		#endregion

    /// <summary>
    /// One generator is shared by all instances, so writers created in quick succession do not each
    /// start from a fresh seed.
    /// </summary>
    private static Random random = new Random();
		#region Helpers

		/// <summary>
		/// Builds a 36-character string: the alphabet is repeated once per its own length (36
		/// copies) and one random character is taken from each copy.
		/// </summary>
		string CreateRandomString()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

			return new string(Enumerable.Repeat(chars, chars.Length)
						.Select(s => s[random.Next(s.Length)])
						.ToArray());
                   
		}
		protected BaseDocumentWriter(string content, string documenName)
		{
			Content = content;
			DocumentName = documenName;
			SecretDocumentName = CreateRandomString();		
		}

		/// <summary>
		/// Copies both images into the temp folder under the fixed names that OverrideImageTag
		/// points at, overwriting older copies; if either key is missing from the lookup, neither
		/// image is copied.
		/// </summary>
		protected void CopyImageFilesToTempFolder()
		{

			string gmatPath;

			bool hasValueGmat = BankrupsyPathHelper.GetImageFilesPath().TryGetValue("gmat", out gmatPath);

			string prirostPath;

			bool hasValueprirostPath = BankrupsyPathHelper.GetImageFilesPath().TryGetValue("prirost", out prirostPath);
		
			if (hasValueprirostPath && hasValueGmat)
			{

				File.Copy(gmatPath, Path.Combine(GetTempFolderPath(), "gmat.png"), true);
				File.Copy(prirostPath, Path.Combine(GetTempFolderPath(), "prirost.png"), true);

			}
		
		}

		void CopyImageFilesToFilesFolder(string fileFolderPath)
		{

			string gmatPath;

			bool hasValueGmat = BankrupsyPathHelper.GetImageFilesPath().TryGetValue("gmat", out gmatPath);

			string prirostPath;

			bool hasValueprirostPath = BankrupsyPathHelper.GetImageFilesPath().TryGetValue("prirost", out prirostPath);

			if (hasValueprirostPath && hasValueGmat)
			{

				File.Copy(gmatPath, Path.Combine(fileFolderPath, "gmat.png"), true);
				File.Copy(prirostPath, Path.Combine(fileFolderPath, "prirost.png"), true);

			}

		}
	  
		/// <summary>
		/// Lists the main HTML file and the two images in a filelist.xml inside path, then copies
		/// the images into that same folder so the listed references resolve.
		/// </summary>
		protected void WriteToFileListXml(string path, string filename)
		{
			var fullPath = Path.Combine(path, "filelist.xml");
			var sw = File.CreateText(fullPath);

			sw.WriteLine("<xml xmlns:o=\"urn:schemas-microsoft-com:office:office\">");
			sw.WriteLine("<o:MainFile HRef=\"../" + filename + ".html\"/>");
			sw.WriteLine("<o:File HRef=\"colorschememapping.xml\"/>");
			sw.WriteLine("<o:File HRef=\"header.html\"/>");
			sw.WriteLine("<o:File HRef=\"filelist.xml\"/>");

			sw.WriteLine("<image HRef=\"gmat.png\"/>");
			sw.WriteLine("<image HRef=\"prirost.png\"/>");

			sw.WriteLine("<o:File HRef=\"gmat.png\"/>");
			sw.WriteLine("<o:File HRef=\"prirost.png\"/>");

			sw.WriteLine("<xml/>");
			sw.Flush();
			CopyImageFilesToFilesFolder(path);
		}

		/// <summary>
		/// Only the two exact placeholder strings are replaced, every occurrence of each; any other
		/// img tag is left as it is.
		/// </summary>
		protected string OverrideImageTag(string content)
		{
			const string oldTagGmat = "<img id=\"gma\" />";
			var newTagGmat = string.Format("<img src=\"{0}\" />", Path.Combine(GetTempFolderPath(), "gmat.png"));

			const string oldTagPrirost = "<img id=\"prirost\" />";
			var newTagPrirost = string.Format("<img src=\"{0}\" />", Path.Combine(GetTempFolderPath(), "prirost.png"));

			var resContent = content.Replace(oldTagGmat, newTagGmat);
			resContent = resContent.Replace(oldTagPrirost, newTagPrirost);

			return resContent;
		}

		protected string GetTempFolderPath()
		{
			var tempFolderPath = Path.GetTempPath();
			return tempFolderPath;
		}

		protected void OpenPdfFile(string pathToPdfFile)
		{
			Process.Start(pathToPdfFile);
		}

		#endregion

		#region DocumentPath

		/// <summary>
		/// Joins every character matched by the class and drops the rest, so 'Report 1.doc' becomes
		/// 'Report1doc'.
		/// </summary>
		string NameStringReplaser(string path)
		{
			  var matchString = string.Empty;
				var re = new Regex("[0-9А-я|0-9A-z]");

				matchString = re.Matches(path).
				Cast<Match>().
				Aggregate(matchString, (current, m) => current + m.Value);
						return matchString;
		}
		/// <summary>
		/// Appends only the millisecond part of the current UTC time (0 to 999), so 'Report 1.doc'
		/// at 12:00:05.457 gives 'Report1doc-457'.
		/// </summary>
		protected string FormatDocumentName(string namePart)
		{
			var miliSeconds = DateTime.UtcNow.Millisecond;
			return string.Format("{0}-{1}", NameStringReplaser(namePart), miliSeconds);
		}
		#endregion

		#region abstractMethods

		/// <summary>
		/// Write Content into outputHtmlFile.
		/// Copy image files.
		/// </summary>
		protected abstract void WriteContentToHtmlFile();

	  /// <summary>
		/// Open Content from outputHtmlFile. 
		/// Delete image tags and replace with new path.
		/// Save in new end output format docs.
		/// </summary>
		public abstract void CreateOutputhDocument();
		#endregion

		/// <summary>
		/// WriteContentToHtmlFile must run first, because it sets OutputFilePath and the formatted
		/// DocumentName that CreateOutputhDocument reads.
		/// </summary>
		public void GenerateReport()
		{
			WriteContentToHtmlFile();
			CreateOutputhDocument();

		}
	

	}
}
