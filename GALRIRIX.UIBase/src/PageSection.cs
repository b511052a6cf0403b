using System.Windows;
using System.Windows.Controls;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// A part of a page that the page can hide or show by its code (Desc.Code).
    /// </summary>
    public class PageSection : UserControl
    {
        public PageSectionDesc Desc { get; set; }

        public virtual void Load()
        {
        }

        public void HideSection()
        {
            Visibility = Visibility.Collapsed;
        }

        public void ShowSection()
        {
            Visibility = Visibility.Visible;
        }
    }
}
