/*
 * Express coefficient view made of three express tables. A click on a coefficient in any of them
 * selects the matching item in the graph's factor combo box, and the shared factor-info binding
 * lets double clicks open the factor card.
 */
using System.Windows.Controls;


using GALRIRIX.BLL;
namespace GALRIRIX.ZALTARIX.UI
{
    public partial class VExpressCoeff : UserControl
    {
        public VExpressCoeff()
        {
            InitializeComponent();

            CommandBindings.Add(VAllCoeff.CmdFactorInfo.Binding);

            PlExpressTable.ECoeffClick += OnClick;
            FExpressTable.ECoeffClick += OnClick;
            DExpressTable.ECoeffClick += OnClick;
        }
        private void OnClick(ComplexFactorInfo factor)
        {
            FactorValueOutput selectedItem = null;
            // If several items hold the factor, the last match wins, and if none does, the
            // selection is cleared to null.
            foreach (FactorValueOutput item in Graph._cmbFactors.Items)
            {
                if (item.Factor == factor)
                {
                    selectedItem = item;
                }
            }
            Graph._cmbFactors.SelectedItem = selectedItem;
        }
    }
}
