/*
 * Lets the user pick a database file named fa.data and switches the application to that file's
 * folder. The folder is kept in BaseHome.DBPATH and in the DBPATH setting. When it changes, the
 * base class saves settings, refreshes the page and saves the host config.
 */
using System;
using System.Windows.Input;
using GALRIRIX.UIBase;
using GALRIRIX.ZALTARIX.UI.Properties;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Смена пути до базы данных
  /// </summary>
  public class CmdChangeDBPath : CmdChangeDBBase
  {
    
    public CmdChangeDBPath()
      : base("Изменить путь до базы данных", "CmdChangeDBPath")
    {
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      // The open dialog starts in the user's Personal folder.
      string newDbPath = FileDialogs.GetFileNameForOpen(
      FileDialogTypes.Generation,
      "База данных (fa.data)|fa.data",
      Environment.GetFolderPath(Environment.SpecialFolder.Personal), true);
      if (!string.IsNullOrEmpty(newDbPath))
      {
        bool bRes = ChangeDB(newDbPath);
        state = MainState(sender);
        if (bRes)
        {
          Clear(sender);
        }
      }    
    }

    /// <summary>
    /// Сменить путь до базы данных
    /// </summary>
    /// Возвращает True если имя бд изменилось
    /// <param name="newdb"></param>
    private bool ChangeDB(string newdb)
    {
      // Only the folder is kept: picking C:\Data\fa.data gives C:\Data. The comparison is ordinal
      // and case-sensitive, so choosing the same folder again changes nothing and returns false.
      string dbpath = System.IO.Path.GetDirectoryName(newdb);
      if (dbpath != BaseHome.DBPATH)
      {
        // Both the live value and the setting are updated before ReconnectDB saves and refreshes.
        BaseHome.DBPATH = dbpath;
        Properties.Settings.Default.DBPATH = dbpath;
        ReconnectDB();
        return true;
      }
      return false;
    }
  }
}
