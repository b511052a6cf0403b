/*
 * Shows an open or save file dialog built from one of three implementations chosen by
 * FileDialogTypes: the WPF Microsoft.Win32 dialogs, the Windows Forms dialogs, or the
 * FileDialogWinAPI classes given the main window. Each public method switches on the type to a
 * private helper. The helper creates the dialog, copies the shared settings through an overloaded
 * SetProperties/SetPropertiesBase pair, and shows it modally. Open methods return null on cancel
 * or on an unhandled type, while save methods return String.Empty in those cases, so callers must
 * test each one differently.
 */
using System;

namespace GALRIRIX.UIBase
{
  /// <summary>
  /// Диалоговые окна для выбора файлов
  /// </summary>
  public class FileDialogs
  {
    /// <summary>
    /// Получить имя файла из OpenFileDialog
    /// </summary>
    /// <param name="type"></param>
    /// <param name="initdir"></param>
    /// <param name="restoredir"></param>
    /// <param name="defext"></param>
    /// <param name="title"></param>
    /// <param name="filter"></param>
    /// <returns></returns>
    public static string GetFileNameForOpen(FileDialogTypes type, string filter, string initdir, bool restoredir, string defext = null, string title = null)
    {
      // Passes multiselect as false, so the result holds at most one name; a null or empty array
      // gives null.
      string[] names = FileDialogs.GetFileNamesForOpen(type, false, filter, initdir, restoredir, defext, title);
      if (names != null && names.Length > 0)
      {
        return names[0];
      }
      return null; 
    }


    /// <summary>
    /// Получить имена файлов из OpenFileDialog
    /// </summary>
    /// <param name="type"></param>
    /// <param name="initdir"></param>
    /// <param name="restoredir"></param>
    /// <param name="defext"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    public static string[] GetFileNamesForOpen(FileDialogTypes type, string filter, string initdir, bool restoredir, string defext, string title)
    {
      // Same as the next overload with multiselect fixed to true; the caller must supply defext
      // and title because this overload has no defaults.
      return FileDialogs.GetFileNamesForOpen(type, true, filter, initdir, restoredir, defext, title);
    }


    /// <summary>
    /// The multiselect flag is only forwarded; each helper reports a single selection as a
    /// one-element array, so the return type is string[] in both modes.
    /// </summary>
    public static string[] GetFileNamesForOpen(FileDialogTypes type, bool multiselect, string filter, string initdir, bool restoredir, string defext, string title)
    {
      switch (type)
      {
        case FileDialogTypes.Win32:
          {
            return GetFileNamesForOpenWin32(multiselect, filter, initdir, restoredir, defext, title);
          }
        case FileDialogTypes.WinForms:
          {
            return GetFileNamesForOpenWinForms(multiselect, filter, initdir, restoredir, defext, title);
          }
        case FileDialogTypes.WinAPI:
          {
            return GetFileNamesForOpenWinAPI(multiselect, filter, initdir, restoredir, defext, title);
          }
      }
      // Reached only for a FileDialogTypes value not handled above; the result cannot be told
      // apart from a cancelled dialog.
      return null;  
    }


    public static string GetFileNameForSave(FileDialogTypes type, string filename, string filter, string defext, string title, string initdir, bool restdir)
    {
      switch (type)
      {
        case FileDialogTypes.Win32:
          {
            return GetFileNameForSaveWin32(filename, filter, defext, title, initdir, restdir);
          }
        case FileDialogTypes.WinForms:
          {
            return GetFileNameForSaveWinForms(filename, filter, defext, title, initdir, restdir);
          }
        case FileDialogTypes.WinAPI:
          {
            return GetFileNameForSaveWinAPI(filename, filter, defext, title, initdir, restdir);
          }
      }

      // Unlike the open methods, an unhandled type yields String.Empty rather than null, which
      // matches the save helpers' cancel result.
      return String.Empty;  
    }




    #region Windows.Win32


