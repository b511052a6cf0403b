/*
 * State for party grids; MyArgs returns Arguments as DependProcListArgs, or null when there are no
 * arguments or they are of another type.
 */
using log4net;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SPartiesList : SGridBase
    {
        private static ILog _log = LogManager.GetLogger(typeof(SPartiesList));

        public DependProcListArgs MyArgs
        {
            get
            {
                if (Arguments != null)
                    return Arguments as DependProcListArgs;

                return null;
            }
        }

        public SPartiesList()
        {
            _log.DebugFormat("Creating new state...");
        }
    }
}
