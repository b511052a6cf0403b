/*
 * Restores the default database location and type from settings. After DBReset, the settings
 * values are compared with BaseHome. When the path or the type differs, both are copied over,
 * settings are saved, the page is refreshed and then the host config is saved.
 */
using System.Windows.Input;
using GALRIRIX.UIBase;
using GALRIRIX.ZALTARIX.UI.Properties;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
  /// <summary>
  /// Установить параметры настроек по умолчанию
  /// </summary>
  public class CmdReset : CmdChangeDBBase
  {
    public CmdReset()
      : base("Сбросить в параметры по умолчанию", "CmdReset")
    {
    }

    public override void Executed(object sender, ExecutedRoutedEventArgs e)
    {
      state = MainState(sender);
      if (ResetDBToDefault())
      {
        Clear(sender);
      }
    }

    /// <summary>
    /// Установить параметры настроек по умолчанию
    /// </summary>
    private bool ResetDBToDefault()
    {
      Properties.Settings.Default.DBReset();
      // Equals is ordinal and case-sensitive, so a path differing only in letter case still counts
      // as a change.
      if (!BaseHome.DBPATH.Equals(Properties.Settings.Default.DBPATH) ||
          !BaseHome.DBTYPE.Equals(Properties.Settings.Default.DBTYPE))
      {
        // Both values are copied even when only one of them differs.
        BaseHome.DBPATH = Properties.Settings.Default.DBPATH;
        BaseHome.DBTYPE = Properties.Settings.Default.DBTYPE;
        ReconnectDB();
        return true;
      }
      return false;
    }
  }
}
