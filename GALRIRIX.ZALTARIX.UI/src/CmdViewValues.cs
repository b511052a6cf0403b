/*
 * Navigates from the financial-analysis page to the factor values page for one period, which is
 * passed as the command parameter.
 */
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда Данные по периоду
    /// </summary>
    public class CmdViewValues : MainCommand
    {
        public CmdViewValues()
            : base("Данные по периоду", "CmdViewValues", typeof(PFinAnaliz))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Anything other than a CPeriod, including null, is ignored; only the period Id goes
            // to the page, through GoPage.Context.
            var period = e.Parameter as CPeriod;
            if (period != null)
            {
                var navArgs = new FValuesListArgs(period.Id);

                MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FactorValues, navArgs);
                MainCommands.GoPage.Execute(null, null);
            }
        }
    }
}
