using System;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GALRIRIX.UIBase;
using GALRIRIX.BLL;
using System.Collections.Generic;

namespace GALRIRIX.UIKernel
{
    #region Команды перехода

    #region Переход по разделу
    /// <summary>
    /// Переход по разделу
    /// </summary>
    public class CmdGoSection : MainCommand
    {
        public CmdGoSection()
            : base("Выбор раздела", "CmdGoSection", typeof(WMainBase))
        {
        }

        /// <summary>
        /// Opens the section at its DefaultNode; derived commands override this to pick another
        /// page.
        /// </summary>
        protected virtual void LoadPageImpl(object sender, ExecutedRoutedEventArgs e, GALRIRIX.UIBase.Section subsection)
        {
            MainView(sender).LoadPage(subsection.DefaultNode);
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The pressing control's Tag must hold a SectionAction; the section is read from it,
            // not from e.Parameter.
            SectionAction cmd = (e.OriginalSource as Control).Tag as SectionAction;

            // Возможность перейти по разделу, если известно, что он открывается, 
            // по составу лицензий и по разделу всё ещё не перешли
            e.CanExecute = !MainView(sender).IsLoading && Settings.Instance.Home.IsInit && !cmd.Section.IsCurrent;

            // Для ограниченных вариантов поставки закрываем возможность открыть страницу в кэшированном режиме
            // Если это не фикация, то в промежутке между ареной с выбором раздела 
            // и загразкой дополнительных страниц 
            // состав лицензий/вариантов поставки может измениться
            if (!string.IsNullOrEmpty(cmd.Section.ModName))
            {
                // An empty ModName means the section needs no license check, so only IsInit,
                // IsLoading and IsCurrent decide.
                e.CanExecute &= Settings.Instance.Home.ModProbe(cmd.Section.ModName);
            }
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SectionAction cmd = (e.OriginalSource as Control).Tag as SectionAction;

            // Переход возможен, если данные раздел можно открыть по составу лицензий. 
            // Перепроверяем ещё раз, потому что не выключали кэшированные страницы.
            // Так как Мод неактивен - порушения этой проверки не будет
            if (Settings.Instance.Home.ModProbe(cmd.Section.ModName))
            {
                // Reached only when ModProbe passes at the moment of the click, even if the button
                // was enabled earlier.
                LoadPageImpl(sender, e, cmd.Section);
            }
        }
    } 
    #endregion

    #region Перейти к указанной странице
    /// <summary>
    /// Перейти к указанной странице
    /// </summary>
    public class CmdGoPage : MainCommand
    {
        private CmdGoPageContext CmdGoPageContext
        {
            get
            {
                // Null when Context was set to another type or not set; Executed then fails on the
                // null.
                return Context as CmdGoPageContext;
            }
        }

        public CmdGoPage()
            : base("Выбор страницы", "CmdGoPage", typeof(WMainBase))
        {
        }

        public CmdGoPage(Node node, Arguments args)
            : this()
        {
            // Context lives on the command instance, so every Execute sees the context set last.
            this.Context = new CmdGoPageContext(node, args);
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Callers assign Context right before Execute on the shared MainCommands.GoPage
            // instance; setting it earlier lets another caller overwrite it.
            MainView(sender).LoadPage(CmdGoPageContext.Node, CmdGoPageContext.Args);
        }
    } 
    #endregion

    #region Переход к указанному узлу
    /// <summary>
    /// Переход к указанному узлу
    /// </summary>
    public class CmdGoNode : MainCommand
    {
        public CmdGoNode()
            : base("Переход к странице", "CmdGoNode", typeof(WMainBase))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            Node node = e.Parameter as Node;
            // Проверки
            e.CanExecute = node != null && Settings.Instance.Home.IsInit;

