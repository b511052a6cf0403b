/*
 * Opens the factor values list for an id supplied by a delegate. The delegate is called each time,
 * so the target follows whatever it returns at that moment.
 */
using System;
using System.Windows.Input;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Перейти к карточке оценки фактора
    /// </summary>
  public class CmdGoIdPeriod : CmdGoPage
  {
    private Guid _id;
    private Func<Guid> _GetId = null;

    public Guid ID
    {
      get { return _id; }
      set { _id = value; }
    }

    public CmdGoIdPeriod(Func<Guid> GetId)
    {
      _GetId = GetId;
    }

    public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      // Disabled while the main view is loading and when the delegate returns Guid.Empty.
      e.CanExecute = !MainCommand.MainView(sender).IsLoading && _GetId() != Guid.Empty;
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // The delegate is called again here, not reused from CanExecute.
      MainCommand.MainView(sender).LoadPage(Navigation.FactorValues, new FValuesListArgs(_GetId()));
    }      
  }
}
