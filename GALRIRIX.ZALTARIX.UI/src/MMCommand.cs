/*
 * Defines the main window's commands as static instances and gathers their WPF bindings into one
 * list for the window to register. Navigation commands decide in CanExecute whether they are
 * available and load pages in Executed. The other commands open modal dialogs owned by the
 * application's main window, start a process for a service URL, or read and write the proxy
 * settings. CommandBindings builds its list only when it is read, so the static command fields are
 * already set at that point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using GALRIRIX.FA.Interop.Services.Datamart;
using GALRIRIX.UIBase;
using GALRIRIX.ZALTARIX.UI.Main;
using GALRIRIX.UIKernel;
using GALRIRIX.BLL;

namespace GALRIRIX.ZALTARIX.UI {

    /// <summary>
    /// Opens the financial analysis list. CanExecute is overridden to report true every time, so
    /// this command stays enabled in every state.
    /// </summary>
    public class CmdGoFinAnaliz : CmdGoProjectData<DependProcListArgs> {
        public CmdGoFinAnaliz() : base(Navigation.PFinAnalysisList) { }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
    }

    /// <summary>
    /// Opens the Deptors node and keeps the base class's CanExecute logic.
    /// </summary>
    public class CmdGoDeptors : CmdGoProjectData<DependProcListArgs> {
        public CmdGoDeptors() : base(Navigation.Deptors) { }
    }

    /// <summary>
    /// Switches the main view to a section's default page. The section comes from the SectionAction
    /// stored as the Tag of the clicked element, so every source of this command must carry one.
    /// </summary>
    public class CmdGoSubSection : MainCommand {
        public CmdGoSubSection() : base("Выбор подраздела", "CmdGoSubSection", typeof(WMain)) { }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            var action = (e.OriginalSource as FrameworkElement).Tag as SectionAction;
            // The command is enabled only when the view is not loading, Home is initialised, the
            // view is not already on this section's default node, and ModProbe accepts the
            // section's module name. The check on the current node keeps the button disabled for
            // the section that is already shown.
            e.CanExecute = !MainView(sender).IsLoading && Home.Instance.IsInit && MainView(sender).MainState.Node != action.Section.DefaultNode && Home.Instance.ModProbe(action.Section.ModName);
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {
            var action = (e.OriginalSource as FrameworkElement).Tag as SectionAction;
            // The financial analysis card is not loaded directly. It goes through GoFinAnalyze
            // with Guid.Empty as the parameter, and the return keeps LoadPage from running as
            // well.
            if (action.Section.DefaultNode == Navigation.FinAnalizCard) {
                MainCommands.GoFinAnalyze.Execute(Guid.Empty, null);
                return;
            }
            MainView(sender).LoadPage(action.Section.DefaultNode);
        }
    }

    public class MainCommands : GALRIRIX.UIKernel.MainCommands {
        /// <summary>
        /// Every read builds a new list of bindings from the kernel's commands and the fields
        /// below. A command that is not in this list gets no binding from it.
        /// </summary>
        public static IList<CommandBinding> CommandBindings => GetCommandBindings(new List<BaseCommand>{ 
                                                                                GALRIRIX.UIKernel.MainCommands.GoPage, 
                                                                                GoNode, 
                                                                                GoSubSections,
                                                                                GoSection,
                                                                                GoConfig,
                                                                                CmdOpenNetSettings,
                                                                                GALRIRIX.UIKernel.MainCommands.Close, 
                                                                                GALRIRIX.UIKernel.MainCommands.Logout, 
                                                                                GALRIRIX.UIKernel.MainCommands.LogoutBase, 
                                                                                GALRIRIX.UIKernel.MainCommands.LogoutAdmin, 
                                                                                GALRIRIX.UIKernel.MainCommands.LoginAdmin, 
                                                                                GALRIRIX.UIKernel.MainCommands.Calc, 
                                                                                Log,
                                                                                About, 
                                                                                GoDeptor,
                                                                                GoFinAnalyze,
                                                                                GoDeptors,
                                                                                GenerateDocument,
                                                                                OpenWebSite,
                                                                                SendFeedback,
                                                                                BlockingWorkplace,
                                                                                CmdGoToDatamart,
                                                                                AccountData});

        public static CmdGoNode GoNode = new CmdGoNode();
        public static CmdGoSection GoSection = new CmdGoSection();
        /// <summary>
        /// This is a second CmdGoSection instance, separate from GoSection.
        /// </summary>
        public static CmdGoSection GoConfig = new CmdGoSection();
        public static CmdLog Log = new CmdLog("fa");
        public static CmdBlockingWorkplace BlockingWorkplace = new CmdBlockingWorkplace();
        public static CmdAccountData AccountData = new CmdAccountData();
        public static CmdGoToDatamart CmdGoToDatamart = new CmdGoToDatamart();
        public static CmdAbout About = new CmdAbout();
        public static CmdSendFeedback SendFeedback = new CmdSendFeedback("support@vendor.example");
        public static CmdOpenWebSite OpenWebSite = new CmdOpenWebSite("http://vendor.example");

        public static CmdGoFinAnaliz GoFinAnalyze = new CmdGoFinAnaliz();
        public static CmdGoDeptors GoDeptors = new CmdGoDeptors();
        public static CmdGoCard GoDeptor = new CmdGoCard(Navigation.DeptorCard);
        public static CmdGenDocument GenerateDocument = new CmdGenDocument();
        public static CmdGoSubSection GoSubSections = new CmdGoSubSection();
        public static CmdOpenNetSettings CmdOpenNetSettings = new CmdOpenNetSettings();

        /// <summary>
        /// Adds each command's Binding in the given order. A command listed twice adds its binding
        /// twice.
        /// </summary>
        private static IList<CommandBinding> GetCommandBindings(IList<BaseCommand> commands) {
            List<CommandBinding> bindings = new List<CommandBinding>();
            foreach (BaseCommand cmd in commands) {
                bindings.Add(cmd.Binding);
            }
            return bindings;
        }
    }

    public class CmdAbout : MainCommand {
        public CmdAbout() : base("О программе", "CmdAbout", typeof(WMain)) { }

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {
            new WAbout { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
        }
    }

    /// <summary>
    /// Opens the import service's page for the datamart. In the trial product it shows a dialog
    /// saying the service is not available and starts nothing.
    /// </summary>
    public class CmdGoToDatamart : BaseCommand {

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {
            //  В тр80.4299.8 [4. Кнопка ведущая на панель разработчика]
            //  сервис недоступен в тестовой версии
            //  вопрос2 тр80.4363.14 вопрос1 дополнительные службы
            if( Home.PROGRAM_TYPE == PRODUCT_TYPES.TRIAL) {
                new GALRIRIX.ZALTARIX.UI.Main.WServiceIsNotAvailableInTrial { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
                return;
                }
#pragma warning disable 0618
            var controller = new DatamartController();
            Process.Start( controller.ImportKMService.GetUrlToGo());
#pragma warning restore 0618 

        }

        /// <summary>
        /// Always enabled. The trial check happens in Executed, so a trial user sees the
        /// explanation dialog instead of a disabled button.
        /// </summary>
        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
    }

    public class CmdAccountData : BaseCommand {

        /// <summary>
        /// The owner type passed to the base is WMainBase, not WMain as in the other commands.
        /// </summary>
        public CmdAccountData() : base("Учетные данные", "CmdAccountData", typeof(UIKernel.WMainBase)) { }

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {
            new VAccountData { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }
    }

    /// <summary>
    /// Edits the proxy settings. GetState copies the saved settings into an SInternetConnection,
    /// the dialog edits that object as its DataContext, and only a true dialog result writes it
    /// back.
    /// </summary>
    public class CmdOpenNetSettings : MainCommand {

        public CmdOpenNetSettings() : base("Настойки интернет соединения", "CmdOpenNetSettings", typeof(WMain)) { }

        public override void Executed(object sender, ExecutedRoutedEventArgs e) {
            var window = new WInternetConnection();
            window.DataContext = GetState();
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.Icon = System.Windows.Application.Current.MainWindow.Icon;
            bool? dlResult = window.ShowDialog();
            // A false or null result leaves the settings untouched, and the edited state object is
            // dropped.
            if (dlResult.HasValue && dlResult.Value) {
                SaveInternetSettings(window.DataContext as SInternetConnection);
            }
        }

        /// <summary>
        /// Builds a new state object on every call, so edits made in a cancelled dialog never reach
        /// Properties.Settings.Default.
        /// </summary>
        public SInternetConnection GetState() {
            var state = new SInternetConnection();
            var settings = Properties.Settings.Default;
            state.UseProxy = settings.USE_PROXY;
            state.Address = settings.PROXY_ADDRESS;
            state.Port = settings.PROXY_PORT;
            state.Login = settings.PROXY_LOGIN;
            state.Password = settings.PROXY_PASSWORD;
            return state;
        }

        /// <summary>
        /// Copies all five values back, login and password included, and then calls Save so that
        /// they persist beyond the current run.
        /// </summary>
        public void SaveInternetSettings(SInternetConnection state) {
            var settings = Properties.Settings.Default;
            settings.USE_PROXY = state.UseProxy;
            settings.PROXY_ADDRESS = state.Address;
            settings.PROXY_PORT = state.Port;
            settings.PROXY_LOGIN = state.Login;
            settings.PROXY_PASSWORD = state.Password;
            settings.Save();
        }
    }
}
