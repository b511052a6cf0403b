// Stand-in for Microsoft.Office.Interop.Word, the COM interop assembly of the Word host program,
// which is not rebuilt here: a plain stand-in that lets the report code run on to its document.
// The application reports Word 2016 ("16.0"); Documents.Open reads the given file; SaveAs writes
// the opened document: for the document and HTML formats the opened file's content as it is (an
// HTML save also makes the "<name>.files" folder that Word puts beside it), for wdFormatPDF a plain
// PDF of the document's text with the HTML markup dropped, through iTextSharp. Activate, Close,
// Quit and the updates of the table of contents and of the fields do nothing. No layout, no table
// of contents, no conversion of images, no window; its objects are not COM objects.
// Only the members the project calls are declared; add the ones a new caller needs.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text.pdf;
using Pdf = iTextSharp.text;

namespace Microsoft.Office.Interop.Word
{
	public class Application
	{
		public bool Visible { get; set; }

		/// <summary>Word 2016, which OfficeUtils.CheckOfficeVersionUsingCom accepts.</summary>
		public string Version { get; } = "16.0";

		public Options Options { get; } = new Options();

		public Documents Documents { get; } = new Documents();

		public Template NormalTemplate { get; } = new Template();

		public WdAlertLevel DisplayAlerts { get; set; }

		public string Caption { get; set; }

		public void Activate()
		{
		}

		public void Quit()
		{
		}
	}

	/// <summary>The creatable class of the application.</summary>
	public class ApplicationClass : Application
	{
	}

	public class Template
	{
		public bool Saved { get; set; }
	}

	public class Options
	{
		public bool ConfirmConversions { get; set; }
	}

	public class Documents
	{
		public Document Open(object FileName)
		{
			return new Document(File.ReadAllBytes(FileName.ToString()));
		}

		public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
			ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
			ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible)
		{
			return Open(FileName);
		}
	}

	public class Document
	{
		/// <summary>The opened file as it was read.</summary>
		private readonly byte[] _content;

		internal Document(byte[] content)
		{
			_content = content;
		}

		public bool ReadOnlyRecommended { get; set; }

		public Fields Fields { get; } = new Fields();

		public TablesOfContents TablesOfContents { get; } = new TablesOfContents();

		public void SaveAs(object FileName, object FileFormat)
		{
			var fileName = FileName.ToString();
			if ((WdSaveFormat)FileFormat == WdSaveFormat.wdFormatPDF)
			{
				SavePdf(fileName);
				return;
			}
			File.WriteAllBytes(fileName, _content);
			if ((WdSaveFormat)FileFormat == WdSaveFormat.wdFormatHTML)
			{
				Directory.CreateDirectory(Path.ChangeExtension(fileName, null) + ".files");
			}
		}

		/// <summary>One paragraph a line of the text, in a font that has Cyrillic where one is found.</summary>
		private void SavePdf(string fileName)
		{
			var document = new Pdf.Document();
			using (var stream = new FileStream(fileName, FileMode.Create))
			{
				PdfWriter.GetInstance(document, stream);
				document.Open();
				var font = TextFont();
				foreach (var line in Text())
				{
					document.Add(new Pdf.Paragraph(line, font));
				}
				document.Close();
			}
		}

		/// <summary>
		/// The lines of the text: the head, styles, scripts and comments dropped, a line ended at each
		/// paragraph, heading, row and break, the other tags dropped, the entities decoded.
		/// </summary>
		private string[] Text()
		{
			var text = Encoding.UTF8.GetString(_content).TrimStart('\uFEFF');
			text = Regex.Replace(text, @"<!--.*?-->|<(head|style|script)\b.*?</\1\s*>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"\s+", " ");
			text = Regex.Replace(text, @"<(br|/p|/div|/h\d|/tr|/li)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
			text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
			return text.Split('\n').Select(line => Regex.Replace(line, @"\s+", " ").Trim()).Where(line => line.Length > 0).ToArray();
		}

		private static Pdf.Font TextFont()
		{
			var files = new[]
			{
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
				"/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"
			};
			var file = files.FirstOrDefault(File.Exists);
			return file == null
				? new Pdf.Font(Pdf.Font.HELVETICA, 10)
				: new Pdf.Font(BaseFont.CreateFont(file, BaseFont.IDENTITY_H, BaseFont.EMBEDDED), 10);
		}

		public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
		{
		}

		public void Activate()
		{
		}
	}

	public class TablesOfContents
	{
		public TableOfContents Item(int Index)
		{
			return new TableOfContents();
		}
	}

	public class TableOfContents
	{
		public void Update()
		{
		}
	}

	public class Fields
	{
		public void Update()
		{
		}
	}

	public enum WdSaveFormat
	{
		wdFormatDocument = 0,
		wdFormatHTML = 8,
		wdFormatPDF = 17
	}

	public enum WdAlertLevel
	{
		wdAlertsNone = 0
	}
}
