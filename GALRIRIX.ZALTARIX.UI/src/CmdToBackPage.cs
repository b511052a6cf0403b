/*
 * Navigates the frame hosting a page back to the most recent journal entry whose source contains a
 * given text. The newer entries in between are discarded.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;
using GALRIRIX.UIBase;
using System.Windows.Input;

namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Переход на последнюю используемую страницу 
  /// после операции при редактировании
  /// </summary>
  public class CmdToBackPage : ICommand
  {
    private Page _page;

    private string _toPage;

    public CmdToBackPage(Page page, string toPage)
    {
      _page = page;
      _toPage = toPage;
    }

    public bool CanExecute(object parameter)
    {
      // CanExecute is fixed at true, so the empty event accessors below never need to raise
      // CanExecuteChanged.
      return true;
    }

    public event System.EventHandler CanExecuteChanged
    {
      add { }
      remove { }
    }

    public void Execute(object parameter)
    {
      // The page must sit inside a Frame, which TryFindParent locates.
      Frame frame = WPFParentFinder.TryFindParent<Frame>(_page);
      JournalEntry jrE = frame.BackStack.OfType<JournalEntry>().First();
      // Entries with no Source are discarded as well. If no entry matches, First throws
      // InvalidOperationException once the back stack is empty. Example: with a back stack of
      // PEdit then PList and toPage "PList", PEdit is removed and GoBack lands on PList.
      while (jrE.Source == null || !jrE.Source.ToString().Contains(_toPage))
      {
        frame.RemoveBackEntry();
        jrE = frame.BackStack.OfType<JournalEntry>().First();
      }
      frame.GoBack();
    }
  }   
}
