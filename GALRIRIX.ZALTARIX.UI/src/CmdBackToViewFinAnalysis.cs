/*
 * Navigates back to the financial analysis card from either a factor values list page or a fin
 * settings page. The analysis id comes from whichever of the two states the sender carries.
 */
using System.Windows.Input;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Вернуться к карточке фин. анализа
    /// </summary>
  public class CmdBackToViewFinAnalysis : CmdProps
  {
    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      SFactorValuesList stateValues = MainCommand.MyState<SFactorValuesList>(sender);

      SFinSettings state = MainCommand.MyState<SFinSettings>(sender);
      // Enabled when the sender's state is either of the two types.
      e.CanExecute = stateValues != null || state != null;
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      SFactorValuesList stateValues = MainCommand.MyState<SFactorValuesList>(sender);

      SFinSettings state = MainCommand.MyState<SFinSettings>(sender);
      // The factor values list wins when both resolve. Otherwise the id comes from the settings'
      // edited object, which relies on CanExecute having found one of the two states.
      var id = stateValues != null ? stateValues.FinAnalysisId : state.ObjectForEdit.FinAnalysis.Id;

      // GoPage receives its target page and arguments through Context, which is assigned before
      // Execute.
      MainCommands.GoPage.Context = new CmdGoPageContext(Navigation.FinAnalizCard, new FinAnalysisArgs(id));
      MainCommands.GoPage.Execute(null, null);
    }
  }
}
