/*
 * Extension that raises a JavaScriptSerializer's MaxJsonLength to int.MaxValue and returns the
 * same instance, so it can be chained right after construction.
 */
using System.Web.Script.Serialization;

namespace GALRIRIX.FA.Interop.Services.Deals.Helpers
{
    /// <summary>
    /// Расширения для <see cref="JavaScriptSerializer"/>
    /// </summary>
    public static class JavaScriptSerializerExtension
    {
        public static JavaScriptSerializer SetMaxJsonLengthAsMaxValue(this JavaScriptSerializer jss)
        {
            jss.MaxJsonLength = int.MaxValue;
            return jss;
        }
    }
}
