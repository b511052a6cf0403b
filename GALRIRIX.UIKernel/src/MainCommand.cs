using System;
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.UIBase;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.FA.License.LicenseOnline.Controllers;

namespace GALRIRIX.UIKernel
{
    // Команды режима доступа к системе 
    public class MainCommand : BaseCommand
    {
        public MainCommand()
            : base() { }

        public MainCommand(string text, string name, Type OwnerType)
            : base(text, name, OwnerType) { }

        public MainCommand(string text, string name, Type OwnerType, InputGestureCollection shortcuts)
            : base(text, name, OwnerType, shortcuts) { }

        /// <summary>
        /// Основное окно для команды
        /// </summary>
        public static WMainBase MainView(object sender)
        {
            // Walks up the visual tree when sender is a child element; null when no WMainBase
            // ancestor exists.
            return sender as WMainBase ?? WPFParentFinder.TryFindParent<WMainBase>(sender as DependencyObject);
        }

        /// <summary>
        /// Метод, который вернет состояние главного окна программы
        /// </summary>
        public static SMainBase MainState(object sender)
        {
            // Ignores sender and always reads Application.Current.MainWindow; that window must be
            // a WMainBase.
            return ((Application.Current.MainWindow as WMainBase).MainState);
        }

        /// <summary>
        /// Метод, который вернет состояние из страницы
        /// </summary>
        public static T MyState<T>(object sender) where T : SBaseState
        {
            // Null when the current page state is not a T.
            return MainState(sender).Page.BaseState as T;
        }
    }
}
