/*
 * An empty internal model with only a default constructor; it holds no data.
 */
using GALRIRIX.FA.Interop.Services.Rosstat;

namespace GALRIRIX.FA.Interop.Services.ReportGenerator.Models
{
    internal class ReportBalanesModel
    {
        public ReportBalanesModel() { }
    }
}