    /// <summary>
    /// Copies the settings shared by open and save dialogs, in the order filter, initdir,
    /// restoredir, defext, title; the save methods take these in a different order, so map
    /// arguments by name.
    /// </summary>
    private static void SetPropertiesBase(Microsoft.Win32.FileDialog dlg, string filter, string initdir, bool restoredir, string defext, string title)
    {
      dlg.Filter = filter;
      dlg.InitialDirectory = initdir; //если поле Filename заполнено, то свойство не действует
      dlg.RestoreDirectory = restoredir;
      dlg.DefaultExt = defext;
      dlg.Title = title; 
    }

    
    private static void SetProperties(Microsoft.Win32.OpenFileDialog dlg, bool multiselect, string filter, string initdir, bool restoredir, string defext, string title)
    {
      // Multiselect is set here, and the result branch reads it back after the dialog closes to
      // choose between FileName and FileNames.
      dlg.Multiselect = multiselect;
      SetPropertiesBase(dlg, filter, initdir, restoredir, defext, title);  
    }


    /// <summary>
    /// Получить имена файлов с помощью windows OpenFileDialog
    /// </summary>
    /// <param name="multiselect"></param>
    /// <param name="initdir"></param>
    /// <param name="restoredir"></param>
    /// <param name="defext"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    private static string[] GetFileNamesForOpenWin32(bool multiselect, string filter, string initdir, bool restoredir, string defext, string title)
    {
      Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
      SetProperties(dlg, multiselect, filter, initdir, restoredir, defext, title);
      // ShowDialog returns bool?, so comparing with true treats both false and null as
      // cancellation.
      if (dlg.ShowDialog() == true)
      {
        // In single-select mode, the one chosen path is wrapped in a one-element array so both
        // modes return string[].
        if (!dlg.Multiselect)
        {
          return new string[] { dlg.FileName };
        }

        return dlg.FileNames;
      }

      return null;
    }

    #endregion


    #region Windows.Forms

    /// <summary>
    /// Mirrors the WPF SetPropertiesBase for System.Windows.Forms.FileDialog, which is a separate
    /// type hierarchy, so the two sets of settings must be kept in step by hand.
    /// </summary>
    private static void SetPropertiesBase(System.Windows.Forms.FileDialog dlg, string filter, string initdir, bool restoredir, string defext, string title)
    {
      dlg.Filter = filter;
      dlg.InitialDirectory = initdir; //если поле FileName заполнено, то свойство не действует
      dlg.RestoreDirectory = restoredir;
      dlg.DefaultExt = defext;
      dlg.Title = title;
    }


    private static void SetProperties(System.Windows.Forms.OpenFileDialog dlg, bool multiselect, string filter, string initdir, bool restoredir, string defext, string title)
    {
      dlg.Multiselect = multiselect;
      SetPropertiesBase(dlg, filter, initdir, restoredir, defext, title);
    }


    /// <summary>
    /// Получить имена файлов с помощью windows OpenFileDialog
    /// </summary>
    /// <param name="multiselect"></param>
    /// <param name="initdir"></param>
    /// <param name="restoredir"></param>
    /// <param name="defext"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    private static string[] GetFileNamesForOpenWinForms(bool multiselect, string filter, string initdir, bool restoredir, string defext, string title)
    {
      System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
      SetProperties(dlg, multiselect, filter, initdir, restoredir, defext, title);
      // Only DialogResult.OK counts as a choice; Cancel or any other result returns null.
      if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        if (!dlg.Multiselect)
        {
          return new string[] { dlg.FileName };
        }

        return dlg.FileNames;
      }

      return null;
    }

    #endregion


    #region UserWin32

    /// <summary>
    /// Third copy of the shared settings, for FileDialogWinAPI; it uses the same property names so
    /// all three variants receive the same values.
    /// </summary>
    private static void SetPropertiesBase(FileDialogWinAPI dlg, string filter, string initdir, bool restoredir, string defext, string title)
    {
      dlg.Filter = filter;
      dlg.InitialDirectory = initdir; //если поле Filename заполнено, то свойство не действует
      dlg.RestoreDirectory = restoredir;
      dlg.DefaultExt = defext;
      dlg.Title = title;
    }

