/*
 * Dialog view for procedure import parameters, with a fixed title and an SProceduresLoad data
 * context.
 */
using System.Windows.Controls;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VAMAImportMass.xaml
    /// </summary>
    public partial class VAMAImportMass : VDialog
    {
        SProceduresLoad _ProceduresLoad;

        private SProceduresLoad ProceduresLoad
        {
            // Keeps DataContext once it casts to SProceduresLoad; before that, each read tries the
            // cast again.
            get { return _ProceduresLoad ?? (_ProceduresLoad = (this.DataContext as SProceduresLoad)); }
        }

        /// <summary>
        /// Заголовок диалога.
        /// </summary>
        public override string Title
        {
            get { return "Параметры импорта процедур"; }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public VAMAImportMass()
        {
            InitializeComponent();
        }
    }
}
