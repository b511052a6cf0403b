/*
 * Turns a report's typed data into an RTF document by filling an RTF template through the
 * inherited Applicator, and can convert the result to a watermarked, encrypted PDF through Word
 * automation. Init must run before Generate. Init installs the template writer, the fragment
 * resolver and the Image and Table functions, then creates the working and diagrams directories.
 * Data arrives through LoadData, either as an object or as a JSON file, and is held in
 * _reportData. A subclass then turns it into template JSON in GetJsonForTemplate, usually drawing
 * charts into the diagrams directory with GenerateDiagrams. Dispose deletes the working directory
 * together with everything inside it.
 */
using log4net;
using GALRIRIX.ReportGeneration.Domain;
using GALRIRIX.ReportGeneration.Functions;
using GALRIRIX.ReportGeneration.Utils;
using GALRIRIX.Tpl;
using GALRIRIX.Tpl.Fragment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using Word=Microsoft.Office.Interop.Word;

namespace GALRIRIX.ReportGeneration
{

	/// <summary>
	/// TypeReportData is the raw input a subclass formats; the class constraint lets it be
	/// deserialized by JavaScriptSerializer and reset to null in Dispose.
	/// </summary>
	public abstract class BaseReport<TypeReportData> : Applicator, IDisposable where TypeReportData : class
	{
		/// <summary>
		/// Working directory chosen in Init; it stays empty until then, so Dispose on an
		/// uninitialized report finds no directory and only logs.
		/// </summary>
		protected string _pathReport = string.Empty;
		/// <summary>
		/// Subfolder of _pathReport where GenerateDiagrams and subclasses write chart images.
		/// </summary>
		protected string _pathDiagrams = string.Empty;
		/// <summary>
		/// RTF control symbol for a non-breaking space, used by RepaceSpaceOnBrSpace.
		/// </summary>
		public const string NoBrSpace = "\\~";

		public abstract string GetTemplatePath();
		public abstract string GetJsonForTemplate();
		
		/// <summary>
		/// Handed to the Image function when Init registers it; nothing in this class sets it, so a
		/// subclass has to set it before Init.
		/// </summary>
		protected bool _EnableImageTest;
		protected TypeReportData _reportData;

		/// <summary>
		/// Static fields belong to each closed generic type, so every report type gets its own
		/// logger and serializer.
		/// </summary>
		protected static log4net.ILog _log = LogManager.GetLogger( typeof( BaseReport<TypeReportData> ) );
		protected static readonly JavaScriptSerializer _serializer = new JavaScriptSerializer();

		/// <summary>
		/// Registers a template function only when none of that name exists yet, so calling Init
		/// again on the same instance adds no duplicates and keeps the first Image function.
		/// </summary>
		void AddFunction( string name , IFunction func )
		{
			if ( ((IFunctions)Functions).GetFunctionByName( name ) == null )
			{
				Functions.AddFunction( name , func );
			}
		}

		/// <summary>
		/// Writes the subclass's JSON to a temporary file and has the inherited Apply merge it into
		/// the template, writing outFileName. Init and LoadData must run first, because the JSON is
		/// built from _reportData and the diagrams directory.
		/// </summary>
		public void Generate(string outFileName = "out.rtf")
		{
			var pathJsonFile = Path.Combine( _pathReport,Path.GetTempFileName()) ;
			File.WriteAllText( pathJsonFile , GetJsonForTemplate() );

			Apply( GetTemplatePath() , pathJsonFile, outFileName);
			_log.Debug( Log.ToString() );
		}

		void AddFunctions( )
		{
			AddFunction("Image", new Image(_EnableImageTest));
			AddFunction( "Table" , new GALRIRIX.ReportGeneration.Functions.Table() );
		}

		/// <summary>
		/// A null or empty pathDirectory gets a fresh GUID-named folder under the system temp path,
		/// so each report instance works in its own directory.
		/// </summary>
		public void Init(string pathDirectory)
		{
			TemplateWriter = SimpleWriterToTemplate.Instance;
			InitFragmentStack( new FAApplicatorResolver() );

			AddFunctions();

			if (string.IsNullOrEmpty(pathDirectory))
			{
				_pathReport = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			}
			else
			{ 
				_pathReport = pathDirectory;
			}

			// The diagrams folder always sits inside the working directory, so deleting the
			// working directory in Dispose removes the charts too.
			_pathDiagrams = Path.Combine(_pathReport, "diagrams");

			// Each call throws if the folder still does not exist afterwards, which aborts Init.
			CreateDirectory(_pathReport);
			CreateDirectory(_pathDiagrams);

			_log.Debug("Временные директории успешно созданы!");
		}