            // Для ограниченных вариантов поставки закрываем возможность открыть страницу в кэшированном режиме
            // Если это не фикация, то в промежутке между ареной с выбором раздела 
            // и загразкой дополнительных страниц 
            // состав лицензий/вариантов поставки может измениться
            if (node != null && !string.IsNullOrEmpty(node.ModName))
            {
                // Same license rule as for sections, so a page whose mod is not in the license set
                // stays disabled.
                e.CanExecute &= Settings.Instance.Home.ModProbe(node.ModName);
            }
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Node node = e.Parameter as Node;
            // Skips the reload when the node is already shown, so the page keeps its current
            // state.
            if (MainState(sender).Node != node)
                MainView(sender).LoadPage(node);
        }
    } 
    #endregion

    #region Вернуться в перечень
    /// <summary>
    /// Перейти к родительскому разделу
    /// </summary>
    public class CmdToBackList : CmdGoSection
    {
        public CmdToBackList()
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; Executed depends on the current page having been opened with
            // CardArgs.
            e.CanExecute = true;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CardArgs cardArgs = MainState(sender).Args as CardArgs;
            if (cardArgs == null)
                return;
            Guid ObjectId = cardArgs.ObjectId;
            // The card's object id goes to the section's default page, so that list can come back
            // positioned on the object just viewed.
            MainCommands.GoPage.Context = new CmdGoPageContext(MainState(sender).Section.DefaultNode, new DependProcListArgs(Guid.Empty, ObjectId));
            MainCommands.GoPage.Execute(null, null);
        }
    } 
    #endregion

    #region Переход по подразделу
    /// <summary>
    /// Переход от связанного процесса в проект от входного объекта и подраздела
    /// </summary>
    public class CmdGoProjectData<T> : CmdGoSection where T : DependProcListArgs
    {
        protected Node DataNode;
        public CmdGoProjectData() { }
        public CmdGoProjectData(Node dataNode) : this()
        {
            DataNode = dataNode;
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs the main window as sender; from any other source the command stays disabled.
            e.CanExecute = sender is WMainBase && !MainView(sender).IsLoading && Settings.Instance.Home.IsInit;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Перейти от связанного процесса в проект с показом предыдущей страницы
            T projectDataArgs;
            // An explicit argument of type T wins over both fallbacks below.
            if (e.Parameter is T)
            {
                projectDataArgs = e.Parameter as T;
            }
            else if (MainState(sender).Args is CardArgs && typeof(T).Equals(typeof(DependProcListArgs))) //есди пытаемся перейти к предыдущей странице с карточки - передаем объект карточки на предыдущую страницу
            {
                Guid ObjectId = (MainState(sender).Args as CardArgs).ObjectId;
                // Only when T is exactly DependProcListArgs and the current page is a card; T
                // needs a (Guid, Guid) constructor.
                projectDataArgs = Activator.CreateInstance(typeof(T), new object[] { Guid.Empty, ObjectId }) as T;
            }
            else
            {
                // T must have a constructor taking one Guid; otherwise CreateInstance throws
                // MissingMethodException.
                projectDataArgs = Activator.CreateInstance(typeof(T), new object[] { Guid.Empty }) as T;
            }
            
            // DataNode is null when the parameterless constructor was used, so the page to load is
            // then null.
            MainCommands.GoPage.Context = new CmdGoPageContext(DataNode, projectDataArgs);
            MainCommands.GoPage.Execute(null, null);
        }
    } 
    #endregion

    /// <summary>
    /// Перейти к карточке объекта
    /// </summary>
    public class CmdViewCard<T> : CmdProps where T : SGridBase
    {
        protected BaseCommand _cmd;
        public CmdViewCard(string name, BaseCommand cmd)
            : base(name)
        {
            _cmd = cmd;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Runs only when the current page state is of type T, so a shared gesture does nothing
            // on other pages.
            if (!IsInContext<T>(sender))
                return;

            var state = MyState<T>(sender);
            // The selected row must be a BaseObject; its Id becomes the parameter of the wrapped
            // command.
            _cmd.Execute((state.CurrentItem as BaseObject).Id, null);
        }
    }
    #endregion
    #region Команды печати

    /// <summary>
    /// Команда печати карточки
    /// </summary>
    public class CmdPrintCard : MainCommand
    {
        /// <summary>
        /// Target width for the float columns of each printed table.
        /// </summary>
        private const double MAX_TABLE_WIDTH = 643;

        public CmdPrintCard()
            : base("Печать карточки", "CmdOpenInWord", typeof(WMainBase))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var state = MainState(sender);
            var page = state.Page;
            //создаем копию документа с которым будем работать
            FlowDocument printableDocument = (page.FindName("_Document") as PrintableFlowDocument).DocumentCopyForPrint();

            Run titleMetod = new Run(page.Title);
            Style titleMetodStyle = (Style)page.FindResource("TitleDocument");
            titleMetod.Style = titleMetodStyle;
            // The page title goes first so it heads the exported document.
            printableDocument.Blocks.InsertBefore(printableDocument.Blocks.FirstBlock, new Paragraph(titleMetod));

            foreach (var table in GetTables(printableDocument))
            {
                SetColumnWidth(table);
            }

            // Written under a fresh temp name with an .rtf extension so the shell opens it with
            // the RTF handler.
            var fs = System.IO.File.Create(System.IO.Path.GetTempFileName() + ".rtf");
            TextRange range;
            range = new TextRange(printableDocument.ContentStart, printableDocument.ContentEnd);
            range.Save(fs, DataFormats.Rtf);
            // Closed before opening so the content is flushed and the file is not held open by
            // this process.
            fs.Close();

            // fs.Name stays readable after Close.
            StdFileFunctions.OpenCustomFile(Application.Current.MainWindow, fs.Name);
        }

        private void SetColumnWidth(Table table)
        {
            // Columns with absolute width keep it; only Auto and Star columns are resized.
            double usedWidth = table.Columns.Where(c => c.Width.IsAbsolute).Sum(c => c.Width.Value);
            var floatColumns = table.Columns.Where(c => c.Width.IsAuto || c.Width.IsStar);
            int countFloats = floatColumns.Count();
            //расспределяем ширину таблицы по имеющимся столбцам
            foreach (var column in floatColumns)
            {
                // When fixed columns already exceed the target, float columns keep their widths.
                if (MAX_TABLE_WIDTH >= usedWidth)
                {
                    // Example: fixed columns sum to 143 and two float columns exist, so each gets
                    // (643 - 143) / 2 = 250.
                    double eachColumnWidth = (MAX_TABLE_WIDTH - usedWidth) / countFloats;

                    if (eachColumnWidth > MAX_TABLE_WIDTH)//такое -бывает, не знаю почему
                    {
                        eachColumnWidth -= 100;//устанавливаем разумное значение
                    }
                    column.Width = new GridLength(eachColumnWidth);
                }
            }
        }

        /// <summary>
        /// Возвращает таблицы, которые необходимо распечатать данной командой
        /// </summary>
        /// <param name="document"></param>
        protected virtual IEnumerable<Table> GetTables(FlowDocument document)
        {
            // Only tables directly inside top-level Sections; tables elsewhere keep their widths.
            return document.Blocks.OfType<System.Windows.Documents.Section>().SelectMany(s => s.Blocks.OfType<Table>());
        }
    }

    /// <summary>
    ///Команда печати карточки в две колонки
    /// </summary>
    public class CmdPrintTwoColumnCard : CmdPrintCard
    {
        /// <summary>
        /// Возвращает таблицы, которые необходимо распечатать, представляя их как линейную последовательность колонок
        /// </summary>
        /// <param name="document"></param>
        protected override IEnumerable<Table> GetTables(FlowDocument document)
        {
            //получаем таблицуи и выкидываем её в секцию контента
            var first = document.Blocks.OfType<Table>().First();
            // Throws InvalidOperationException when the document has no top-level table.
            document.Blocks.Remove(first);

            foreach(var rowGroup in first.RowGroups)
            {
                foreach(var row in rowGroup.Rows)
                {
                    foreach(var cell in row.Cells)
                    {
                        // Blocks are copied out first because removing them from cell.Blocks while
                        // enumerating it would break the enumeration.
                        List<Block> cellBlocks = new List<Block>();
                        foreach(var b in cell.Blocks)
                        {
                            cellBlocks.Add(b);
                        }
                        foreach(var b in cellBlocks)
                        {
                            b.TextAlignment = TextAlignment.Left;//выравниваем по левому краю
                            cell.Blocks.Remove(b);
                            // Appended in row, then cell order, so the grid becomes one column of
                            // blocks at the end of the document.
                            document.Blocks.Add(b);
                        }
                    }
                }
            }
            // The removed table is no longer in the document, so only tables inside Sections get
            // resized.
            return base.GetTables(document);
        }
    }

    #endregion

    #region Команды выхода, входа в различных режимах работы

    #region Закрыть программу
    /// <summary>
    /// Закрыть программу
    /// </summary>
    public class CmdClose : MainCommand
    {
        public CmdClose()
            : base("Выход из программы", "CmdClose", typeof(WMainBase))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing the main window ends the session; no Tag is set here.
            Application.Current.MainWindow.Close();
        }
    } 
    #endregion

    #region Выход из программы и вход на странице авторизации

    /// <summary>
    /// Выход из программы и вход на странице авторизации
    /// </summary>
    public class CmdLogoutBase : MainCommand
    {
        public CmdLogoutBase()
            : base("Войти под другим именем", "CmdLogout", typeof(WMainBase))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Settings.Instance.Home.IsInit;
        }

        /// <summary>
        /// Возвращает тэг для работы программы, необходимый для разных состояний выхода и входа в программу
        /// </summary>
        protected virtual string Tag
        {
            get
            {
                // Read by Logout; derived commands override it to choose how the program restarts
                // after the window closes.
                return WMainBase.CMD_LOGOUT_ERROR;
            }
        }

        protected void Logout(object sender)
        {
            // Tag is set before Close so it is already on the window when it closes.
            Application.Current.MainWindow.Tag = Tag;
            Application.Current.MainWindow.Close();
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Logout(sender);
        }
    }

    /// <summary>
    /// Выход из программы и вход на странице авторизации
    /// </summary>
    public class CmdLogout : CmdLogoutBase
    {
        protected override string Tag
        {
            get
            {
                return WMainBase.CMD_LOGOUT;
            }
        }


        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Settings.Instance.Home.IsInit;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only after the user confirms; answering No leaves the session running.
            if (Alert.YesNo(Application.Current.MainWindow, "Вы уверены, что хотите войти под другим именем?"))
            {
                Logout(sender);
            }
        }
    } 
    #endregion

    #region Выход из программы и вход на странице авторизации для администратора

    /// <summary>
    /// Выход из программы и вход на странице авторизации для администратора
    /// </summary>
    public class CmdLogoutForAdmin : CmdLogout
    {
        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Offered only while the settings view is active.
            e.CanExecute = Settings.Instance.Home.IsInit && SMainBase.IsConfigView;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cleared before closing so the next login does not open in settings mode.
            SMainBase.IsConfigView = false;
            Logout(sender);
        }
    }

    #endregion

    #region Вход в настройки программы

    /// <summary>
    /// Вход в настройки программы под администраторской учетной записью
    /// </summary>
    public class CmdLoginAdmin : MainCommand
    {
        public CmdLoginAdmin()
            : base("Настройки программы", "CmdLoginAdmin", typeof(WMainBase))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Модальные диалоги могут быть открыты только в главном окне
            //Так как мы не дошли до основной страницы, а дошли только до страницы, это будет окно о авторизации
            for (int i = Application.Current.Windows.Count - 1; i > 0; i--)
            {
                Application.Current.Windows[i].Close();
            }
            // Set before the main window closes, together with the CMD_LOGINADMIN tag.
            SMainBase.IsConfigView = true;
            Application.Current.MainWindow.Tag = WMainBase.CMD_LOGINADMIN;
            Application.Current.MainWindow.Close();
        }
    } 
    #endregion

    #endregion

    #region Команды для работы в OC Windows

    /// <summary>
    /// Команда запуска калькулятора
    /// </summary>
    public class CmdCalc : BaseCommand
    {
        public CmdCalc()
            : base("Калькулятор", "CmdCalc", typeof(WMainBase))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            StdFileFunctions.OpenCustomFile(Application.Current.MainWindow, "calc.exe");
        }
    } 
    #endregion

    //отправка запроса в лицензиру на блокировку последнего входа
    //нужна, если юзер не закрыл программу корректно
    #region Команды для работы блокировки рабочего места

    /// <summary>
    /// Команда блокировки рабочего места
    /// </summary>
    public class CmdBlockingWorkplace : BaseCommand
    {
        public CmdBlockingWorkplace()
            : base("Блокировка рабочемго емста", "CmdBlockingWorkplace", typeof(WMainBase))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GALRIRIX.FA.License.LicenseOnline.Controllers.LicenseOnlinePublicController.BlockingWorkplace();
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always disabled, so a bound control stays inactive and routed execution never
            // reaches Executed.
            e.CanExecute = false;
        }
    } 
    #endregion

    #region Команды для работы с Сервисным центром

    /// <summary>
    /// Перейти к протоколу работы программы
    /// </summary>
    public class CmdLog : MainCommand
    {
        private string _productCode = string.Empty;

        public CmdLog(string productCode)
            : base("Протокол работы программы", "CmdLog", typeof(WMainBase))
        {
            _productCode = productCode;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The log file name is built from the product code given at construction.
            StdFileFunctions.OpenCustomFile(Application.Current.MainWindow, AppDataConfigStorage.GetFileNameEx(_productCode, "log"));
        }
    }

    /// <summary>
    /// Открыть проширную справку о программе
    /// </summary>
    public class CmdReadme : MainCommand
    {
        public CmdReadme()
            : base("Описание программы", "CmdReadme", typeof(WMainBase))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string BasePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Resolved against the folder of this assembly, not the current directory.
            StdFileFunctions.OpenCustomFile(Application.Current.MainWindow, System.IO.Path.Combine(BasePath, "readme.txt"));
        }
    }
    
    /// <summary>
    /// Вызвать руководство пользователя
    /// </summary>
    public class CmdHelp : MainCommand
    {
        public CmdHelp()
            : base("Руководство пользователя", "CmdHelp", typeof(WMainBase))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string BasePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            StdFileFunctions.OpenCustomFile(Application.Current.MainWindow, System.IO.Path.Combine(BasePath, @"manual\index.html"));
        }
    }

    /// <summary>
    /// Команда отправки почтового сообщения в Сервисный центр
    /// </summary>
    public class CmdSendFeedback : MainCommand
    {
        /// <summary>
        /// E-mail to
        /// </summary>
        private static string _eMail = string.Empty;

        /// <summary>
        /// Static: every new CmdSendFeedback overwrites the address for all instances.
        /// </summary>
        public static string EMail
        {
            get
            {
                return _eMail;
            }

            set
            {
                _eMail = value;

                // MailTo is rebuilt on each set so it always matches EMail.
                OnSetEMail();
            }
        }

        private static string MailTo { get; set; }

        private static void OnSetEMail()
        {
            // Example: address a and product p give "mailto:a?subject=p".
            MailTo = string.Format("mailto:{0}?subject={1}", EMail, AppConfig.Product);
        }

        public CmdSendFeedback(string email)
            : base("Обратная связь", "CmdSendFeedback", typeof(WMainBase))
        {
            EMail = email;
        }

        /// <summary>
        /// Processes the command
        /// </summary>
        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(MailTo));
                // Marked handled only when the shell accepted the link; on failure the error is
                // only logged.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                _log.Error("Невозможно отправить письмо в Сервисный центр", ex);
            }
        }
    }

    /// <summary>
    /// Команда перехода на сайт разработчиков
    /// </summary>
    public class CmdOpenWebSite : MainCommand
    {
        /// <summary>
        /// Static: the URL of the last constructed instance is used by all instances.
        /// </summary>
        public static string DefaultURL { get; set; }

        public CmdOpenWebSite(string defaultURL)
            : base("Открыть сайт разработчиков", "CmdOpenWebSite", typeof(WMainBase))
        {
            DefaultURL = defaultURL;
        }

        /// <summary>
        /// Processes the command
        /// </summary>
        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A non-string or missing parameter falls back to DefaultURL.
            string siteLink = e.Parameter as string;
            if (siteLink == null)
            {
                siteLink = DefaultURL;
            }
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(siteLink));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                _log.Error(string.Format("Невозможно открыть сайт {0}", siteLink), ex);
            }
        }
    } 
    #endregion

    #region Команды для работы с карточками объектов

    /// <summary>
    /// Команда перехода к карточке объекта.
    /// </summary>
    public class CmdGoCard : MainCommand
    {
        /// <summary>
        /// Узел, куда перейдем
        /// </summary>
        protected Node _node;

        /// <summary>
        /// Leaves _node null, so derived commands must supply the node themselves.
        /// </summary>
        public CmdGoCard()
        {
        }

        public CmdGoCard(Node node)
            : base("Перейти к карточке", "CmdGoCard", typeof(WMainBase))
        {
            _node = node;
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled for any non-null parameter, but Executed needs a boxed Guid; any other type
            // throws InvalidCastException on unboxing.
            e.CanExecute = e.Parameter != null;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GoToPage(sender, _node, (Guid)e.Parameter);
        }

        /// <summary>
        /// Перейти
        /// </summary>
        /// <param name="_objIdGoTo">Объект, карточка которого открывается</param>
        /// <param name="_nodeGoTo">От какого узла</param>
        protected void GoToPage(object sender, Node _nodeGoTo, Guid _objIdGoTo)
        {
            // CardArgs carries the object id, so the node's page opens as that object's card.
            MainView(sender).LoadPage(_nodeGoTo, new CardArgs(_objIdGoTo));
        }
    } 
    #endregion

    #region Общие команды ядра
    /// <summary>
    /// Общие экземпляры команд ядра. GoNode, GoDeptor и AddDeptor назначает главное состояние
    /// продукта (SMain.InitUIKernelCommands). Класс не статический: MainCommands продукта
    /// наследуется от него и обращается к этим командам по своему имени.
    /// </summary>
    public class MainCommands
    {
        public static CmdGoPage GoPage = new CmdGoPage();
        public static CmdClose Close = new CmdClose();
        public static CmdLogout Logout = new CmdLogout();
        public static CmdLogoutBase LogoutBase = new CmdLogoutBase();
        public static CmdLogoutForAdmin LogoutAdmin = new CmdLogoutForAdmin();
        public static CmdLoginAdmin LoginAdmin = new CmdLoginAdmin();
        public static CmdCalc Calc = new CmdCalc();

        public static CmdGoNode GoNode;
        public static CmdGoCard GoDeptor;
        public static BaseCommand AddDeptor;
    }
    #endregion
}
