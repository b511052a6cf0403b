/*
 * Holds the support-key text entered in a window and exposes one lazily created command that
 * applies it. The command reads Key through a lambda when it runs, and on success it closes the
 * window passed to the constructor.
 */
using System.Windows.Input;

using GALRIRIX.BLL;
using GALRIRIX.UIKernel;
using GALRIRIX.UIBase;
using System.Windows;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SActivatingSupport : SBaseState
    {
        private string _Key = string.Empty;
        private Window _window;

        public SActivatingSupport(Window window)
        {
            _window = window;
        }

        private void CloseWindow()
        {
            _window.Close();
        }

        private ICommand _CmdActivating;

        public ICommand CmdActivating
        {
            get
            {
                // Created on first access and reused afterwards, so every binding gets the same
                // command instance.
                return _CmdActivating ?? (_CmdActivating = GetCmdActivating());
            }
        }

        private ICommand GetCmdActivating()
        {
            return new CmdActivatingSupportKey(() => Key, CloseWindow);
        }

        public string Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }
    }
}
