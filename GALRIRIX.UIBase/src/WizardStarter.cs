/*
 * Static entry point that builds a modal WWizard owned by the application's main window, gives it
 * the caller's title and that window's icon, and returns ShowDialog's result. Callers pass plain
 * dialogs, page wrappers, or a prepared SWizard state; plain dialogs become wrappers with both
 * flags off. Overloads without a finish caption label the finish button "Применить".
 */
namespace GALRIRIX.UIBase {
    using System.Collections.Generic;
    using System.Windows;

    public sealed class WizardStarter {
        /// <summary>
        /// The private constructor means the class is used only through its static methods.
        /// </summary>
        private WizardStarter() { }

        /// <summary>
        /// Lazy; Start copies it into a List, so the dialogs are enumerated once, before the window
        /// is built.
        /// </summary>
        private static IEnumerable<VWizardPageWrapper> VDialogToVWizardPageWrapper(IEnumerable<VDialog> dialogs) {
            foreach (var page in dialogs) {
                yield return new VWizardPageWrapper(page, false);
            }
        }

        private static bool? StartWizard(string title, IEnumerable<VWizardPageWrapper> pages, object data, string finName, Size? size = null) {
            // ShowDialog blocks until the window closes; the result is the DialogResult that
            // WWizard set, or null if none was set.
            return GetWindow(title, pages, data, finName, size).ShowDialog();
        }

        private static bool? StartWizard(string title, SWizard wizardState, object data, string finName, Size? size = null) {
            return GetWindow(title, wizardState, data, finName, size).ShowDialog();
        }


        private static Window GetWindow(string title, IEnumerable<VWizardPageWrapper> pages, object data, string finName, Size? size = null) {
            // Needs Application.Current and its MainWindow to be set, because both Owner and Icon
            // are read from it.
            return new WWizard(pages, data, finName, size) {
                Owner = Application.Current.MainWindow,
                Title = title,
                Icon = Application.Current.MainWindow.Icon
            };
        }

        private static Window GetWindow(string title, SWizard wizardState, object data, string finName, Size? size = null) {
            return new WWizard(wizardState, data, finName, size) {
                Owner = Application.Current.MainWindow,
                Title = title,
                Icon = Application.Current.MainWindow.Icon
            };
        }

        public static bool? Start(string title, IEnumerable<VDialog> pages, object data, Size? size = null) {
            // Forwards to the finish-caption overload, which wraps the dialogs before showing the
            // window.
            return Start(title, pages, data, "Применить", size);
        }

        public static bool? Start(string title, SWizard wizardState, object data, Size? size = null) {
            return StartWizard(title, wizardState, data, "Применить", size);
        }

        public static bool? Start(string title, IEnumerable<VDialog> dialogs, object data, string finName, Size? size = null) {
            return StartWizard(title, new List<VWizardPageWrapper>(VDialogToVWizardPageWrapper(dialogs)), data, finName, size);
        }

        public static bool? Start(string title, IEnumerable<VWizardPageWrapper> pages, object data, string finName, Size? size = null) {
            return StartWizard(title, pages, data, finName, size);
        }
    }
}
