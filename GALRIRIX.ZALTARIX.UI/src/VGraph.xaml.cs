using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Логика взаимодействия для VGraph.xaml
    /// </summary>
    public partial class VGraph
    {
        ///<summary>
        ///Конструктор.
        ///</summary>
        public VGraph()
        {
            InitializeComponent();
            // Registers the chart copy command's binding on this view so that the command can be
            // executed from within the chart.
            CommandBindings.Add(PFinAnaliz.CmdCopyChart.Binding);
        }

        /// <summary>
        /// Отключить контекстное меню графика.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chart_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button release as handled stops the chart from opening its context
            // menu.
            e.Handled = true;
        }
    }
}
