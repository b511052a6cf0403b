using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A single instance per process. It filters the messages pumped on the thread that first reads
    /// Instance.
    /// </summary>
    public sealed class GlobalKeyBinder
    {
        private static GlobalKeyBinder _Instance = null;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYUP = 0x0105;
        private object oLock = new object();
        private List<GlobalKeyGesture> _KeyBindings = new List<GlobalKeyGesture>();
        private GlobalKeyBinder()
        {
            System.Windows.Interop.ComponentDispatcher.ThreadFilterMessage += PreprocessMessageHandler;
        }
        public static GlobalKeyBinder Instance
        {
            // Created on first access without locking, and the message filter is attached to the
            // thread making that access.
            get { return _Instance ?? (_Instance = new GlobalKeyBinder()); }
        }
        private void PreprocessMessageHandler(ref MSG msg, ref bool handled)
        {
            //Визуальные окна используют WM_KEYDOWN для хотката и, в зависимости от хотката может использоваться много раз
            //поэтому для Gobal Key Action используем WM_KEYUP. Даже если окно будет несколько раз создано с WindowHandle добавленным недавно
            if (msg.message != WM_KEYUP && msg.message != WM_SYSKEYUP)
                return;

            // Iterates over a copy, so an action may add or remove bindings while the loop runs.
            foreach (GlobalKeyGesture hkb in new List<GlobalKeyGesture>(_KeyBindings))
            {
                // Only the handle the message was addressed to matches. A message sent to another
                // handle, such as a hosted child window, is skipped.
                if ((int)msg.hwnd != hkb.WindowHandle)
                    continue;
                KeyGesture kg = hkb.KeyGesture;
                //wParam содержит виртуальную клавишу что заставляет нас создовать Key из коллекции VirtualKeyMap
                //Keyboard.Modifiers - для того чтобы вычислить нажатые модификаторы таких как ALT, CTRL, SHIFT
                if (kg.Key == KeyInterop.KeyFromVirtualKey((int)msg.wParam) && Keyboard.Modifiers == kg.Modifiers)
                    hkb.Invoke();
            }
        }
        /// <summary>
        /// Позволяет получить Handle окна, когда это необходимо добавить новое окно в мои хоткаты а window не предаётся
        /// </summary>
        public static IntPtr GetWindowHandle(Window window = null)
        {
            // With no window given, the application's main window is used. The handle is zero
            // until that window's handle has been created.
            WindowInteropHelper WindowInt = new WindowInteropHelper(window ?? Application.Current.MainWindow);
            return WindowInt.Handle;
        }
        /// <summary>
        /// Удалить все GlobalKeyGestury для этого OwnerType и KeyGestury Key
        /// </summary>
        /// <param name="ownerType"></param>
        /// <param name="key"></param>
        public void Remove(Type ownerType, KeyGesture key)
        {
            // Only Key is compared, and the window handle is not. Removing Ctrl+S also drops S and
            // Alt+S for this owner type on every window.
            _KeyBindings.RemoveAll(gKeyGestury => gKeyGestury.OwnerType == ownerType && key.Key == gKeyGestury.KeyGesture.Key);
        }
        /// <summary>
        /// Удалить все GlobalKeyGestury для этого OwnerType и KeyGestury RoutedCommand
        /// </summary>
        /// <param name="ownerType">Класс окна</param>
        /// <param name="command">Коллекция ссылок для RoutedCommand</param>
        public void Remove(Type ownerType, RoutedCommand command)
        {
            // Only keyboard gestures are removed. Mouse gestures are skipped.
            foreach (InputGesture ig in command.InputGestures)
            {
                KeyGesture kg = ig as KeyGesture;
                if (kg != null)
                    Remove(ownerType, kg);
            }
        }
        /// <summary>
        /// Добавить hot key и привзяать к действию при нажатии на WindowHandle окне
        /// </summary>
        public void AddHotKey(Type ownerType, KeyGesture key, Action action, IntPtr WindowHandle)
        {
            AddHotKey(ownerType, key, action, (int)WindowHandle);
        }
        /// <summary>
        /// Добавить hot key и привзяать к действию при нажатии на WindowHandle окне
        /// </summary>
        public void AddHotKey(Type ownerType, KeyGesture key, Action action, int WindowHandle)
        {
            // There is no duplicate check. Adding the same gesture twice runs its action twice per
            // key release.
            _KeyBindings.Add(new GlobalKeyGesture(ownerType, key, action, WindowHandle));
        }

        /// <summary>
        /// Добавляет горячую клавишу определённому окну указанную в команде и ассоцирует действие с этой командой определённому окну
        /// </summary>
        public void AddHotKeyOfCommand(Type ownerType, RoutedCommand command, IntPtr WindowHandle)
        {
            AddHotKeyOfCommand(ownerType, command, (int)WindowHandle);
        }
        /// <summary>
        /// Добавляет горячую клавишу определённому окну указанную в команде и ассоцирует действие с этой командой определённому окну
        /// </summary>
        public void AddHotKeyOfCommand(Type ownerType, RoutedCommand command, int WindowHandle)
        {
            foreach (InputGesture ig in command.InputGestures)
            {
                KeyGesture kg = ig as KeyGesture;
                if (kg != null)
                    AddHotKey(ownerType, kg, () => command.Execute(null, null), WindowHandle);
            }
        }
    }
}
