/*
 * Extends WPF routed UI commands with overridable execute and can-execute hooks, a visibility flag
 * that raises PropertyChanged, and two events fired after the hooks. The Binding property wires
 * the private handlers into a CommandBinding. Those handlers call the virtual Executed or
 * CanExecute, then notify ExecuteChanged or CanExecuteChanged2 subscribers. CommandContext is an
 * empty class, used only as the type of the Context property.
 */
using System;
using log4net;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace GALRIRIX.UIBase
{
    public class CommandContext
    {
    }

    public class BaseCommand : RoutedUICommand, INotifyPropertyChanged
    {
        public bool IsVisible { 
            get { 
                return isVisible;
            }
            set {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        private bool isVisible = true;

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public CommandContext Context { get; set; }

        /// <summary>
        /// Each read builds a new CommandBinding, so every registration of this property adds a
        /// separate binding.
        /// </summary>
        public CommandBinding Binding { get { return new CommandBinding((ICommand)this, BaseExecuted, BaseCanExecute); } }

        protected static ILog _log = LogManager.GetLogger(typeof(BaseCommand));

        public BaseCommand()
            : base()
        {
        }

        public BaseCommand(string text, string name, Type OwnerType)
            : base(text, name, OwnerType)
        {
        }

        public BaseCommand(string text, string name, Type OwnerType, InputGestureCollection shortcuts)
            : base(text, name, OwnerType, shortcuts)
        {
        }

        private void BaseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Executed runs first, so ExecuteChanged listeners see the state after the command has
            // acted.
            Executed(sender, e);
            OnExecuteChanged();
        }

        public virtual void Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void BaseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecute(sender, e);
            // Subscribers receive the same args after CanExecute has filled them in, so they can
            // read or override the result.
            RaiseCanExecuteChanged(e);
        }

        /// <summary>
        /// By default execution is always allowed; subclasses override this to restrict it.
        /// </summary>
        public virtual void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public event EventHandler ExecuteChanged;

        private void OnExecuteChanged()
        {
            if (ExecuteChanged != null)
                ExecuteChanged(this, new EventArgs());
        }

        public event CanExecuteRoutedEventHandler CanExecuteChanged2;

        private void RaiseCanExecuteChanged(CanExecuteRoutedEventArgs e)
        {
            if (CanExecuteChanged2 != null)
                CanExecuteChanged2(this, e);
        }

        protected int _accessLevel = 3;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
