/*
 * Report kinds a document can be saved as: full report or annotation.
 */
namespace Interop.Services.ReportScriptingContext
{
    public enum ReportTypes
    {
        REPORT,

        ANNOTATION,
    }
}