		/// <summary>
		/// Example: pureFileName "Report" writes %TEMP%\Report.rtf, which Word converts to
		/// %TEMP%\Report.pdf before watermarking and encryption. The final path, empty when no
		/// conversion happened, is passed on as is.
		/// </summary>
		public void GenerateAndOpenForTrial(TypeReportData data ,string pureFileName )
		{
			var fWord = string.Format("{0}.rtf", Path.Combine(Path.GetTempPath(), pureFileName));
			Init(string.Empty);
            LoadData(data);
			Generate(fWord);
			string pdf = CreateProtectedPdfFile(fWord);

            PdfUtils.OpenPdfFile(pdf);
        }

		/// <summary>
		/// Opens the RTF in a hidden Word instance, saves it beside itself as PDF and deletes the
		/// RTF. It then has PdfUtils watermark and encrypt the PDF and returns the encrypted file's
		/// path. It returns an empty string when the Office check fails or any step throws;
		/// exceptions are logged only at Debug level.
		/// </summary>
		public static string CreateProtectedPdfFile( string path )
		{
			string fileWord = path;
			string result = string.Empty;
			Word.Application wordApplication = null;
			Word.Document doc = null;
			// Fetched before Word starts, so that the finally block can delete the watermark image
			// on every exit path.
			string watermarkPath = ImageUtils.GetWatermarkPath();
			
			try
			{
				wordApplication = new Microsoft.Office.Interop.Word.Application { Visible = false };
				
				// On a failed check nothing is converted and result stays empty.
				if (OfficeUtils.CheckOfficeVersionUsingCom(wordApplication))
				{
					// Keeps Word from asking which converter to use for the RTF, a prompt no one
					// could answer in a hidden instance.
					wordApplication.Options.ConfirmConversions = false;

					Word.Documents document = wordApplication.Documents;

					doc = document.Open( fileWord );
					doc.ReadOnlyRecommended = true;

					// For example, C:\Temp\Report.rtf becomes C:\Temp\Report.pdf.
					var wordpdfFile = Path.ChangeExtension(fileWord, "pdf");

					doc.SaveAs( wordpdfFile , FileFormat : Word.WdSaveFormat.wdFormatPDF );
					// Closing and quitting first means Word no longer holds the RTF when it is
					// deleted below.
					doc.Close();
					wordApplication.Quit();

					if (File.Exists(path))
					{
						File.Delete(path);
					}

					// The watermarked PDF path is what gets encrypted; the result is the encrypted
					// file's path.
					result = PdfUtils.EncryptPdfAndGetPath( PdfUtils.GetWattermarkedPdfPath(wordpdfFile, watermarkPath));
					return result;
				}
			}
			catch (Exception ex)
			{
				_log.DebugFormat( "Ошибка при создании документа: {0}" ,ex.Message );
			}
			finally
			{
				// A hidden Word whose Office check or opening failed is quit here; after a
				// conversion it has quit already.
				if (wordApplication != null && doc == null) wordApplication.Quit();
				if (wordApplication != null && doc != null)
				{
					// Only a COM object is released: the Word stand-in's objects are plain ones.
					if (Marshal.IsComObject(doc)) Marshal.ReleaseComObject(doc);
					if (Marshal.IsComObject(wordApplication)) Marshal.ReleaseComObject(wordApplication);
				}

				ImageUtils.DeleteWatermarkImageAfterGeneration(watermarkPath);
			}

			// These lines are reached only after a failed Office check or a caught exception,
			// because the success path returns inside try.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			return result;
		}

        /// <summary>
        /// Only prepares the working directories and stores data; the JSON is built only when
        /// GetJsonForTemplate is called.
        /// </summary>
        public void GenerateJsonOnly(TypeReportData data)
        {
            Init(string.Empty);
            LoadData(data);
		} 

		public void GenerateAndOpen( TypeReportData data , string outputFileName )
		{
			// outputFileName is used as is under the temp folder, so it must carry its own
			// extension; GenerateAndOpenForTrial appends .rtf instead.
			var fWord = Path.Combine(Path.GetTempPath(), outputFileName);
			Init(string.Empty);
            LoadData(data);
			Generate(fWord);
			OpenWithComComponent( fWord );
		}

