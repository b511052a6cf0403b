/*
 * Holds only the time passed to its constructor, in a private field.
 */
using System;

namespace Interop.Services.ReportScriptingContext
{
    public class ModulesHasLoadedArgs
    {
        DateTime _time;
        public ModulesHasLoadedArgs(DateTime time)
        {
            _time = time;
        }
    }
}
