/*
 * Code-behind for a warning view. It does nothing but load its XAML.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GALRIRIX.UIKernel
{
    /// <summary>
    /// Логика взаимодействия для ucWarning.xaml
    /// </summary>
    public partial class UCWarning : UserControl
    {
        public UCWarning()
        {
            InitializeComponent();
        }
    }
}
