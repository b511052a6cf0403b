/*
 * Contract for a report source: saving content to the database and reading it back.
 */
namespace Deals
{
    public interface IBankrupsy
    {
        void SaveReportToDb(string content);
        string GetContent();
    }
}
