/*
 * List of all coefficients. A single click on a coefficient selects it in the graph's factor combo
 * box, and a double click also opens its factor card through the shared static CmdFactorInfo
 * command, which VExpressCoeff and VExpressTable also use. The mouse wheel is handled by hand: the
 * enclosing ScrollViewer is found once and cached, then scrolled by the wheel delta.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;


using GALRIRIX.BLL;
using log4net;
using System.Windows;
using System.Windows.Threading;
using GALRIRIX.UIBase;
namespace GALRIRIX.ZALTARIX.UI
{
    public partial class VAllCoeff : UserControl
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(VAllCoeff));

        public VAllCoeff()
        {
            InitializeComponent();

            CommandBindings.Add(CmdFactorInfo.Binding);
        }
        public static CmdFactorInfo CmdFactorInfo = new CmdFactorInfo();
        private void OnClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            FactorValueOutput par = (FactorValueOutput)((Border)sender).DataContext;
            Graph._cmbFactors.SelectedItem = par;

            if (mouseButtonEventArgs.ClickCount >= 2)
            {
                // ClickCount reaches 2 on a double click. By then the first click has already made
                // the selection above.
                CmdFactorInfo.Execute(par.Factor, null);
            }
        }

        //двигаем колесиком мыши
        private ScrollViewer _ScrollViewer;
        private ScrollViewer ScrollViewer
        {
            get
            {
                // Looks up the ancestor ScrollViewer on first use and caches it. If none is found,
                // null is stored, so the lookup is repeated on later calls.
                return _ScrollViewer ?? (_ScrollViewer = lvAllCoeff.TryFindParent<ScrollViewer>());
            }
        }
        private void ListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //Решили пробелему так: Вычитали от scrolloffset (фактического смещения скролинга) прилетевшее от движения мыши число
            if (ScrollViewer == null)
                return;
            // Delta is positive when the wheel turns away from the user, so subtracting it scrolls
            // up. An offset of 300 with a delta of 120 becomes 180.
            ScrollToVerticalOffset(ScrollViewer.VerticalOffset - e.Delta);
        }
        private void ScrollToVerticalOffset(double offset)
        {
            if (ScrollViewer == null)
                return;
            try
            {
                // Invoke runs the scroll synchronously on the viewer's dispatcher thread at Normal
                // priority.
                ScrollViewer.Dispatcher.Invoke(new Action(() =>
                {
                    ScrollViewer.ScrollToVerticalOffset((double)offset);
                }), DispatcherPriority.Normal);
            }            
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }
    }
}
