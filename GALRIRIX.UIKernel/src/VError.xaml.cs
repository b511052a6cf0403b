/*
 * Code-behind for an error view. It does nothing but load its XAML.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GALRIRIX.UIKernel
{
    /// <summary>
    /// Логика взаимодействия для VError.xaml
    /// </summary>
    public partial class VError : System.Windows.Controls.UserControl
    {
        public VError()
        {
            InitializeComponent();
        }
    }
}
