/*
 * Declares a two-step HTML report contract: gather directories, report name, JSON data, diagram
 * images and content, then save as a ReportTypes kind.
 */
using Interop.Services.ReportScriptingContext;
using GALRIRIX.FA.Interop.Services.ReportGenerator.Models;
using System.Collections.Generic;

namespace GALRIRIX.FA.Interop.Interfaces
{
    interface IHtmlDocument
    {
        void Precounstruct(string filesDir, string workingDir, string repName, string filesFolderName, string jsonForReport, List<DiagrammImage> images, string content);

        void SaveReport(ReportTypes reportType);
    }
}
