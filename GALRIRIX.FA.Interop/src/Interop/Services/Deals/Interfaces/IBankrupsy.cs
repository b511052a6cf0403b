/*
 * Lists the deals-module operations: saving and loading report content, importing bank statements,
 * and managing deal documents. It also covers exporting deals, running single or bulk counterparty
 * analysis, listing negative conclusions, and generating both report kinds.
 */
using GALRIRIX.FA.Interop.Services.ReportGenerator.Models;

namespace Interop.Services.Deals.Interfaces
{
    public interface IBankrupsy
    {
        void SaveReportToDb(string content);

        string GetContent();

        string ImportFromBankStatements();

        string AddDocumentDeal();

        void OpenDocumentDeal(string documentPath);

        void DatamartExportDeals(string dealsJson);

        bool IsHasTechSupport();

        void OpenExternalLink(string link);

        string AnalysisСounterparty(string counterparty, string deals);

        string AnalysisСounterpartys(string deals);

        string GetNegativeConclusions();

        void GenerateDealsReport(string content);

        void GenerateAnalysisCounterpartysReport(string content);
    }
}
