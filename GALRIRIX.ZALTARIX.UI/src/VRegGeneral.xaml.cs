/*
 * Code-behind for a page of the new-manager wizard, bound to SRequestKey. It supplies the title
 * and returns IsCanFinish false, so the wizard cannot finish from this page.
 */
using System.Windows;
using System.Windows.Controls;

using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VRegGeneral.xaml
    /// </summary>
    public partial class VRegGeneral : VDialog
    {
        public override string Title
        {
            get { return "Процедура создания нового управляющего"; }
        }

        public VRegGeneral()
        {
            InitializeComponent();
        }

        public override bool IsCanFinish { get { return false; } }

        private SRequestKey MyState { get { return DataContext as SRequestKey; } }
    }
}
