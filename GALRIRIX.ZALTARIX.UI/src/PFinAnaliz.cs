/*
 * Card page for one financial analysis, whose state is an SFinAnaliz built by CreateState with the
 * page's SetWindowTitle. Commands are static fields shared by every instance of the page. The
 * constructor binds eight of them to the page, and the rest are reached through the ToolsMenu and
 * Actions lists, which are built on first read and then cached. Each Loaded event replaces
 * MasterScriptingContext.Counterparty and Statuses with empty objects; this is the same shared
 * context the list page's add command reads after its wizard. CmdGoDebtor opens the debtor card
 * for whatever id its delegate returns at the moment it is checked or run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using System.Windows.Input;
using System.Windows.Data;

namespace GALRIRIX.ZALTARIX.UI
{
    public partial class PFinAnaliz : BasePage
    {
        #region Команда перехода к предприятию

        /// <summary>
        /// Created on the first read of CmdToDebtor and reused after that, including by the tools
        /// menu.
        /// </summary>
        RoutedUICommand _CmdToDebtor;
        public RoutedUICommand CmdToDebtor
        {
            get
            {
                if (_CmdToDebtor == null)
                {
                    // The lambda reads the debtor id each time it is called, so the command
                    // follows the ObjectForEdit the state holds when it is checked or run, not
                    // when the command was created.
                    _CmdToDebtor = new CmdGoDebtor(() => MyState.ObjectForEdit.Deptor.Id);
                }

                return _CmdToDebtor;
            }
        }

        #endregion Команда перехода к предприятию

        #region Команды карточки

        /// <summary>
        /// кнопка Свойства
        /// </summary>
        public static CmdViewValues CmdViewValues = new CmdViewValues();

        /// <summary>
        /// кнопка РедактироватьФинанализ
        /// </summary>
        public static CmdEditFA CmdEditFA = new CmdEditFA();

        /// <summary>
        /// кнопка Печать
        /// </summary>
        public static CmdPrintFA CmdPrintFA = new CmdPrintFA();

        /// <summary>
        /// кнопка "Анализ сделок"
        /// </summary>
        public static CmdPrintBankrupsy CmdPrintBankrupsy = new CmdPrintBankrupsy();


        /// <summary>
        /// Редактировать вывод ф-анализа
        /// </summary>
        public static CmdEditSettings CmdEditSettings = new CmdEditSettings();

        /// <summary>
        /// Загрузить balance.xml
        /// </summary>
        public static CmdLoadBalanceFromXml CmdLoadXml = new CmdLoadBalanceFromXml();

        /// <summary>
        /// Загрузить сделки из Excel
        /// </summary>
        public static CmdImportDealsFromExcel CmdImportDealsFromExcel = new CmdImportDealsFromExcel();

        //Загрузить отчетность с инфо-ресурса ФНС Балансы
        public static CmdGetBalancesFromRosstat CmdGetBalancesFromRosstat = new CmdGetBalancesFromRosstat();

		/// <summary>
		/// Скопировать ui-элемент в буфер обмена в формате картинки
		/// </summary>
		public static CmdCopyUIEToClipboard CmdCopyChart = new CmdCopyUIEToClipboard();

		/// <summary>
		/// Перегрузка выводов анализа
		/// </summary>
		public static CmdRefreshOutputs CmdRefreshOuts = new CmdRefreshOutputs();

        /// <summary>
        /// Редактировать параметры генерации фин анализа
        /// </summary>
        public static CmdViewGenerationOptions CmdViewGenerationOptions = new CmdViewGenerationOptions();


        /// <summary>
        /// Заключение
        /// </summary>
        public static CmdShowConclusionConstructor CmdShowConclusionConstructor =
            new CmdShowConclusionConstructor();

        /// <summary>
        /// Загрузка объектов км
        /// </summary>
        public static CmdImportAmaObjects2 CmdImportAmaObjects = new CmdImportAmaObjects2();

        /// <summary>
        /// Загрузка объектов км с витрины данных
        /// </summary>
        public static CmdImportMassObjectFromDatamart CmdImportMassObjectFromDatamart = new CmdImportMassObjectFromDatamart();

        #endregion Команды карточек

        #region Свойства и переменные

        /// <summary>
        /// Stays null until the first read of Actions, when InitActions fills it; later reads
        /// return the same list.
        /// </summary>
        private IList<UIAction> _actions;

        private IEnumerable<UIAction> _ToolsMenu;

        public SFinAnaliz MyState
        {
            get
            {
                // The as-cast gives null when BaseState holds any type other than SFinAnaliz.
                return BaseState as SFinAnaliz;
            }
        }

        #endregion Свойства и переменные

        #region Конструктор

        public PFinAnaliz()
        {
            InitializeComponent();

            // Only these eight commands get page-level bindings here; the print, import and debtor
            // commands are reached through the menu entries built below.
            this.CommandBindings.Add(CmdViewValues.Binding);
            this.CommandBindings.Add(CmdEditFA.Binding);
            this.CommandBindings.Add(CmdPrintFA.Binding);
            this.CommandBindings.Add(CmdEditSettings.Binding);
            this.CommandBindings.Add(CmdCopyChart.Binding);
            this.CommandBindings.Add(CmdRefreshOuts.Binding);
            this.CommandBindings.Add(CmdViewGenerationOptions.Binding);
            this.CommandBindings.Add(CmdShowConclusionConstructor.Binding);
            Loaded += PFinAnaliz_Loaded;
        }

        /// <summary>
        /// Loaded can fire again when the page is shown again, and each time the shared
        /// counterparty and statuses are reset to empty.
        /// </summary>
        private void PFinAnaliz_Loaded(object sender, RoutedEventArgs e)
        {
            Interopt.Services.Master.MasterScriptingContext.Counterparty = 
                new FA.Interop.Services.Master.Models.CounterpartyModel();
            Interopt.Services.Master.MasterScriptingContext.Statuses = new Dictionary<string, FA.Interop.Services.Loaders.LoaderMessage>();
            // Replaces the shared static command with a fresh instance; an Actions list built
            // before this point keeps the instance it captured.
            CmdImportMassObjectFromDatamart = new CmdImportMassObjectFromDatamart();
        }

        /// <summary>
        /// Кнопка сброса выводов по коэффициентам к рекомендуемым: команда берет состояние таблицы
        /// коэффициентов из Context, затем страница обновляется.
        /// </summary>
        private void RefreshOutputs_Click(object sender, RoutedEventArgs e)
        {
            CmdRefreshOuts.Context = new CmdFAContext(MyState.FactorState);
            // Called directly with a null sender and null args, so CanExecute is not consulted
            // first.
            CmdRefreshOuts.Executed(null, null);
            NavigationCommands.Refresh.Execute(null, null);
        }
        #endregion Конструктор

        #region Выпадающий список в ToolsMenu

        public override IEnumerable<UIAction> ToolsMenu
        {
            get
            {
                if (_ToolsMenu == null)
                    InitToolsMenu();

                return _ToolsMenu;
            }
        }

        private void InitToolsMenu()
        {
            // The debtor entry reads CmdToDebtor, so building this menu also creates that command;
            // the cast requires the CmdGoDebtor instance to be a BaseCommand at run time.
            _ToolsMenu = new List<UIAction>()
            {
                new UIAction("Параметры документа", CmdEditSettings),
                new UIAction("Параметры генерации", CmdViewGenerationOptions),
                new UIAction("Свойства финанализа", CmdEditFA),
                new UIAction("Свойства предприятия", (BaseCommand)CmdToDebtor)
            };
        }

        #endregion Выпадающий список в ToolsMenu

        #region Выпадающий список "Функции"

        public override IList<UIAction> Actions
        {
            get
            {
                if (_actions == null)
                    InitActions();

                return _actions;
            }
        }

        private void InitActions()
        {
            // The order here is the order in the Functions dropdown: two print actions, an
            // EmptyAction, the Excel import, then two import groups of two commands each.
            _actions = new List<UIAction>();
            _actions.Add(new UIPrintFAAction("Открыть отчет", CmdPrintFA));
            _actions.Add(new UIPrintFAAction("Анализ сделок", CmdPrintBankrupsy));
            _actions.Add(new EmptyAction());
            _actions.Add(new UIAction("Импорт сделок из Excel", CmdImportDealsFromExcel, "ImgImport", "Должен быть установлен пакет Office не ниже 2010"));
            _actions.Add(new GroupActionWithImportIcon("Импорт балансов", new List<UIAction>
            {
                new UIAction("Импорт балансов из 1С", CmdLoadXml),
                new UIAction("Импорт балансов с ФНС", CmdGetBalancesFromRosstat)
            }));

            _actions.Add(new GroupActionWithImportIcon("Импорт объектов КМ", new List<UIAction>
            {
                new UIAction("Импорт объектов КМ из ПАУ", CmdImportAmaObjects),
                new UIAction("Импорт объектов КМ с Витрины данных", CmdImportMassObjectFromDatamart)
            }));
        }

        protected override SBaseState CreateState()
        {
            // SetWindowTitle is passed to the state as a delegate, so the state can change the
            // window title.
            return new SFinAnaliz(SetWindowTitle);
        }

        #endregion
    }

    /// <summary>
    /// Holds a delegate instead of a fixed id, so both its availability and its target card follow
    /// the current state.
    /// </summary>
    public class CmdGoDebtor : CmdGoCard
    {
        Func<Guid> _getIdOfDebtor;

        public CmdGoDebtor(Func<Guid> getIdOfDebtor)
            : base(Navigation.DeptorCard)
        {
            _getIdOfDebtor = getIdOfDebtor;
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when there is a delegate and it returns a non-empty Guid; for example,
            // a debtor whose Id is Guid.Empty leaves the command disabled.
            e.CanExecute = _getIdOfDebtor != null && _getIdOfDebtor() != Guid.Empty;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Calls the delegate again rather than reusing the value seen in CanExecute, then
            // loads the base's _node with CardArgs for that id.
            MainView(sender).LoadPage(_node, new CardArgs(_getIdOfDebtor()));
        }
    }
}
