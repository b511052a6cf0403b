/*
 * Keeps the panel's controls in step with the main window's state. Whenever the DataContext
 * changes, the panel moves its PropertyChanged subscription to the new state. Each time a page
 * finishes loading, it rebuilds the search box, tools menu and card navigation from that page. A
 * card the user picks in the list is passed back to the page, while selections made by the rebuild
 * itself are ignored.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Панель действий текущей страницы главного окна: возврат, переход по карточкам, поиск,
    /// сервисное меню и действия страницы. DataContext - состояние главного окна.
    /// </summary>
    public partial class VSubActionPanel : VBase
    {
        /// <summary>
        /// True while UpdatePanel fills the card list, so the SelectionChanged this raises is not
        /// sent back to the page as a user choice.
        /// </summary>
        private bool _updating;

        public VSubActionPanel()
        {
            InitializeComponent();
            DataContextChanged += VSubActionPanel_DataContextChanged;
        }

        private SMainBase MainState
        {
            get { return DataContext as SMainBase; }
        }

        /// <summary>
        /// Unsubscribing from the old state keeps a replaced state from updating this panel;
        /// MainState already returns the new value here.
        /// </summary>
        private void VSubActionPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldState = e.OldValue as SMainBase;
            if (oldState != null)
                oldState.PropertyChanged -= MainState_PropertyChanged;
            if (MainState != null)
                MainState.PropertyChanged += MainState_PropertyChanged;
        }

        private void MainState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SMainBase.EPAGELOADED)
                UpdatePanel(MainState.Page);
        }

        /// <summary>
        /// Поиск показывается для страниц со списком, выбор карточки - для страниц с перечнем карточек.
        /// </summary>
        private void UpdatePanel(BasePage page)
        {
            var gridState = page == null ? null : page.BaseState as SGridBase;
            // A page that is not a grid, or a grid with search turned off, hides search. The
            // search state is replaced only when there is a grid, so otherwise the hidden box
            // keeps its last state.
            _search.Visibility = gridState != null && gridState.IsSearchEnabled ? Visibility.Visible : Visibility.Collapsed;
            if (gridState != null)
                _search.State = gridState;

            _tools.Visibility = page != null && page.ToolsMenu != null ? Visibility.Visible : Visibility.Collapsed;

            _updating = true;
            _listCards.ItemsSource = page == null ? null : page.ActionsListCards;
            _listCards.SelectedItem = page == null ? null : page.CurrentActionCard;
            _updating = false;
            _listCards.Visibility = _listCards.ItemsSource != null ? Visibility.Visible : Visibility.Collapsed;
            _prevCard.Visibility = page != null && page.ActionPrevCard != null ? Visibility.Visible : Visibility.Collapsed;
            _nextCard.Visibility = page != null && page.ActionNextCard != null ? Visibility.Visible : Visibility.Collapsed;
            // The card group shows when there is a card list or a previous-card action; a
            // next-card action alone leaves it hidden.
            _cards.Visibility = _listCards.ItemsSource != null || _prevCard.Visibility == Visibility.Visible
                ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ListCards_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, which the rebuild gives when the page has no current card, is not
            // passed on.
            if (!_updating && MainState != null && MainState.Page != null && _listCards.SelectedItem != null)
                MainState.Page.ActionListCardChange(_listCards.SelectedItem);
        }
    }
}
