/*
 * Builds the data for the tpl.rtf financial analysis report from PrimaryDataReport.
 * RefactorDataReport copies the loaded sections and fills missing table options with defaults. It
 * then adds indicator charts, balance tables, OKVED descriptions and a break-even chart, and
 * GetJsonForTemplate serializes the result. The steps share the FormattedDataReport being built
 * and the base diagrams directory. Their order matters, because GenerateDiagrams and the table
 * builders read options that FixedTableProps sets.
 */
using GALRIRIX.ReportGeneration.Domain;
using GALRIRIX.ReportGeneration.Domain.BreakEvenComposes;
using GALRIRIX.ReportGeneration.Utils;
using GALRIRIX.ReportGeneration.Utils.Formatters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GALRIRIX.ReportGeneration
{
	/// <summary>
	/// Отчет финансово анализа
	/// </summary>
	public class FAReport : BaseReport<PrimaryDataReport>
	{
		/// <summary>
		/// A builder that throws yields null, which callers test before adding options, so one
		/// failing table does not stop the report.
		/// </summary>
		JsonTable TryGetJsonTable(IJsonTableSource jsonTabled, FormattedDataReport data)
		{
		    try
		    {
		        return jsonTabled.ToJsonTable( _reportData.PrimaryBalanses, data.Options.TableOfBalance ,data.Options.IsSimplified );
		    }
		    catch (Exception ex)
		    {
		        _log.Error(ex);
		        return null;
		    }
		}

        /// <summary>
        /// Генерируем таблицы (расширенный отчет)
        /// </summary>
        void GenerateTablesAssetsAndPass( FormattedDataReport data )
		{
			// The same Units pair is added to every table that was actually built.
			var un = new KeyValuePair<string , object>( "Units", "рублях" );
			data.Assets = TryGetJsonTable(AssetsTable.Instance, data);
			data.OF = TryGetJsonTable(FixedAssetsTable.Instance, data);
			data.Pass = TryGetJsonTable(PassTable.Instance, data);
			if ( data.Assets != null ) ((ICollection<KeyValuePair<string, object>>)data.Assets.Options).Add( un );
			if ( data.OF != null ) ((ICollection<KeyValuePair<string, object>>)data.OF.Options).Add( un );
			if ( data.Pass != null ) ((ICollection<KeyValuePair<string, object>>)data.Pass.Options).Add( un );

			// The sources-of-capital and payables tables are built only for the full,
			// non-simplified report.
			if ( !data.Options.IsSimplified)
			{
				data.IK = TryGetJsonTable(SourcesCapitalTable.Instance, data);

				data.APT = TryGetJsonTable(AccountPayableTable.Instance, data);
				if ( data.IK != null ) ((ICollection<KeyValuePair<string, object>>)data.IK.Options).Add( un );
				if ( data.APT != null ) ((ICollection<KeyValuePair<string, object>>)data.APT.Options).Add( un );
			}
		}

	    private string ReorganizeOKVEDDescription( string description)
	    {
	        // \line is the RTF line break, so multi-line descriptions keep their breaks.
	        return description.Replace("\n", "\\line ");
	    }

		/// <summary>
		/// Подготавливаем ОКВЭД
		/// </summary>
		void ReorganizeOKVED( FormattedDataReport data )
		{
		    // Without codes, Insolvent.OKVED is left as it arrived.
		    if (_reportData.Insolvent.CodesOfOKVED == null || _reportData.Insolvent.CodesOfOKVED.Count() == 0)
		    {
		        return;
		    }

            // The okved.mdb lookup is opened from the application directory and disposed after the
            // loop.
            using (var okvedUtils = new GALRIRIX.RU.OKVED(Path.Combine(AppDomain.CurrentDomain.BaseDirectory , "okved.mdb")))
		    {
		        var list = new List<OKVED>();

		        foreach (var code in _reportData.Insolvent.CodesOfOKVED)
		        {
		            var okvedDescr  = okvedUtils.GetOKVEDByCode(code);
		            // A code with no entry is kept with an empty description.
		            var descr = okvedDescr.HasValue ? this.ReorganizeOKVEDDescription(okvedDescr.Value.Value ) : string.Empty;

		            list.Add( new OKVED { Code = code , Description = descr });
		        }

		        // data.Insolvent is the same object as _reportData.Insolvent, so the list is set
		        // on the loaded data as well.
		        data.Insolvent.OKVED = list;
		    }
		}

		/// <summary>
		/// Fills only unset options. Balance tables default to vertical, with horizontal text and
		/// the simplified type; indicator tables default to horizontal with horizontal text.
		/// Missing option objects are created. Options is shared with _reportData, so these
		/// defaults land there too.
		/// </summary>
		void FixedTableProps( FormattedDataReport data )
		{
			var tableOfBalance = ( data.Options.TableOfBalance ?? ( data.Options.TableOfBalance = new TableOfBalance() ) );

            if(!tableOfBalance.TableOrientation.HasValue)
                tableOfBalance.TableOrientation = tableOfBalance.TableOrientation = TableOrientation.Vertical;

            if(!tableOfBalance.TableTextOrientation.HasValue)
                tableOfBalance.TableTextOrientation = TableTextOrientation.Horizontal;

            if (!tableOfBalance.TypeTable.HasValue) tableOfBalance.TypeTable = Domain.TypeTable.Simplified;

            var tableOfIndicators = (data.Options.TableOfIndicators ?? (data.Options.TableOfIndicators = new TableOfIndicators()));

            if (!tableOfIndicators.TableOrientation.HasValue)
                tableOfIndicators.TableOrientation = TableOrientation.Horizontal;

            if (!tableOfIndicators.TableTextOrientation.HasValue)
                tableOfIndicators.TableTextOrientation = TableTextOrientation.Horizontal;
		}

		//** Графики безубыточности**
		void GenerateDiagramOfBreakEven( FormattedDataReport data )
		{
			// Draws the revenue and costs predictions as two series in one image, with border
			// widths 1 and 3 so they can be told apart. A missing prediction yields an empty
			// series. BreakEvenComposes itself is dereferenced directly, so it must be set.
			List<PeriodList> periodsList = new List<PeriodList>();
			PeriodList revenuePrediction = new PeriodList();
			revenuePrediction.BorderWidth = 1;

			if (data.BreakEvenComposes.RevenuePrediction != null)
			{
				foreach (var item in data.BreakEvenComposes.RevenuePrediction)
				{
					revenuePrediction.Add(new Period { Date = item.Key, Value = (double)item.Value });
				}
			}
			
			PeriodList costsPrediction = new PeriodList();
			costsPrediction.BorderWidth = 3;


			if (data.BreakEvenComposes.CostsPrediction != null)
			{
				foreach (var item in data.BreakEvenComposes.CostsPrediction)
				{
				    costsPrediction.Add(new Period {Date = item.Key, Value = (double) item.Value});
				}
			}


			periodsList.Add(revenuePrediction);
			periodsList.Add(costsPrediction);
			
			var imgName = ImageUtils.CreateImage(periodsList, _pathDiagrams, string.Empty, GetPostFixDiagram( "BE" ));
			data.BreakEvenComposes.Diagram = GetPathToDiagram(imgName);
		}

		/// <summary>
		/// Поготавливам данные для отчетов (порядок вызова методов несет в себе логику
		/// </summary>
		/// <returns></returns>
		FormattedDataReport RefactorDataReport()
		{
			// The sections are shared by reference with _reportData, so a later step that changes
			// them also changes the loaded data.
			var newData = new FormattedDataReport();
			newData.Goals = _reportData.Goals;
			newData.Insolvent = _reportData.Insolvent;
			newData.Options = _reportData.Options;
			newData.TemporaryManager = _reportData.TemporaryManager;
			newData.Venue = _reportData.Venue;
			newData.ArbitrationCourt = _reportData.ArbitrationCourt;
			newData.Properties = _reportData.Properties;
			newData.BreakEvenComposes = _reportData.BreakEvenComposes;
			newData.PrimaryBalances = _reportData.PrimaryBalanses;
            newData.AmaObjectJson = _reportData.AmaObjectJson;
			
			// Must come first, because GenerateDiagrams reads the TableOfIndicators orientation
			// through .Value and the balance tables read TableOfBalance.
			FixedTableProps( newData );
			//Создаем графики
			GenerateDiagrams(newData.CalculatedParameters, newData.Options, _reportData.CalculatedParameters);
			//Создаем расширенные таблицы
			GenerateTablesAssetsAndPass(newData);
			//Редактируем ОКВЭД
			ReorganizeOKVED(newData);
            //Создаем графики безубыточности
            GenerateDiagramOfBreakEven(newData);

			return newData;
		}

		public override string GetJsonForTemplate()
		{
			return _serializer.Serialize(RefactorDataReport());
		}

		public override string GetTemplatePath()
		{
			// Resolved against the application base directory, not the working directory.
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory , "tpl\\tpl.rtf");
		}
	}
}
