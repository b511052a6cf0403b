/*
 * Express coefficient table. A click on a coefficient raises ECoeffClick so that the parent view
 * can select it, and a double click also opens the factor card through the command shared with
 * VAllCoeff.
 */
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using GALRIRIX.BLL;
using System.Windows;

namespace GALRIRIX.ZALTARIX.UI
{
	public partial class VExpressTable : UserControl
	{
        public delegate void CoeffClick(ComplexFactorInfo factor);
        public event CoeffClick ECoeffClick;

        public VExpressTable()
		{
			this.InitializeComponent();
        }

        private void OnClick(object sender, MouseButtonEventArgs e)
        {
            var factor = ((FactorValueOutput)((Panel)sender).DataContext).Factor;

            if (e.ClickCount >= 2)
            {
                VAllCoeff.CmdFactorInfo.Execute(factor, null);
            }

            // The event is raised on every click, including double clicks, after any command has
            // been executed.
            if (ECoeffClick != null)
            {
                ECoeffClick(factor);
            }
        }
     }
}
