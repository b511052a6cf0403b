// Stand-in for Microsoft.Office.Interop.Word, the COM interop assembly of the Word host program.
// Word cannot run on this machine, so creating the application fails as it does on a machine
// without Word (COMException, class not registered); callers take their own error path.
// Only the members the project calls are declared; add the ones a new caller needs.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
	public class Application
	{
		/// <summary>REGDB_E_CLASSNOTREG: the COM class of Word.Application is not registered.</summary>
		private const int ClassNotRegistered = unchecked((int)0x80040154);

		public Application()
		{
			throw new COMException("Microsoft Word is not available: this build uses a stand-in for Microsoft.Office.Interop.Word.", ClassNotRegistered);
		}

		public bool Visible { get; set; }

		public string Version { get; }

		public Options Options { get; }

		public Documents Documents { get; }

		public Template NormalTemplate { get; }

		public WdAlertLevel DisplayAlerts { get; set; }

		public string Caption { get; set; }

		public void Activate()
		{
		}

		public void Quit()
		{
		}
	}

	/// <summary>The creatable class of the application (its constructor fails the same way).</summary>
	public class ApplicationClass : Application
	{
	}

	public interface Template
	{
		bool Saved { get; set; }
	}

	public interface Options
	{
		bool ConfirmConversions { get; set; }
	}

	public interface Documents
	{
		Document Open(object FileName);

		Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
			ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
			ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible);
	}

	public interface Document
	{
		bool ReadOnlyRecommended { get; set; }

		Fields Fields { get; }

		void SaveAs(object FileName, object FileFormat);

		void Close();

		void Close(object SaveChanges, object OriginalFormat = null, object RouteDocument = null);

		void Activate();

		TablesOfContents TablesOfContents { get; }
	}

	public interface TablesOfContents
	{
		TableOfContents Item(int Index);
	}

	public interface TableOfContents
	{
		void Update();
	}

	public interface Fields
	{
		int Update();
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
