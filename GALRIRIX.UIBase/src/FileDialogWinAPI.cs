/*
 * Two FileDialogWinAPI variants that differ only in the native call that shows the dialog:
 * GetOpenFileName for opening files and GetSaveFileName for saving.
 */
using System.Windows;


namespace GALRIRIX.UIBase
{  
  public class OpenFileDialogWinAPI : FileDialogWinAPI
  {
    protected override bool ShowDialog(NativeMethods.OpenFileName ofn)
    {
      return NativeMethods.GetOpenFileName(ofn);  
    }
  }


  public class SaveFileDialogWinAPI : FileDialogWinAPI
  {
    protected override bool ShowDialog(NativeMethods.OpenFileName ofn)
    {
      return NativeMethods.GetSaveFileName(ofn);
    }
  }

}
