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

		public void Quit()
		{
		}
	}

	public interface Options
	{
		bool ConfirmConversions { get; set; }
	}

	public interface Documents
	{
		Document Open(object FileName);
	}

	public interface Document
	{
		bool ReadOnlyRecommended { get; set; }

		Fields Fields { get; }

		void SaveAs(object FileName, object FileFormat);

		void Close();
	}

	public interface Fields
	{
		int Update();
	}

	public enum WdSaveFormat
	{
		wdFormatPDF = 17
	}
}
