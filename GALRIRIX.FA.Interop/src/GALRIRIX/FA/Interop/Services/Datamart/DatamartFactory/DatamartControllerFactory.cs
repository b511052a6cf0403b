/*
 * Abstract factory whose subclasses supply the datamart client and repository that callers obtain
 * through these two methods.
 */
using GALRIRIX.FA.Interop.Services.Datamart.Interfaces;

namespace GALRIRIX.FA.Interop.Services.Datamart.DatamartFactory
{
    public abstract class DatamartControllerFactory
    {
        public abstract IDatamartClient     CreateDatamartClient();
        public abstract IDatamartRepository CreateDatamartRepository();
    }
}
