/*
 * Declares ShowProgressForm with an empty body, so calling it has no effect.
 */
using log4net;
using GALRIRIX.BLL.Domain.Services.CFinAnalysis.Services;

namespace GALRIRIX.BLL.Domain.Services.Master
{
    public class FaCreationProcess
    {
        public void ShowProgressForm()
        {
           
        }
    }
}
