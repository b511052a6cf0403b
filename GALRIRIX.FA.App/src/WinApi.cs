using System;
using System.Runtime.InteropServices;

namespace GALRIRIX.FA.App {
  /// <summary>
  /// Функции user32, которыми App() выводит на передний план уже запущенную копию программы
  /// </summary>
  internal static class WinApi {
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
  }
}