		/// <summary>
		/// Opens the RTF in a visible Word and updates its fields so computed fields show current
		/// values. Word is left running for the user. Errors are only logged.
		/// </summary>
		private void OpenWithComComponent( string rawRtfFilePath )
		{
			Word.Application wordApplication = null;
			Word.Document doc = null;
			try
			{
				wordApplication = new Word.Application();

				if (!OfficeUtils.CheckOfficeVersionUsingCom(wordApplication)) return;

				wordApplication.Visible = true;

				wordApplication.Options.ConfirmConversions = false;
				Word.Documents document = wordApplication.Documents;
				doc = document.Open(rawRtfFilePath);

				doc.Fields.Update();
			}
			catch ( Exception ex )
			{
				_log.ErrorFormat( "Возникнал ошибка при попытке открыть документ: {0}" , ex.Message );
			}
			finally
			{
				// References are released only once a document was opened; the visible Word keeps
				// the document open after this process lets go of its COM references.
				if (wordApplication != null && doc != null)
				{
					Marshal.ReleaseComObject(doc);
					Marshal.ReleaseComObject(wordApplication);
				}
			}
		}

		/// <summary>
		/// Deserializes TypeReportData from a JSON file. A missing file or bad JSON is logged and
		/// rethrown, and _reportData keeps its earlier value.
		/// </summary>
		public void LoadData( string path )
		{
			try
			{
				if (!File.Exists(path))
				{
					string message = string.Format("LoadData. File not found ({0})", path);
					_log.ErrorFormat(message);
					throw new FileNotFoundException(message, path);
				}

				_reportData = _serializer.Deserialize<TypeReportData>(File.ReadAllText(path));
			}
			catch (Exception ex)
			{
				_log.Error(ex);
				throw ex;
			}
		}

        public void LoadData(TypeReportData data)
        {
            _reportData = data;
        }

		/// <summary>
		/// Directory.CreateDirectory succeeds quietly when the folder already exists; the check
		/// afterwards throws if the folder is still absent.
		/// </summary>
		private void CreateDirectory( string path )
		{
			try
			{
				Directory.CreateDirectory( path );
			}
			catch ( Exception ex )
			{
				_log.Error(ex);
				throw ex;
			}

			if ( !Directory.Exists( path ))
			{
				throw new Exception( string.Format( "Не удалось создать директорию {0}" , path));
			}
		}

		/// <summary>
		/// Clears the data and recursively deletes the working directory with its diagrams. A
		/// directory the caller passed to Init is deleted too, not only generated temp folders.
		/// Deletion errors are logged rather than thrown.
		/// </summary>
		public virtual void Dispose()
		{
			try
			{
				_reportData = null;
				_log.DebugFormat( "Пытаемся удалить директорию {0}" ,_pathReport );
				if ( Directory.Exists( _pathReport ))
				{
					Directory.Delete(_pathReport, true);
				}
				else
				{
					_log.DebugFormat( "Директории {0} не существует" , _pathReport);
					return;
				}

				// Checks again only to log whether the deletion took effect.
				if ( !Directory.Exists(_pathReport))
				{
					_log.Debug( "Удалили");
				}
				else
				{
					_log.Debug( "Не удалось удалить" );
				}
			}
			catch ( Exception ex)
			{
				
				_log.Error(ex);
			}
		}

