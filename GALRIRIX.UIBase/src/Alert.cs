/*
 * Shows the application's modal messages: warnings, information, yes/no and OK/cancel questions,
 * each titled with AppConfig.Product. Each of these methods checks
 * TaskDialog.OSSupportsTaskDialogs and uses an Ookii task dialog when it is true, falling back to
 * a WPF MessageBox otherwise, so callers get the same boolean answer either way. Exceptions go to
 * a separate error window. Warnings of five or more lines are written to a temporary text file
 * that is then opened, instead of being shown in a dialog.
 */
using System.Drawing;
using System.IO;
using System.Windows;
using log4net;
using Ookii.Dialogs.Wpf;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Static-only helper; the private constructor below prevents instances.
    /// </summary>
    public sealed class Alert
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Alert));

        private Alert()
        {
        }

        /// <summary>
        /// Opens the error window modally over the application's main window and returns its
        /// ShowDialog result. A current Application with a MainWindow is required.
        /// </summary>
        public static bool? Error(System.Exception ex)
        {
            return new WError(ex) {Owner = Application.Current.MainWindow}.ShowDialog();
        }

        public static void Warning(Window owner, string message)
        {
            if (TaskDialog.OSSupportsTaskDialogs)
                ShowSimpleTaskDialog(owner, message, AppConfig.Product, TaskDialogIcon.Warning);
            else
                ShowMessageBox(owner, message, AppConfig.Product, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void Info(Window owner, string message)
        {
            if (TaskDialog.OSSupportsTaskDialogs)
                ShowSimpleTaskDialog(owner, message, AppConfig.Product, TaskDialogIcon.Information);
            else
                ShowMessageBox(owner, message, AppConfig.Product, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Returns true only when the user picks Yes; closing the dialog any other way counts as
        /// No.
        /// </summary>
        public static bool YesNo(Window owner, string message)
        {
            if (TaskDialog.OSSupportsTaskDialogs)
                return ShowYesNoTaskDialog(owner, message, AppConfig.Product);
            return ShowMessageBox(owner, message, AppConfig.Product, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Returns true only for OK; Cancel or any other way of closing the dialog gives false.
        /// </summary>
        public static bool OkCancel(Window owner, string message)
        {
            if (TaskDialog.OSSupportsTaskDialogs)
                return ShowOKCancelTaskDialog(owner, message, AppConfig.Product);
            return ShowMessageBox(owner, message, AppConfig.Product, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
        }

        public static void WarningLong(Window owner, string message)
        {
            // A null message shows nothing at all.
            if(message == null)
                return;
            // Lines are counted by splitting on Environment.NewLine, so on Windows bare "\n"
            // breaks are not counted. A message with four "\r\n" breaks has five parts and goes to
            // a file, while three breaks still give a warning dialog.
            if (message.Split(new[] {System.Environment.NewLine}, System.StringSplitOptions.None).Length < 5)
                Warning(owner, message);
            else
            {
                // The text goes to a path made by appending .txt to a unique temporary name. The
                // using block closes and flushes the writer before the file is handed to
                // StdFileFunctions.OpenCustomFile.
                string filename = Path.GetTempFileName() + ".txt";
                using (StreamWriter w = new StreamWriter(filename))
                {
                    w.Write(message);
                }
                StdFileFunctions.OpenCustomFile(owner, filename);
            }
        }

        public static void NotImplemented()
        {
            Info(null, "Данная функциональность еще не реализована.");
        }

        /// <summary>
        /// Uses the ownerless MessageBox.Show overload when owner is null, so calls such as
        /// Info(null, ...) still work.
        /// </summary>
        private static MessageBoxResult ShowMessageBox(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return owner != null ? MessageBox.Show(owner, message, caption, button, icon) : MessageBox.Show(message, caption, button, icon);
        }

        private static void ShowSimpleTaskDialog(Window owner, string message, string caption, TaskDialogIcon mainicon)
        {
            var taskDialog = new TaskDialog
                                 {
                                     WindowTitle = caption,
                                     MainInstruction = message,
                                     MainIcon = mainicon
                                 };
            // A single OK button; the result is not inspected because this dialog only informs.
            var okButt = new TaskDialogButton(ButtonType.Ok);
            taskDialog.Buttons.Add(okButt);

            taskDialog.ShowDialog(owner);
        }

        private static bool ShowOKCancelTaskDialog(Window owner, string message, string caption)
        {
            var taskDialog = new TaskDialog
            {
                WindowTitle = caption,
                MainInstruction = message,
                MainIcon = TaskDialogIcon.Custom,
                CustomMainIcon = GetQuestionIcon()
            };
            var okButt = new TaskDialogButton(ButtonType.Ok);
            taskDialog.Buttons.Add(okButt);
            var cancelButt = new TaskDialogButton(ButtonType.Cancel);
            taskDialog.Buttons.Add(cancelButt);

            // ShowDialog returns the button that closed the dialog, and the reference comparison
            // with okButt is true only for OK.
            return taskDialog.ShowDialog(owner) == okButt;
        }

        private static bool ShowYesNoTaskDialog(Window owner, string message, string caption)
        {
            var taskDialog = new TaskDialog
            {
                WindowTitle = caption,
                MainInstruction = message,
                MainIcon = TaskDialogIcon.Custom,
                CustomMainIcon = GetQuestionIcon()
            };
            var yesButt = new TaskDialogButton(ButtonType.Yes);
            taskDialog.Buttons.Add(yesButt);
            var noButt = new TaskDialogButton(ButtonType.No);
            taskDialog.Buttons.Add(noButt);

            return taskDialog.ShowDialog(owner) == yesButt;
        }

        /// <summary>
        /// Finds the first embedded resource of this assembly whose name contains "Question.ico"
        /// and loads it as an icon. Returns null when no such resource exists.
        /// </summary>
        private static Icon GetQuestionIcon()
        {
            Icon result = null;
            var names = new System.Collections.Generic.List<string>(typeof(Alert).Assembly.GetManifestResourceNames());
            var questionIconName = names.Find(s => s.Contains("Question.ico"));
            if (!string.IsNullOrEmpty(questionIconName))
            {
                result = new Icon(typeof(Alert).Assembly.GetManifestResourceStream(questionIconName));
            }
            return result;
        }
    }
}
