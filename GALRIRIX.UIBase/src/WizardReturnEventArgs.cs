/*
 * Pairs a wizard's result with a data object; both are set once by the constructor and are
 * read-only afterwards.
 */
namespace GALRIRIX.UIBase
{
    public class WizardReturnEventArgs
    {
        public object Data { get; private set; }
        public WizardResult Result { get; private set; }

        public WizardReturnEventArgs(WizardResult result, object data)
        {
            Result = result;
            Data = data;
        }
    }
}
