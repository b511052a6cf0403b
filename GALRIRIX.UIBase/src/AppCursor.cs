/*
 * Sets the mouse cursor at three scopes: the window that contains a given element, the
 * application's main window, or the whole application through Mouse.OverrideCursor. The wait and
 * arrow helpers are shorthands for the first two scopes.
 */
using System.Windows.Input;
using System.Windows;


namespace GALRIRIX.UIBase
{
  public sealed class AppCursor
  {
    /// <summary>
    /// Установить курсор для окна, содержащего элемент
    /// </summary>
    /// <param name="cursor"></param>
    public static void SetWinCursor(Cursor cursor, DependencyObject ob)
    {
      Window win = WPFParentFinder.TryFindParent<Window>(ob);
      // If no enclosing Window is found, the call does nothing.
      if (win != null)
      {
        win.Cursor = cursor;
      }            
    }

    public static void SetMainWinCursor(Cursor cursor)
    {
      // Requires Application.Current and its MainWindow to be set; neither is checked here.
      Application.Current.MainWindow.Cursor = cursor;      
    }

    public static void SetWait()
    {
      SetMainWinCursor(Cursors.Wait);        
    }

    public static void SetArrow()
    {
      SetMainWinCursor(Cursors.Arrow);      
    }

    public static void SetWaitWin(DependencyObject ob)
    {
      SetWinCursor(Cursors.Wait, ob);
    }

    public static void SetArrowWin(DependencyObject ob)
    { 
      SetWinCursor(Cursors.Arrow, ob);    
    }

    /// <summary>
    /// Устанавливаем курсор
    /// </summary>
    /// <param name="cursor"></param>
    public static void SetGlobalCursor(Cursor cursor)
    {
      // Mouse.OverrideCursor takes precedence over every element's Cursor, including those set by
      // the methods above, until it is set back to null.
      Mouse.OverrideCursor = cursor;  
    }
  }
}
