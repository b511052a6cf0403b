/*
 * Regenerates the default conclusions for a financial analysis's factor periods while keeping its
 * three user-set outputs, then saves the analysis. Its only input is Context: a CmdFAContext whose
 * Params hold an SFactorState.
 */
using System.Windows;
using System.Windows.Input;
using log4net;

using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда обновления выводов
    /// </summary>
    public class CmdRefreshOutputs : MainCommand
    {
        public CmdRefreshOutputs()
            : base("Сбросить выводы по коэффициентам", "CmdRefreshOutputs", typeof(PFinSettings))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var faContext = Context as CmdFAContext;
            // Without a context or params, the command silently does nothing.
            if (faContext==null||faContext.Params==null)
            {
                return;
            }
                
            var fState = faContext.Params as SFactorState;

            //создаем и сохраняем дефолтные
            var newOut = Home.Instance.FinAnalizFacade.GenerateOutputs(fState.Periods);
            // Outputs is stored serialized. The previous three outputs are copied over the freshly
            // generated ones, so only the other generated parts are reset before saving.
            var outPrev  = FinAnalysisOutputs_Serializer.DeSerialize(fState.FinAnalysis.Outputs);
            newOut.FinAnalysisOutput1 = outPrev.FinAnalysisOutput1;
            newOut.FinAnalysisOutput2 = outPrev.FinAnalysisOutput2;
            newOut.FinAnalysisOutput3 = outPrev.FinAnalysisOutput3;


            fState.FinAnalysis.Outputs = FinAnalysisOutputs_Serializer.Serialize(newOut);
                
            //сохраняем

            Home.Instance.FinAnalizFacade.Save(fState.FinAnalysis);
                
         }
    }
}
