/*
 * Routed command bound to Ctrl+Right. When it executes, it raises its own NextPage event to each
 * subscriber, and CanExecute always allows it. Adding and removing handlers goes through a lock.
 * RemoveSubscriptions detaches every handler currently attached, so a closing window can drop its
 * own subscriptions.
 */
namespace GALRIRIX.UIBase {
    using System;
    using System.Windows;
    using System.Windows.Input;

    public class NextPageCommand : BaseCommand, IPaginateNextPage {
        /// <summary>
        /// Shared by all instances; it is created on the first read of KeyBindings and passed to
        /// the base constructor.
        /// </summary>
        static InputGestureCollection _KeyBindings;
        private Object oLock = new Object();

        private event RoutedEventHandler _NextPage;
        public event RoutedEventHandler NextPage {
            add {
                lock (oLock) {
                    _NextPage += value;
                }
            }
            remove {
                lock (oLock) {
                    _NextPage -= value;
                }
            }
        }

        public void RemoveSubscriptions() {

            var handler = _NextPage;
            if (handler == null)
                return;
            // Iterates a snapshot of the invocation list, so removing handlers during the loop
            // does not disturb the iteration. Each removal goes through the locked remove
            // accessor.
            var list = handler.GetInvocationList();
            foreach (var delegated in list) {
                this.NextPage -= ((Delegate)delegated) as RoutedEventHandler;
            }           
        }

        public NextPageCommand()
            : base("Следующая страница", "NextPageCommand", typeof(WWizard), KeyBindings) {
        }

        static InputGestureCollection KeyBindings {
            get {
                if (_KeyBindings == null) {
                    _KeyBindings = new InputGestureCollection();
                    _KeyBindings.Add(new KeyGesture(Key.Right, ModifierKeys.Control));
                }
                return _KeyBindings;
            }
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {
            // Raised with this command as the sender; with no subscribers, executing does nothing.
            if (_NextPage != null)
                _NextPage(this, new RoutedEventArgs());
        }

    }
}
