/*
 * Navigation window that hosts the wizard: it builds or receives an SWizard state, navigates its
 * frame to a start page built from the first page, and moves between pages. Moves come from the
 * next/previous commands, the buttons and, when the data implements IPaginate, the data object's
 * own paging events. Each frame navigation sets CurrentPage, and the resulting state changes and
 * CheckButtons keep the buttons in step. Global hotkeys are registered after the first render and
 * are removed on close along with the command subscriptions. A close is refused while the current
 * page is busy.
 */
namespace GALRIRIX.UIBase {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;

    public partial class WWizard : NavigationWindow {
        /// <summary>
        /// The metadata default is a single command object, so each WWizard that does not set its
        /// own gets a new instance in its constructor. Handlers are still removed on close.
        /// </summary>
        public readonly static DependencyProperty NextPageCommandProperty = DependencyProperty.Register("NextPageCommand", typeof(NextPageCommand), typeof(WWizard),
            new FrameworkPropertyMetadata(new NextPageCommand()));
        public NextPageCommand NextPageCommand {
            get { return this.GetValue(WWizard.NextPageCommandProperty) as NextPageCommand; }
            set { this.SetValue(WWizard.NextPageCommandProperty, value); }
        }

        public readonly static DependencyProperty PrevPageCommandProperty = DependencyProperty.Register("PrevPageCommand", typeof(PrevPageCommand), typeof(WWizard),
            new FrameworkPropertyMetadata(new PrevPageCommand()));
        public PrevPageCommand PrevPageCommand {
            get { return this.GetValue(WWizard.PrevPageCommandProperty) as PrevPageCommand; }
            set { this.SetValue(WWizard.PrevPageCommandProperty, value); }
        }

        /// <summary>
        /// Set when the page list changes. It makes the next forward step navigate to the rebuilt
        /// page rather than replay frame history, and is then cleared.
        /// </summary>
        private bool isPagesChanged;

        #region Основное состояние (наблюдаемое)

        /// <summary>
        /// Null when DataContext is not an SWizard; most members here dereference it, so
        /// CreateState must have run first.
        /// </summary>
        private SWizard MyState {
            get { return DataContext as SWizard; }
        }

        #endregion

        #region WWizard bools

        private bool CanGoPrev {
            get { return _PageFrame.CanGoBack; }
        }

        private bool CanGoNext {
            // Next is never disabled; validation happens on click in ProcessNextTransition.
            get { return true; }
        }

        private bool IsPageCanFinish {
            get { return MyState.CurrentPage != null && MyState.CurrentPage.IsCanFinish; }
        }

        private bool IsCancelOnLast {
            get { return MyState.CurrentPage != null && MyState.CurrentPage.IsCancelOnLast; }
        }

        #endregion

        #region .ctor

        /// <summary>
        /// InitializeComponent runs first so that a command set locally during it is kept.
        /// InitializePaging must come after the command assignment so it subscribes to the commands
        /// this window actually uses.
        /// </summary>
        WWizard(Size? size = null) {
            InitializeComponent();
            if (size != null) {
                Width = size.Value.Width;
                Height = size.Value.Height;
            }
            if (ReadLocalValue(NextPageCommandProperty) == DependencyProperty.UnsetValue) {
                NextPageCommand = new NextPageCommand();
            }
            if (ReadLocalValue(PrevPageCommandProperty) == DependencyProperty.UnsetValue) {
                PrevPageCommand = new PrevPageCommand();
            }
            InitializePaging();
        }

        protected override void OnContentRendered(EventArgs e) {
            
            base.OnContentRendered(e);

            // The hotkeys are tied to this window's handle and keyed by the window type;
            // RemoveGlobalKeyBindings undoes all three on close. Escape goes through Close and so
            // through WWizard_Closing.
            var windowHandle = GlobalKeyBinder.GetWindowHandle(this);

            GlobalKeyBinder.Instance.AddHotKeyOfCommand(GetType(), this.NextPageCommand, windowHandle);
            GlobalKeyBinder.Instance.AddHotKeyOfCommand(GetType(), this.PrevPageCommand, windowHandle);

            GlobalKeyBinder.Instance.AddHotKey(GetType(), new KeyGesture(Key.Escape), () => { this.Close(); }, windowHandle);

        }

        public WWizard(SWizard wizardState, object data, string finName, Size? size = null)
            : this(size) {
            // Устанавливаем содержимое для последней кнопки
            FinButton.Content = finName;
            // Order matters: SetEvents reads MyState.Pages, so the state must exist before it
            // runs.
            CreateState(wizardState, data);
            SetPagesCallback(data);
            SetEvents();
        }

