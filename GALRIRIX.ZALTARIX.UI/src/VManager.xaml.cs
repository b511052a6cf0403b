/*
 * Code-behind for the page where the user enters their name for a new manager, bound to an
 * SRequestKey state. It supplies the title and returns IsCreator true.
 */
using System.Windows;
using System.Windows.Controls;

using GALRIRIX.UIBase;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VManager.xaml
    /// </summary>
    public partial class VManager : VDialog
    {
        public override string Title
        {
            get { return "Введите ваши данные"; }
        }

        public VManager()
        {
            InitializeComponent();
        }

        public override bool IsCreator { get { return true; } }

        private SRequestKey MyState{get{return DataContext as SRequestKey;}}
    }
}
