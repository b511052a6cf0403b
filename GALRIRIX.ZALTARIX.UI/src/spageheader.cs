using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Состояние заголовка страницы
    /// </summary>
    public class SPageHeader : SBaseState
    {
        /// <summary>
        /// Состояние текущей страницы
        /// </summary>
        public SBaseState BaseState { get; set; }

        /// <summary>
        /// Текущая страница
        /// </summary>
        public BasePage BasePage { get; set; }

        /// <summary>
        /// Обновление состояния по странице
        /// </summary>
        public void UpdateState(BasePage page)
        {
            // A null page leaves the previous header content unchanged.
            if (page != null)
            {
                BaseState = page.BaseState;
                BasePage = page;
                PropertiesChanged();
            }
        }

        private void PropertiesChanged()
        {
            // Both properties are raised together so the title binding refreshes after the page
            // changes.
            OnPropertyChanged(new[] { "BaseState", "BasePage" });
        }
    }
}