		/// <summary>
		/// For each calculated parameter, builds a Date/Value table, draws a one-series chart into
		/// the diagrams directory and adds the result to data under the same key. data.Add throws
		/// if data already holds that key. The parameter's own table options take precedence, and
		/// only missing keys are filled from options.TableOfIndicators.
		/// </summary>
		protected void GenerateDiagrams( IDictionary<string,FormattedCalculatedParameter> data , MainOptions options , IDictionary<string , CalculatedParameter> calculatedParameters )
		{
			//создаем диаграмы
			foreach (var item in calculatedParameters)
			{
				var paramInfo = new FormattedCalculatedParameter();
				
				paramInfo.ExistData = true;

				// In simplified mode, a parameter whose every value is 0 or 999999.99 is marked as
				// having no data. For example, values {0, 999999.99} give a count of 2 out of 2,
				// so ExistData is false. An empty value list also gives ExistData false, because 0
				// equals 0.
				if (options.IsSimplified)
				{
					//устанавливаем данные для заглушки
					double INFINITY = 999999.99;
					paramInfo.ExistData = !( item.Value.Values.LongCount( val => val.Value == INFINITY || val.Value == 0L ) == item.Value.Values.Count );
				}

				paramInfo.Table = new Domain.JsonTable();
				var table = paramInfo.Table;

				table.Header = new List<string>();
				table.Header.Add("Дата");
				table.Header.Add("Значение");

				// The parameter's own options dictionary is reused, not copied, so the defaults
				// added below are also written into the source data.
				table.Options = item.Value.Options;

				if ( !table.Options.ContainsKey( "TableOrientation" ) )
				{
					table.Options.Add("TableOrientation" , options.TableOfIndicators.TableOrientation.Value);
				}

				if ( !table.Options.ContainsKey( "TableTextOrientation" ) )
				{
					// The text is vertical when configured so, or when set to Auto and the period
					// count exceeds MaxCountPeriodsHorizontal. For example, Auto with a maximum of
					// 12 gives Vertical for 13 periods and Horizontal for 12.
					var tableTextOrientation =
						options.TableOfIndicators.TableTextOrientation.Value == TableTextOrientation.Vertical || ( options.TableOfIndicators.TableTextOrientation.Value == TableTextOrientation.Auto && item.Value.Values.Count > options.TableOfIndicators.MaxCountPeriodsHorizontal ) ? TableTextOrientation.Vertical : TableTextOrientation.Horizontal;

					table.Options.Add("TableTextOrientation" , tableTextOrientation);
				}

				if (!table.Options.ContainsKey("TurnHeaderText"))
				{
					table.Options.Add("TurnHeaderText", options.TableOfIndicators.TurnHeaderText);
				}

				table.Rows = new List<Object>();

                var periods = new PeriodList();

				foreach (var val in item.Value.Values)
				{
                    // Rounding happens in place, so the chart and any later reader of the source
                    // values, such as subclass conclusions, see two-decimal numbers.
                    val.Value = System.Math.Round(val.Value, 2);
                    periods.Add(new Period { Value = val.Value, Date = Convert.ToDateTime(val.Date) });

                    // \qr right-aligns the value cell in RTF.
                    table.Rows.Add(new Object[]{ val.Date , @"\qr " + PrepareValueToJsonTable(val.Value)});
				}

				var imgName = ImageUtils.CreateImage(new List<PeriodList> { periods }, _pathDiagrams, String.Empty,
					GetPostFixDiagram(item.Key));

				// The stored path comes from GetPathToDiagram, which subclasses can override to
				// point the template elsewhere.
				paramInfo.ImageOfDiagram = GetPathToDiagram(imgName);
				paramInfo.Conclusion = item.Value.Conclusion; //Заключение по конкретному показателю

				data.Add( item.Key, paramInfo );
			}
		}

		/// <summary>
		/// Formats a value with two decimals in the current culture. A negative value is written as
		/// its absolute value behind the RTF non-breaking hyphen \_, so the minus cannot wrap away
		/// from the number. For example, -3.5 gives \_3.50 and 3.5 gives 3.50.
		/// </summary>
		private static string PrepareValueToJsonTable(double value)
		{
			double negativeValue = 0;
			if (Double.TryParse(value.ToString(), out negativeValue) && negativeValue < 0)
			{
				return String.Format(@"\_{0:F2}", System.Math.Abs(negativeValue));
			}
			else
			{
				return value.ToString("F2");
			}
		}

		/// <summary>
		/// Postfix passed to ImageUtils.CreateImage for each chart; the base returns an empty
		/// string.
		/// </summary>
		protected virtual string GetPostFixDiagram( string coefficientName )
		{
			return string.Empty;
		}

		protected virtual string GetPathToDiagram( string fileName )
		{
			var fullPath = Path.Combine(_pathDiagrams, fileName);
			return fullPath;
		}

        /// <summary>
        /// Swaps every ordinary space for the RTF non-breaking space so that the text is not
        /// wrapped across lines.
        /// </summary>
        public string RepaceSpaceOnBrSpace(string input)
        {
            return input.Replace(" " , NoBrSpace);
        }
    }
}
