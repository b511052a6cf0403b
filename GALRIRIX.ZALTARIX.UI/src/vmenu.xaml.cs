/*
 * Builds the application menu from a fixed list of static UIAction items and points each item's
 * command at the enclosing WMain window. When the control loads, the list becomes the DataContext,
 * and the bindings gathered from every action are added to _menu's CommandBindings. MenuActions
 * builds a new list on each read, and its getter calls SetCommandTarget. That method reads
 * MainView, which looks up the WMain parent and keeps it once found.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Меню приложения
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    public partial class VMenu : VBase
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public VMenu()
        {
            InitializeComponent();
            Loaded += VMenu_Loaded;

            // DeptorList is static and shared by every VMenu, so each new instance overwrites its
            // CommandParameter with Settings.Deptors.
            DeptorList.CommandParameter = Settings.Deptors;
        }

        /// <summary>
        /// These actions exist once per type, not per menu; Empty is a single object that appears
        /// in the list several times.
        /// </summary>
        static UIAction Empty = new EmptyAction();
        static UIAction DeptorList = new UIAction("Список предприятий", MainCommands.GoDeptors);
        static UIAction Exit = new UIAction("Выход", UIKernel.MainCommands.Close);
        static UIAction LoginAdmin = new UIAction("Настройки программы", UIKernel.MainCommands.LoginAdmin);
        static UIAction Calc = new UIAction("Калькулятор", UIKernel.MainCommands.Calc);
        static UIAction Log = new UIAction("Протокол работы программы", MainCommands.Log);
        static UIAction BlockingWorkplace = new UIAction("Заблокировать это рабочее место", MainCommands.BlockingWorkplace);
        static UIAction AccountData = new UIAction("Учетные данные", MainCommands.AccountData);
        static UIAction GoToDatamart = new UIAction("Переход на витрину данных", MainCommands.CmdGoToDatamart);
        static UIAction About = new UIAction("О программе", MainCommands.About);
        static UIAction SendFeedback = new UIAction("Письмо в сервисный центр", MainCommands.SendFeedback);
        static UIAction OpenNetSettings = new UIAction("Настройка интернет–соединения", MainCommands.CmdOpenNetSettings);

        /// <summary>
        /// Основное наполнение заголовка
        /// </summary>
        public IList<UIAction> MenuActions
        {
            get
            {
                // The items are listed in the order they are shown; the repeated Empty entries are
                // all the same shared object.
                var result = new List<UIAction>
                                    {
                                        DeptorList,
                                        LoginAdmin,
                                        OpenNetSettings,
                                        Empty,
                                        Calc,
                                        Empty,
                                        SendFeedback,
                                        Log,
                                        Empty,
                                        BlockingWorkplace,
                                        Empty,
                                        GoToDatamart,
                                        AccountData,
                                        Empty,
                                        About,
                                        Empty,
                                        Exit,
                                    };
                // Targets are reassigned on every read, so each access walks the whole list again.
                SetCommandTarget(result);
                return result;
            }
        }

        /// <summary>
        /// Список ассоциаций команд
        /// </summary>
        public IList<CommandBinding> ActionCommandBindings
        {
            get
            {
                var result = new List<CommandBinding>();
                // Reading MenuActions here builds a second list and sets targets again;
                // GatherBindings appends each action's bindings to the shared result.
                if (MenuActions != null)
                    foreach (UIAction action in MenuActions)
                        action.GatherBindings(result);
                return result;
            }
        }

        private WMain _MainView;
        private WMain MainView
        {
            get
            {
                // The parent is cached only after a lookup succeeds; while it is null, the search
                // is repeated on the next read.
                if (_MainView == null)
                    _MainView = this.TryFindParent<WMain>();
                return _MainView;
            }
        }

        private void VMenu_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = MenuActions;
            // ActionCommandBindings returns a List, which implements ICollection, so the cast
            // succeeds and AddRange copies every gathered binding.
            _menu.CommandBindings.AddRange(ActionCommandBindings as ICollection);
        }

        private void SetCommandTarget(IList<UIAction> actions)
        {

            foreach (UIAction action in actions)
            {
                // Empty entries get no command target.
                if(action is EmptyAction)
                    continue;


                // A group gets no target itself; recursion sets targets on its SubActions,
                // including nested groups.
                if (action is GroupAction)
                {
                    SetCommandTarget((action as GroupAction).SubActions);
                    continue;
                }

                // CommandTarget is the element the routed command is raised on, so menu commands
                // start at the main window rather than at whatever has focus.
                action.CommandTarget = MainView;
            }
        }

    }
}
