using System.Windows;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Окно ввода кода технической поддержки (CmdActivatingSupport).
    /// </summary>
    public partial class WActivatingSupport : Window
    {
        public WActivatingSupport()
        {
            InitializeComponent();
        }
    }
}
