/*
 * Gives read access to the current financial analysis, debtor, online license, the debtor's
 * manager and proxy settings.
 */
using GALRIRIX.BLL;
using GALRIRIX.FA.License.ServerLicense.Models;

namespace GALRIRIX.FA.Interop.Services.Datamart.Interfaces
{
    public interface IDatamartRepository
    {
        CFinAnalysis CurrentFinAnalysis { get; }

        CParty CurrentDebtor { get; }

        license_unpacked CurrentOnlineLicense { get; }

        string GetManagerByCurrentDebtor();

        ProxySettings GetProxySettings();
    }
}