    private static void SetProperties(OpenFileDialogWinAPI dlg, bool multiselect, string filter, string initdir, bool restoredir, string defext, string title)
    {
      // This class names the flag MultiSelect; like the other variants, it is read back after the
      // dialog closes.
      dlg.MultiSelect = multiselect;
      SetPropertiesBase(dlg, filter, initdir, restoredir, defext, title);
    }


    /// <summary>
    /// Получить имена файлов с помощью windows OpenFileDialog
    /// </summary>
    /// <param name="multiselect"></param>
    /// <param name="initdir"></param>
    /// <param name="restoredir"></param>
    /// <param name="defext"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    private static string[] GetFileNamesForOpenWinAPI(bool multiselect, string filter, string initdir, bool restoredir, string defext, string title)
    {
      OpenFileDialogWinAPI dlg = new OpenFileDialogWinAPI();
      SetProperties(dlg, multiselect, filter, initdir, restoredir, defext, title);
      // The application's main window is handed to ShowDialog; a true result means a file was
      // chosen.
      if (dlg.ShowDialog(System.Windows.Application.Current.MainWindow))
      {
        if (!dlg.MultiSelect)
        {
          return new string[] { dlg.FileName };
        }

        return dlg.FileNames;
      }

      return null;
    }

    #endregion


    #region SaveWin32

    private static void SetProperties(Microsoft.Win32.SaveFileDialog dlg, string filename, string filter, string defext, string title, string initdir, bool restoredir)
    {
      dlg.FileName = filename;
      // Rearranges the save-style arguments (defext, title, initdir, restoredir) into the base
      // order; filename is set first, so a non-empty name is in place when InitialDirectory is
      // applied.
      SetPropertiesBase(dlg, filter, initdir, restoredir, defext, title);
    }


    private static string GetFileNameForSaveWin32(string filename, string filter, string defext, string title, string initdir, bool restdir) 
    {
      Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
      SetProperties(dlg, filename, filter, defext, title, initdir, restdir);
      // A false or null result returns String.Empty rather than null, so callers test for an empty
      // string.
      if (dlg.ShowDialog() == true)
      {
        return dlg.FileName;
      }

      return String.Empty;
    }


    #endregion 


    #region SaveFormss

    private static void SetProperties(System.Windows.Forms.SaveFileDialog dlg, string filename, string filter, string defext, string title, string initdir, bool restoredir)
    {
      dlg.FileName = filename;
      SetPropertiesBase(dlg, filter, initdir, restoredir, defext, title);
    }


    private static string GetFileNameForSaveWinForms(string filename, string filter, string defext, string title, string initdir, bool restdir)
    {
      System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
      SetProperties(dlg, filename, filter, defext, title, initdir, restdir);
      // Any result other than OK returns String.Empty, as the other save variants do.
      if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        return dlg.FileName;
      }

      return String.Empty;
    }


    #endregion


    #region Win32Api

    private static void SetProperties(SaveFileDialogWinAPI dlg, string filename, string filter, string defext, string title, string initdir, bool restoredir)
    {
      dlg.FileName = filename;
      SetPropertiesBase(dlg, filter, initdir, restoredir, defext, title);
    }


    private static string GetFileNameForSaveWinAPI(string filename, string filter, string defext, string title, string initdir, bool restdir)
    {
      SaveFileDialogWinAPI dlg = new SaveFileDialogWinAPI();
      SetProperties(dlg, filename, filter, defext, title, initdir, restdir);
      // True means the user confirmed a name; otherwise String.Empty is returned, as in the other
      // save variants.
      if (dlg.ShowDialog(System.Windows.Application.Current.MainWindow))
      {
        return dlg.FileName;
      }

      return String.Empty;
    }


    #endregion


  }
}
