// Stand-in for Ookii.Dialogs.Wpf (task dialogs), which is not served. It holds the members GALRIRIX.UIBase's Alert
// calls and reports that task dialogs are not supported, so Alert always takes its MessageBox path.
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Ookii.Dialogs.Wpf
{
    public enum ButtonType { Ok, Yes, No, Cancel }

    public enum TaskDialogIcon { Custom, Warning, Information }

    public class TaskDialogButton
    {
        public TaskDialogButton(ButtonType type)
        {
            ButtonType = type;
        }

        public ButtonType ButtonType { get; private set; }
    }

    public class TaskDialog
    {
        private readonly Collection<TaskDialogButton> _buttons = new Collection<TaskDialogButton>();

        /// <summary>Task dialogs are never available in this stand-in.</summary>
        public static bool OSSupportsTaskDialogs
        {
            get { return false; }
        }

        public string WindowTitle { get; set; }

        public string MainInstruction { get; set; }

        public TaskDialogIcon MainIcon { get; set; }

        public System.Drawing.Icon CustomMainIcon { get; set; }

        public Collection<TaskDialogButton> Buttons
        {
            get { return _buttons; }
        }

        public TaskDialogButton ShowDialog(Window owner)
        {
            throw new NotSupportedException("Task dialogs are not supported; check TaskDialog.OSSupportsTaskDialogs first.");
        }
    }
}
