/*
 * Builds the data for an RTF report by copying the base class's report data into a
 * FormattedDataReport, which is serialized to JSON for the template. Private helpers work on a
 * FormattedDataReport: they fill in default table settings, draw the break-even chart and store
 * its path, and turn balances into a JsonTable. The shown public methods call only
 * RefactorDataReport.
 */
namespace GALRIRIX.ReportGeneration
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using GALRIRIX.ReportGeneration.Domain;
	using GALRIRIX.ReportGeneration.Utils;

	public class FAReport : BaseReport<PrimaryDataReport>
	{
		/// <summary>
		/// Any exception is logged and becomes null, so callers must handle a null table rather
		/// than a throw.
		/// </summary>
		private JsonTable TryGetJsonTable(IJsonTableSource jsonTabled, FormattedDataReport data)
		{
			try
			{
				return jsonTabled.ToJsonTable(
					this._reportData.PrimaryBalanses,
					data.Options.TableOfBalance,
					data.Options.IsSimplified);
			}
			catch(Exception e)
			{
				_log.Error(e);
				return null;
			}
		}

		private string ReorganizeOKVEDDescription(string description)
		{
			// Each newline becomes the RTF \line control word, so multi-line descriptions keep
			// their breaks in the template.
			return description.Replace("\n", "\\line");
		}

		private void ReorganizeOKVED(FormattedDataReport data)
		{
			if (this._reportData.Insolvent.CodesOfOKVED != null)
			{
				int count = this._reportData.Insolvent.CodesOfOKVED.Count();
			}
		}

		private void FixedTableProps(FormattedDataReport data)
		{
			// A missing options object is created and stored back on the options, so the defaults
			// below land on the instance that later reads see.
			TableOfBalance tableOfBalance = data.Options.TableOfBalance ?? (data.Options.TableOfBalance = new TableOfBalance());
			// Only unset values get defaults, so values already chosen are kept: the balance table
			// becomes vertical, with horizontal text and the simplified type.
			if (tableOfBalance.TableOrientation == null)
			{
				tableOfBalance.TableOrientation = TableOrientation.Vertical;
			}

			if (tableOfBalance.TableTextOrientation == null)
			{
				tableOfBalance.TableTextOrientation = TableTextOrientation.Horizontal;
			}

			if (tableOfBalance.TypeTable == null)
			{
				tableOfBalance.TypeTable = TypeTable.Simplified;
			}

			TableOfIndicators tableOfIndicators = data.Options.TableOfIndicators ?? (data.Options.TableOfIndicators = new TableOfIndicators());
			if (tableOfIndicators.TableOrientation == null)
			{
				tableOfIndicators.TableOrientation = TableOrientation.Horizontal;
			}

			if (tableOfIndicators.TableTextOrientation == null)
			{
				tableOfIndicators.TableTextOrientation = TableTextOrientation.Horizontal;
			}
		}

		private void GenerateDiagramOfBreakEven(FormattedDataReport data)
		{
			List<PeriodList> periodLists = new List<PeriodList>();
			PeriodList input = new PeriodList()
			                   	{
			                   		BorderWidth = 1
			                   	};
			// A null prediction leaves its series empty, but both series are still added: revenue
			// (border 1) first, then costs (border 3).
			if (data.BreakEvenComposes.RevenuePrediction != null)
			{
				foreach (var item in data.BreakEvenComposes.RevenuePrediction)
				{
					// The key becomes the date and the value is cast to double, e.g. 1500.50 plots
					// as 1500.5.
					input.Add(new Period
					          	{
					          		Date = item.Key,
					          		Value = (double)item.Value
                               });
				}
			}

            PeriodList output = new PeriodList()
                   	{
                   		BorderWidth = 3
                   	};
			if (data.BreakEvenComposes.CostsPrediction != null)
			{
				foreach (var item in data.BreakEvenComposes.CostsPrediction)
				{
					output.Add(new Period
					           	{
					           		Date = item.Key,
                                    Value = (double)item.Value
					           	});
				}
			}

			periodLists.Add(input);
			periodLists.Add(output);
			// The returned file name is turned into the path the template uses.
			string fileName = ImageUtils.CreateImage(periodLists, this._pathDiagrams, string.Empty, this.GetPostFixDiagram("BE"));
			data.BreakEvenComposes.Diagram = this.GetPathToDiagram(fileName);
		}

		private FormattedDataReport RefactorDataReport()
		{
			// Copies references and renames some fields, e.g. PrimaryBalanses to PrimaryBalances
			// and CalculatedParameters to PureParameters.
			var dataReport = new FormattedDataReport
			{
				Goals = this._reportData.Goals,
				Insolvent = this._reportData.Insolvent,
				Options = this._reportData.Options,
				TemporaryManager = this._reportData.TemporaryManager,
				Venue = this._reportData.Venue,
				MeetingInfo = this._reportData.MeetingInfo,
				ArbitrationCourt = this._reportData.ArbitrationCourt,
				Properties = this._reportData.Properties,
				BreakEvenComposes = this._reportData.BreakEvenComposes,
				PrimaryBalances = this._reportData.PrimaryBalanses,
				AmaObjectsJson = this._reportData.AmaObjectJson,
				PureParameters = this._reportData.CalculatedParameters,
				DealsJson = this._reportData.DealsJson,
                RecoveryOrLossFactorSolvency = this._reportData.RecoveryOrLossFactorSolvency,
                UseRecoveryOrLossFactorSolvency = this._reportData.UseRecoveryOrLossFactorSolvency,
			};
			return dataReport;
		}

		public override string GetJsonForTemplate()
		{
			return _serializer.Serialize(this.RefactorDataReport());
		}

		public override string GetTemplatePath()
		{
			// Resolved against the application's base directory, not the working directory.
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tpl\\tpl.rtf");
		}
	}
}
