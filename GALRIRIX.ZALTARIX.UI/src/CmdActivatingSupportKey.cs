/*
 * Submits the support key, read through a supplied delegate, to Home.Instance.ApplySupportKey. On
 * success it shows an info alert, closes the owning window through the second delegate and
 * executes the Refresh navigation command; on failure it only shows a warning.
 */
using System;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using System.Windows;

namespace GALRIRIX.ZALTARIX.UI
{
    public class CmdActivatingSupportKey : ICommand
    {
        /// <summary>
        /// Called inside Execute, not in the constructor, so the key is whatever the user has
        /// entered at the moment the command runs.
        /// </summary>
        private Func<string> _getKey;
        private Action _closeWindow;

        public CmdActivatingSupportKey(Func<string> getKey, Action closeWindow)
        {
            _getKey = getKey;
            _closeWindow = closeWindow;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handlers are discarded, so the command never signals a change and CanExecute stays true.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            if (Home.Instance.ApplySupportKey(_getKey()))
            {
                Alert.Info(null, "Код активирован!");
                _closeWindow();
                NavigationCommands.Refresh.Execute(null, null);
            }
            else
            {
                Alert.Warning(null, "Неверный код активации!");
            }
        }
    }
}
