using System;
using GALRIRIX;

namespace Interop.Services.ReportScriptingContext
{
    /// <summary>
    /// Represents the arguments to the class and method that is responsible for creating these reports.
    /// </summary>
    public class ReportGenerationArgs
    {
        DateTime _time; 
        /// <summary>
        /// The report to generate.
        /// </summary>
        public string Report { get; set; }        
        
        /// <summary>
        /// Creates an instance of a ReportGenerationArgs class.
        /// </summary>
        /// <param name="report"></param>
        public ReportGenerationArgs(string report)
        {
            // The name is stored as given, with no check for null or empty, and the public setter
            // lets callers replace it after construction.
            Report = report;
        }        
    }   
}
