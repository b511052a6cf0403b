/*
 * Builds the data for the tpl_db.rtf template. It copies the case sections from the loaded primary
 * data, then draws a chart and a table for each calculated parameter through the base
 * GenerateDiagrams. Finally it replaces the conclusions of four named factors with text from
 * DeliberateBankruptcyOutputs followed by an average rate. DBComplexFactorOutput holds such a
 * conclusion and rate as two strings.
 */
using GALRIRIX.ReportGeneration.Domain;
using GALRIRIX.ReportGeneration.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GALRIRIX.ReportGeneration
{
    public class DBComplexFactorOutput
    {
        public string Conclusion { get; set; }
        public string AverageRate { get; set; }
    }

    public class DeliberateBankruptcyReport : BaseReport<DeliberateBankruptcyPrimaryDataReport>
    {
        /// <summary>
        /// Each of the four names must be present in both dictionaries, or the indexer throws
        /// KeyNotFoundException. The values read here were already rounded to two decimals by
        /// GenerateDiagrams.
        /// </summary>
        private void FixedConclusions(IDictionary<string, CalculatedParameter> calculatedParameters, IDictionary<string, FormattedCalculatedParameter> formattedParameters)
        {
            //Установка мудреных заключений по нужным полям
            var complexFactorNames = new string[] { "КАбЛ", "КТЛ", "ПООДеА", "СПпТО" };
            foreach (var factorName in complexFactorNames)
            {
                var output = DeliberateBankruptcyOutputs.GetOutputByFactorName(factorName,
                    calculatedParameters[factorName].Values.Select(cv => new KeyValuePair<DateTime, decimal>(Convert.ToDateTime(cv.Date), Convert.ToDecimal(cv.Value))));
                
                // \par starts a new RTF paragraph, so the average rate appears below the
                // conclusion.
                formattedParameters[factorName].Conclusion = output.Conclusion + @"\par" + output.AverageRate;
            }
        }
	
        /// <summary>
        /// Sections are copied by reference. GenerateDiagrams must fill data.CalculatedParameters
        /// before FixedConclusions overwrites four of their conclusions.
        /// </summary>
        DeliberateBankruptcyFormattedDataReport PrepareDataToReport()
        {
            var data = new DeliberateBankruptcyFormattedDataReport();
            data.ArbitrationCourt = _reportData.ArbitrationCourt;
            data.Insolvent = _reportData.Insolvent;
            data.TemporaryManager = _reportData.TemporaryManager;
            data.Venue = _reportData.Venue;
            data.AnalyzedPeriod = _reportData.AnalyzedPeriod;
            data.Properties = _reportData.Properties;

            GenerateDiagrams(data.CalculatedParameters, _reportData.Options, _reportData.CalculatedParameters);
            FixedConclusions(_reportData.CalculatedParameters , data.CalculatedParameters);
            return data;
        }

        public override string GetJsonForTemplate()
        {
            return _serializer.Serialize(PrepareDataToReport());
        }

        public override string GetTemplatePath()
        {
            // Resolved against the application base directory, not the working directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tpl\\tpl_db.rtf");
        }
    }
}
