using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Извиняюсь, но ничего другого мне в голову не пришло. Как для случаев стандартного поведения вывода меню в definition
    /// так и вывода в панели составленные вручную
    /// </summary>
    public class SearchPopup : Popup
    {
        protected override void OnOpened(EventArgs e)
        {
            Window FindParent = WPFParentFinder.TryFindParent<Window>(this);
            if (FindParent != null)
            {
                var delta = 0d;
                // Tag holds an extra vertical offset in pixels, parsed with the current culture.
                // An empty or unparsable Tag leaves delta at 0.
                double.TryParse(Convert.ToString(this.Tag), out delta);
                MaxHeight = FindParent.ActualHeight - delta - 35;
                // Example: ActualHeight 800 and Tag "100" give MaxHeight 665. With Top 300 and a
                // work area of 1040, the overflow is 25, so MaxHeight becomes 640.
                if (FindParent.Top + MaxHeight + delta > SystemParameters.WorkArea.Height)
                    MaxHeight = MaxHeight - (FindParent.Top + MaxHeight + delta - SystemParameters.WorkArea.Height);
                // 40% of the window width, e.g. 1000 gives 400.
                this.Width = FindParent.ActualWidth * 0.4;
            }
            base.OnOpened(e);
        }
    }
}
