using System;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A single registration that binds a key gesture to an action for one window handle. OwnerType
    /// is used only to find entries to remove.
    /// </summary>
    internal class GlobalKeyGesture
    {
        /// <summary>
        /// Класс основной формы, нужен для InputBuilding команд.
        /// </summary>
        public Type OwnerType { get; private set; }
        /// <summary>
        /// KeyGestur команды или кнопки
        /// </summary>
        public KeyGesture KeyGesture { get; private set; }
        /// <summary>
        /// Выполняемый метод
        /// </summary>
        public Action Action { get; private set; }
        /// <summary>
        /// Handle главного окна
        /// </summary>
        public int WindowHandle { get; private set; }
        /// <summary>
        /// The explicit IntPtr-to-int conversion throws OverflowException for a value outside the
        /// int range.
        /// </summary>
        public GlobalKeyGesture(Type ownerType, KeyGesture keyGesture, Action action, IntPtr windowHandle)
            : this(ownerType, keyGesture, action, (int)windowHandle)
        {
        }
        public GlobalKeyGesture(Type ownerType, KeyGesture keyGesture, Action action, int windowHandle)
        {
            OwnerType = ownerType;
            KeyGesture = keyGesture;
            Action = action;
            WindowHandle = windowHandle;
        }
        public void Invoke()
        {
            // A registration with a null action does nothing when its key is released.
            if (Action != null)
                Action();
        }
    }
}
