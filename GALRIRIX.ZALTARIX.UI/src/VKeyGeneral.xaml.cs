/*
 * Code-behind for a page of the key-application wizard. It supplies the page title and returns
 * IsCanFinish false, so the wizard cannot be finished from this page.
 */
using System.Windows;
using System.Windows.Controls;

using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VKeyGeneral.xaml
    /// </summary>
    public partial class VKeyGeneral : VDialog
    {
        public override string Title
        {
            get { return "Процедура применения ключа регистрации"; }
        }

        public VKeyGeneral()
        {
            InitializeComponent();
        }
        private SApplyKey MyState { get { return DataContext as SApplyKey; } }
        public override bool IsCanFinish { get { return false; } }
    }
}
