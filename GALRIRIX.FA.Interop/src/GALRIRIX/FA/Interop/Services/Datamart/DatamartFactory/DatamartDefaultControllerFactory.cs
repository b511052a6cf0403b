/*
 * Factory that builds a new DatamartClient and a new DatamartRepository on every call. The client
 * is pointed at the address exposed by DatamartRepository.DatamartUrl.
 */
using GALRIRIX.FA.Interop.Services.Datamart.Interfaces;

namespace GALRIRIX.FA.Interop.Services.Datamart.DatamartFactory
{
    public class DatamartDefaultControllerFactory : DatamartControllerFactory
    {
        public override IDatamartClient CreateDatamartClient()
        {
            return new DatamartClient(DatamartRepository.DatamartUrl);
        }

        public override IDatamartRepository CreateDatamartRepository()
        {
            return new DatamartRepository();
        }
    }
}
