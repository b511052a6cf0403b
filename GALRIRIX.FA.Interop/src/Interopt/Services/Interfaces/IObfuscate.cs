/*
 * Minimal report-content contract: save content, read it back, and write trace messages.
 */
namespace Interopt.Services.Interfaces
{
    public interface IObfuscate
    {
        void SaveReportToDb(string content);

        string GetContent();

        void TraceLog(string message);
    }
}
