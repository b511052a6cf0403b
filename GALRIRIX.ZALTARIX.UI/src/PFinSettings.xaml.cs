/*
 * A page whose state is a new SFinSettings from CreateState. On construction it registers the
 * shared back-navigation command binding and gives keyboard focus to DocAU.
 */
using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    public partial class PFinSettings : BasePage
    {
        public PFinSettings()
        {
            InitializeComponent();

            CommandBindings.Add(PFinSettings.CmdBackToViewFin.Binding);
            DocAU.Focus();
        }

        protected override SBaseState CreateState()
        {
            return new SFinSettings();
        }

        public static CmdBackToViewFinAnalysis CmdBackToViewFin = new CmdBackToViewFinAnalysis();
    }
}
