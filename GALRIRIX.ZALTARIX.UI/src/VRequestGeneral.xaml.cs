/*
 * Code-behind for a page of the registration-request wizard. It only supplies the title and
 * returns IsCanFinish false, so the wizard cannot be finished from this page.
 */
using System.Windows;
using System.Windows.Controls;

using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VRequestGeneral.xaml
    /// </summary>
    public partial class VRequestGeneral : VDialog
    {
        public override string Title
        {
            get { return "Процедура создания запроса на регистрацию"; }
        }

        public VRequestGeneral()
        {
            InitializeComponent();
        }

        public override bool IsCanFinish { get { return false; } }
    }
}
