/*
 * A dialog view built on VDialog whose code-behind does nothing beyond loading its XAML.
 */
using System.Windows;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика для VMeatOfCompany.xaml
    /// </summary>
    public partial class VMeatOfCompany : VDialog
    {
        public VMeatOfCompany()
            : base()
        {
            InitializeComponent();
        }
    }
}
