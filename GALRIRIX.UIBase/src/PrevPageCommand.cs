/*
 * Routed command bound to Ctrl+Left that, when executed, raises its PrevPage event to every
 * subscriber; CanExecute always returns true. Subscribing and unsubscribing are serialized by a
 * lock. RemoveSubscriptions walks the current handler list and unsubscribes each entry, leaving
 * the event empty.
 */
namespace GALRIRIX.UIBase {
    using System;
    using System.Windows;
    using System.Windows.Input;

    public class PrevPageCommand : BaseCommand, IPaginatePrevPage {
        /// <summary>
        /// One collection is shared across instances; it is built lazily when KeyBindings is first
        /// read by the base constructor call.
        /// </summary>
        static InputGestureCollection _KeyBindings;
        private Object oLock = new Object();

        private event RoutedEventHandler _PrevPage;
        public event RoutedEventHandler PrevPage {
            add {
                lock (oLock) {
                    _PrevPage += value;
                }
            }
            remove {
                lock (oLock) {
                    _PrevPage -= value;
                }
            }
        }

        public void RemoveSubscriptions() {

            var handler = _PrevPage;
            if (handler == null)
                return;
            // The invocation list is a copy, so the loop can unsubscribe entries through the
            // locked accessor without changing what it iterates.
            var list = handler.GetInvocationList();
            foreach (var delegated in list) {
                this.PrevPage -= ((Delegate)delegated) as RoutedEventHandler;
            }           
        }

        public PrevPageCommand()
            : base("Предыдущая страница", "PrevPageCommand", typeof(WWizard), KeyBindings) {
        }

        static InputGestureCollection KeyBindings {
            get {
                if (_KeyBindings == null) {
                    _KeyBindings = new InputGestureCollection();
                    _KeyBindings.Add(new KeyGesture(Key.Left, ModifierKeys.Control));
                }
                return _KeyBindings;
            }
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {
            // The sender is this command; if nobody subscribed, nothing happens.
            if (_PrevPage != null)
                _PrevPage(this, new RoutedEventArgs());
        }
    }
}
