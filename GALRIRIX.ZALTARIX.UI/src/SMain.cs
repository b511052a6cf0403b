/*
 * Registers this application's types and commands with the shared UIKernel statics. The
 * document-generation view type is assigned on every call. All other assignments run only when the
 * kernel's stored product version differs from this application's.
 */
using GALRIRIX.UIKernel;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Краеугольный камень системы навигации AMANG.UI
    /// здесь регистрируются центральные команды приложения.
    /// </summary>
    public class SMain : SMainBase
    {
        protected override void InitUIKernelCommands()
        {
            GALRIRIX.UIKernel.StandardFunctions.VDocGenerationType = typeof(VDocGeneration);

            // The double negation means the method returns as soon as the two versions are equal.
            // Because the version is stored first, a repeated call skips the rest.
            if (!(GALRIRIX.UIKernel.Settings.PRODUCT_VERSION != Home.PRODUCT_VERSION))
                return;

            GALRIRIX.UIKernel.Settings.PRODUCT_VERSION = Home.PRODUCT_VERSION;
            GALRIRIX.UIKernel.MainCommands.GoNode = MainCommands.GoNode;
            GALRIRIX.UIKernel.Settings.Deptors = Navigation.Deptors;
            GALRIRIX.UIKernel.Navigation.Home = Navigation.PFinAnalysisList;
            VGridBase.CMD_DEFAULT_PRINT = new CmdPrintGrid();
            GALRIRIX.UIKernel.MainCommands.GoDeptor = MainCommands.GoDeptor;
            GALRIRIX.UIKernel.MainCommands.AddDeptor = PParties.CmdAddDeptor;
        }
    }
}
