/*
 * Opens the generation options dialog for the current financial analysis at 900 by 550, then
 * refreshes the current page whatever the dialog returned.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// команда просмотра опций генерации финансового анадиза
    /// </summary>
    public class CmdViewGenerationOptions : MainCommand
    {
        public CmdViewGenerationOptions()
            : base(String.Empty, "CmdViewOptionGeneration", typeof(PFinAnaliz))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // No CanExecute override here, so this line assumes the sender has an SFinAnaliz
            // state.
            var sGenerationOptions = new SGenerationOptions(MyState<SFinAnaliz>(sender).ObjectForEdit);

            DialogStarter.Start<VGenerationOptions>(sGenerationOptions,
                new Size(900, 550));

            NavigationCommands.Refresh.Execute(null, null);
        }
    }
}
