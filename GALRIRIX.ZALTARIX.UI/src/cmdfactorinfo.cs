/*
 * Opens the factor card page for a factor that was clicked or chosen. The parameter may be the
 * factor itself or a displayed factor value wrapping it, and the financial analysis id comes from
 * the sender's data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    public class CmdFactorInfo : CmdProps
    {
        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both parameter kinds are accepted because callers pass either a bare factor or a
            // list item holding one.
            e.CanExecute = e.Parameter is ComplexFactorInfo || e.Parameter is FactorValueOutput;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var par = e.Parameter as ComplexFactorInfo ?? (e.Parameter as FactorValueOutput).Factor;
            SFactorState vm = (SFactorState)((FrameworkElement)sender).DataContext;
            MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FactorCard, new FactorArgs(par, vm.FinAnalysis.Id));//Ид будет браться из текущего значения фин.анализа
            // The page change happens only when this GoPage call runs after its Context has been
            // set above.
            MainCommands.GoPage.Execute(null, null);
        }
    }
}
