/*
 * Wraps another command so it can be invoked from the lookup window. Can-execute is delegated to
 * the wrapped command with the main window as target. Executing closes the sending window first,
 * then runs the wrapped command against the main window.
 */
using System.Windows;
using System.Windows.Input;

namespace GALRIRIX.UIBase
{
    public class CmdContextLookup : BaseCommand
    {
        private BaseCommand _commnad;
        public BaseCommand Command { get { return _commnad; } }

        public CmdContextLookup(BaseCommand command)
            : base("Команда в лукапе", "CmdContextLookup", typeof(WGridLookup))
        {
            _commnad = command;
        }
        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _commnad.CanExecute(e.Parameter, Application.Current.MainWindow);
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The sender is expected to be the window that raised the command; it is closed before
            // the wrapped command runs.
            Window window = sender as Window;
            window.Close();
            _commnad.Execute(e.Parameter, Application.Current.MainWindow);
        }
    }
}
