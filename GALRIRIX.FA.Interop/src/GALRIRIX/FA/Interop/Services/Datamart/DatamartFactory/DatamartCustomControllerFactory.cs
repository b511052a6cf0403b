/*
 * Factory that returns the client and repository passed to its constructor rather than building
 * new ones. Each Create call therefore returns the same two instances for the life of the factory,
 * in contrast to the default factory, which builds fresh ones.
 */
using GALRIRIX.FA.Interop.Services.Datamart.Interfaces;

namespace GALRIRIX.FA.Interop.Services.Datamart.DatamartFactory
{
    public class DatamartCustomControllerFactory : DatamartControllerFactory
    {
        private readonly IDatamartClient     _datamartClient;
        private readonly IDatamartRepository _datamartRepository;

        /// <summary>
        /// Arguments are stored as given, with no null check; a null argument is later returned as
        /// null.
        /// </summary>
        public DatamartCustomControllerFactory(IDatamartClient     datamartClient,
                                               IDatamartRepository datamartRepository)
        {
            _datamartClient     = datamartClient;
            _datamartRepository = datamartRepository;
        }

        public override IDatamartClient CreateDatamartClient()
        {
            return _datamartClient;
        }

        public override IDatamartRepository CreateDatamartRepository()
        {
            return _datamartRepository;
        }
    }
}