        public WWizard(IEnumerable<VWizardPageWrapper> pages, object data, string finName, Size? size = null)
            : this(size) {
            // Устанавливаем содержимое для последней кнопки
            FinButton.Content = finName;
            CreateState(pages, data);
            SetPagesCallback(data);
            SetEvents();
        }

        private void SetEvents() {
            // First throws if the state holds no pages. The start page gets the first page's data
            // context, and its WizardReturn ends the dialog through OnWizardReturn.
            var firstPage = MyState.Pages.First();
            var pageDataContext = MyState.GetDataContextByDialogType(firstPage.Dialog.GetType());

            var pageFunction = new WizardStart(firstPage, pageDataContext);

            pageFunction.WizardReturn += OnWizardReturn;

            _PageFrame.Navigate(pageFunction);
            // LoadCompleted passes navigation extra data, such as the data context Next_Click
            // sends, into the new current page.
            _PageFrame.LoadCompleted += NavigationService_LoadCompleted;
            
        }
        #endregion

        #region callback

        private void InitializePaging() {
            SetNextCallback(NextPageCommand);
            SetPrevCallback(PrevPageCommand);

            CommandBindings.Add(PrevPageCommand.Binding);
            CommandBindings.Add(NextPageCommand.Binding);
        }

        private void SetNextCallback(IPaginateNextPage paginate) {
            // Removing before adding keeps a single subscription even if the same source is wired
            // twice.
            paginate.NextPage -= Next_Click;
            paginate.NextPage += Next_Click;
        }

        private void SetPrevCallback(IPaginatePrevPage paginate) {
            paginate.PrevPage -= Prev_Click;
            paginate.PrevPage += Prev_Click;
        }

        private void SetPagesCallback(object data) {
            // Lets the data object trigger page moves through the same handlers as the commands;
            // data that does not implement IPaginate is ignored.
            var paginate = data as IPaginate;
            if (paginate == null) {
                return;
            }
            SetNextCallback(paginate);
            SetPrevCallback(paginate);
        }
        #endregion

        #region Состояние

        private void CreateState(SWizard wizardState, object data) {
            DataContext = wizardState;
            MyState.WizardData = data;
            MyState.PropertyChanged += MyState_PropertyChanged;
        }

        private void CreateState(IEnumerable<VWizardPageWrapper> pages, object data) {
            DataContext = new SWizard();
            MyState.SetPages(pages);
            MyState.WizardData = data; 
            // PropertyChanged is hooked last, so nothing raised while the pages are being built
            // reaches MyState_PropertyChanged.
            MyState.PropertyChanged += MyState_PropertyChanged;
        }

        #endregion

        #region Обработчики событий на наблюдаемом состоянии

        private void MyState_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only the last-page and page-list changes refresh the buttons here; CurrentPage
            // changes are handled in PageFrame_Navigated.
            if (e.PropertyName == SWizard.EISLASTPAGECHANGED) {
                CheckButtons();
            }
            if (e.PropertyName == SWizard.EPAGESCHANGED) {
                isPagesChanged = true;
                CheckButtons();
            }
        }

        #endregion

        private void OnWizardReturn(object sender, WizardReturnEventArgs e) {
            MyState.WizardData = e.Data;
            // Setting DialogResult on a window shown with ShowDialog closes it; only a Finished
            // result maps to true.
            DialogResult = (e.Result == WizardResult.Finished);
        }

        #region Buttons click events

        private void Prev_Click(object sender, RoutedEventArgs e) {
            // A busy page blocks going back; the buttons are rechecked either way.
            if (MyState.CurrentPage.IsBusy) {
                Alert.Info(this, "На странице выполняется фоновая задача!");
            } else if (_PageFrame.CanGoBack) {
                _PageFrame.GoBack();
            }
            CheckButtons();
        }

        private void Next_Click(object sender, RoutedEventArgs e) {
            if (ProcessNextTransition()) {

                MyState.BeforeNavigate();
                // Если следующая страница уже была загружена, то грузим ее
                if (_PageFrame.CanGoForward && !isPagesChanged) {
                    _PageFrame.GoForward();
                } else {
                    // After a list change this navigates to the state's NextPage and passes its
                    // data context as extra data. The flag is cleared even when there is no next
                    // page.
                    isPagesChanged = false;
                    if (MyState.NextPage != null) {
                        _PageFrame.Navigate(MyState.NextPage, MyState.GetDataContextByDialogType(MyState.NextPage.Dialog.GetType()));
                    }
                }
            }
            CheckButtons();
        }

        private void Fin_Click(object sender, RoutedEventArgs e) {
            if (ProcessNextTransition()) {
                // Fin_Click never sets DialogResult itself; it only saves the current page after
                // the checks pass.
                MyState.CurrentPage.SaveResult();
            }
        }

