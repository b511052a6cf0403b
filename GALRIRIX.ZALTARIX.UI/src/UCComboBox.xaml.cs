/*
 * Code-behind for a user control that does nothing beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI {
    public partial class UCComboBox : UserControl {

        public UCComboBox() {
            InitializeComponent();
        }
    }
}
