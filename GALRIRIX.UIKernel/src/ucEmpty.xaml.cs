/*
 * Defines an empty-list placeholder with a header, up to three descriptions, an icon and an
 * optional add command. These are plain properties with no change notification, so they must be
 * set before the bindings read them, for example in an object initializer.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    /// <summary>
    /// Логика взаимодействия для UCEmpty.xaml
    /// </summary>
    public partial class UCEmpty : UserControl
    {
        public string Header { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public string Icon { get; set; }

        public BaseCommand AddCommand { get; set; }
        public string AddCommandText { get; set; }
        public bool IsAddCommand { get; set; }

        public bool IsVisibleCommand { get; set; }
        /// <summary>
        /// A line is shown only when its text is non-empty.
        /// </summary>
        public bool IsVisibleDescription2 { get { return !string.IsNullOrEmpty(Description2); } }
        public bool IsVisibleDescription3 { get { return !string.IsNullOrEmpty(Description3); } }

        public UCEmpty()
        {
            InitializeComponent();
            // The command is enabled and shown by default, after the XAML has loaded.
            IsAddCommand = true;
            IsVisibleCommand = true;
        }

        /// <summary>
        /// Returns a preset placeholder for an empty list that offers MainCommands.AddDeptor.
        /// </summary>
        public static UCEmpty GetDeptorsEmpty()
        {
            return new UCEmpty()
            {
                Header = "Список предприятий пуст",
                Description = "Управляйте связями с клиентами, партнерами. Поддерживайте все контакты и информацию по ним в актуальном состоянии.",
                AddCommandText = "Добавить первое предприятие",
                AddCommand =  MainCommands.AddDeptor,
                Icon = "/GALRIRIX.UIKernel;component/Icons/deptors.png"
            };
        }
    }
}
