/*
 * A user control whose code-behind only loads its XAML. Any drawing of the break-even chart,
 * including its data points, is set up in that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using DataPoint = System.Windows.Controls.DataVisualization.Charting.DataPoint;

namespace GALRIRIX.ZALTARIX.UI
{
    public partial class VBreakEven : UserControl
    {
        /// <summary>
        /// Конструктор отрисовки графика (Точки безубыточности)
        /// </summary>
        public VBreakEven()
        {
            InitializeComponent();
        }
    }
}