        private bool ProcessNextTransition() {
            // The checks run in order: invalid fields, a busy page, then non-empty Error text, and
            // only the first failure is shown. On success SaveAfterClose runs before the caller
            // navigates or saves.
            PWizard page = MyState.CurrentPage;
            bool result = false;
            if (!page.IsValid) {
                Alert.Info(this, "На странице не заполнены или неверно заполнены поля!");
            } else if (page.IsBusy) {
                Alert.Info(this, "На странице выполняется фоновая задача!");
            } else if (page.Error.Length > 0) {
                Alert.Info(this, page.Error);
            } else {
                result = true;
                // Передаем данные с одной страницы на другую (если нужно)
                page.SaveAfterClose();
            }
            return result;
        }

        #endregion

        #region Проверка кнопок для состояний

        /// <summary>
        /// Определяем состояний кнопок проверкой на первую/последнюю страницу и сделан выбор или нет
        /// </summary>
        protected void CheckButtons() {
            // Prev shows only with more than one page and with frame history to go back to, and it
            // is disabled on one-way pages. Fin shows on the last page or on any page that allows
            // finishing early.
            PrevButton.Visibility = (MyState.Pages.Count > 1 && CanGoPrev) ? Visibility.Visible : Visibility.Collapsed;
            PrevButton.IsEnabled = MyState.CurrentPage != null && !MyState.CurrentPage.OneWay;
            NextButton.IsEnabled = CanGoNext;
            NextButton.Visibility = !MyState.IsLastPage ? Visibility.Visible : Visibility.Collapsed;
            FinButton.Visibility = (MyState.IsLastPage || IsPageCanFinish) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        private void Help_Click(object sender, RoutedEventArgs e) {
        }

        private void PageFrame_Navigated(object sender, NavigationEventArgs e) {
            // Content that is not a PWizard sets CurrentPage to null, which clears IsLastPage and
            // leaves vertical scrolling on Auto.
            MyState.CurrentPage = _PageFrame.Content as PWizard;
            _ContentScroller.VerticalScrollBarVisibility = MyState.CurrentPage == null || MyState.CurrentPage.IsScrollable
                ? ScrollBarVisibility.Auto
                : ScrollBarVisibility.Disabled;
            // Смотрим какие кнопки показать/скрыть
            CheckButtons();
        }

        private void NavigationService_LoadCompleted(object sender, NavigationEventArgs e) {
            // Only navigations that carried extra data overwrite the page's WizardData.
            if (e.ExtraData != null) {
                MyState.CurrentPage.WizardData = e.ExtraData;
            }
        }

        private void WWizard_Closing(object sender, CancelEventArgs e) {
            // A busy page cancels the close. On a NoCancel page it only warns. Otherwise it
            // cancels the background work, and on the last page it also hides Fin and relabels
            // Cancel.
            if (MyState.CurrentPage.IsBusy) {

                if (MyState.CurrentPage.NoCancel) {
                    Alert.Info(this, "На странице выполняется фоновая задача!");
                } else {
                    MyState.CurrentPage.CancelBatch();
                    if (MyState.IsLastPage) {
                        FinButton.Visibility = System.Windows.Visibility.Collapsed;
                        CancelButton.Content = "Закрыть";
                    }
                }
                e.Cancel = true;

                return;
            }
            // Hotkeys and command handlers are removed only when the close goes ahead.
            this.RemoveGlobalKeyBindings();
            if (DialogResult != null && (bool)DialogResult) {
                MyState.BeforeClose();
            }

            // Any close that reaches this point on a NoCancel page reports a true result.
            if (MyState.CurrentPage.NoCancel) {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Метод сделан для того чтоб после закрытия
        /// диалога с визардом глобальные хоткеи
        /// остались только для тех диалогов,
        /// которые все еще висят
        /// (одно из решений проблемы нескольких срабатываний обработчика
        /// при нажатии клавишы которая повешена на несколько диалогов)
        /// </summary>
        private void RemoveGlobalKeyBindings() {
            GlobalKeyBinder.Instance.Remove(GetType(), this.NextPageCommand);
            GlobalKeyBinder.Instance.Remove(GetType(), this.PrevPageCommand);
            GlobalKeyBinder.Instance.Remove(GetType(), new KeyGesture(Key.Escape));

            this.NextPageCommand.RemoveSubscriptions();
            this.PrevPageCommand.RemoveSubscriptions();
        }

        public void SetResultAndClose<T>(T obj) where T : class {
            // A null object, or data that is not IObjectForEdit<T>, leaves the window open.
            // Otherwise the object is stored and setting DialogResult closes the window.
            if (obj == null) {
                return;
            }
            var editobj = MyState.WizardData as IObjectForEdit<T>;
            if (editobj != null) {
                editobj.ObjectForEdit = obj;
                DialogResult = true;
            }
        }
    }
}
