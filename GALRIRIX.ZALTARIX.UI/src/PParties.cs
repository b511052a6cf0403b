/*
 * A list page for parties (counterparties) and the commands that act on it. PParties holds static
 * commands and static column and grid configurations shared by every instance and subclass. In
 * Init it hands the add, delete and properties commands to the grid, then adds print and, if
 * IsClonable, a clone action. Adding runs a three-dialog wizard and opens the new party's card.
 * Deleting writes the removed items back to the list state, cloning runs a wizard on a copy and
 * then refreshes, and viewing or card navigation go by the selected item's Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;
using GALRIRIX.ZALTARIX.UI.Reports;

namespace GALRIRIX.ZALTARIX.UI
{
    public class PParties : BaseGridPage<SPartiesList>
    {
        /// <summary>
        /// These instances are static, so every page of this type or a subclass shares the same
        /// command objects and their state.
        /// </summary>
        public static CmdAddDeptor CmdAddDeptor = new CmdAddDeptor();
        public static CmdDelParty CmdDelParty = new CmdDelParty();
        public static CmdViewParty CmdViewParty = new CmdViewParty();
        public static CmdCloneParty CmdCloneParty = new CmdCloneParty();

        protected static ColumnInfo NAME_COLUMN = new ColumnInfo("Name", "Наименование", 300);
        protected static ColumnInfo ZKPO_COLUMN = new ColumnInfo("ZKPO", "ОКПО", 90);
        protected static ColumnInfo Okved_COLUMN = new ColumnInfo("Okved", "ОКВЭД", 90);
        protected static ColumnInfo OGRN_COLUMN = new ColumnInfo("OGRN", "ОГРН", 120);
        protected static ColumnInfo INN_COLUMN = new ColumnInfo("INN", "ИНН", 120);
        protected static ColumnInfo FTYPE_COLUMN = new ColumnInfo("DeptorFinDocTypeReadable", "Тип баланса", 170);
        protected static ColumnInfo CITY_COLUMN = new ColumnInfo("RegAddressCity", "Населенный пункт", 170);
        /// <summary>
        /// Unlike the other columns, this one also carries an ascending sort direction; it feeds
        /// the city grouping below.
        /// </summary>
        protected static ColumnInfo CITY_GRP_COLUMN = new ColumnInfo("RegAddressCityFormat", "Населенный пункт", 200, ColumnTypes.Default, 0, ListSortDirection.Ascending);
        protected static ColumnInfo TYPE_COLUMN = new ColumnInfo("TypeReadable", "Тип", 150);

        /// <summary>
        /// Both lookup lists hold the same two columns, name and ZKPO, but they are separate list
        /// instances.
        /// </summary>
        private static List<ColumnInfo> LOOKUP_COLUMNS = new List<ColumnInfo> { NAME_COLUMN, ZKPO_COLUMN };
        protected static List<ColumnInfo> LOOKUP_ADDRESS_COLUMNS = new List<ColumnInfo> { NAME_COLUMN, ZKPO_COLUMN };

        internal static ConfigGrid LOOKUP_GRID = new ConfigGrid(LOOKUP_COLUMNS);
        internal static ConfigGrid LOOKUP_ADDRESS_GRID = new ConfigGrid(LOOKUP_ADDRESS_COLUMNS);

        /// <summary>
        /// Groups lookup rows by the readable type column; LOOKUP_GRP_GRID and
        /// LOOKUP_GRP_GRID_SEARCH share this one instance.
        /// </summary>
        protected static GroupInfo LOOKUP_GRP = new GroupInfo(TYPE_COLUMN, 0);

        internal static ConfigGrid LOOKUP_GRP_GRID = new ConfigGrid(LOOKUP_ADDRESS_COLUMNS, new[] { LOOKUP_GRP })
        {
            // The name is the class name plus the field name, so grids that share columns and
            // grouping still get distinct names.
            Name = typeof(PParties).Name + ".LOOKUP_GRP_GRID"
        };

        /// <summary>
        /// Same columns and grouping as LOOKUP_GRP_GRID; it differs only in the third constructor
        /// argument.
        /// </summary>
        internal static ConfigGrid LOOKUP_GRP_GRID_SEARCH = new ConfigGrid(LOOKUP_ADDRESS_COLUMNS, new[] { LOOKUP_GRP }, true)
        {
            Name = typeof(PParties).Name + ".LOOKUP_GRP_GRID_SEARCH"
        };

        protected static GroupInfo LOOKUP_CITY_GRP = new GroupInfo(CITY_GRP_COLUMN, 0);

        internal static ConfigGrid LOOKUP_CITY_GRP_GRID = new ConfigGrid(LOOKUP_ADDRESS_COLUMNS, new[] { LOOKUP_CITY_GRP })
        {
            Name = typeof(PParties).Name + ".LOOKUP_CITY_GRP_GRID"
        };

        public override string SearchPlaceholder
        {
            get { return "Поиск предприятия"; }
        }

        /// <summary>
        /// Subclasses may pick another card command; PDeptors overrides this and returns the same
        /// GoDeptor command.
        /// </summary>
        protected virtual CmdGoCard CmdCard
        {
            get
            {
                return MainCommands.GoDeptor;
            }
        }

        /// <summary>
        /// Read only in Init, where it decides whether the separator and the clone action are
        /// added.
        /// </summary>
        protected virtual bool IsClonable
        {
            get { return true; }
        }

        /// <summary>
        /// Each read clears and refills the list from _gridActions, so the result always mirrors
        /// the current grid actions. Changes a caller makes to the returned list are lost on the
        /// next read.
        /// </summary>
        public override IList<UIAction> Actions
        {
            get
            {
                if (_actions == null)
                    _actions = new List<UIAction>();

                _actions.Clear();
                _actions.AddRange(_gridActions);

                return _actions;
            }
        }

        protected override void Init(VGridBase grid)
        {
            // Handed to the grid before base.Init captures its actions.
            grid.AddCommand = CmdAddDeptor;
            grid.DelCommand = CmdDelParty;
            grid.PropsCommand = CmdViewParty;
            base.Init(grid);

            // Binding the clone command on the page lets its CanExecute and Executed run for this
            // page; the clone action added below raises it.
            CommandBindings.Add(CmdCloneParty.Binding);

            grid.InsertCmdPrint();

            // When cloning is allowed, an EmptyAction is appended, followed by the clone action,
            // which uses the ImgClone image key.
            if (IsClonable)
            {
                grid.Actions.Add(new EmptyAction());
                grid.Actions.Add(new UIAction("Клонировать…", CmdCloneParty, "ImgClone", "Создание копии контрагента"));
            }
        }
    }

    /// <summary>
    /// Keeps the card command passed in by the subclass, so the party just created can be opened
    /// once the wizard ends.
    /// </summary>
    public abstract class CmdAddPartyBase : CmdAdd
    {
        protected CmdGoCard _cmdCard;

        public CmdAddPartyBase(CmdGoCard cmd) : base(" Новое предприятие")
        {
            _cmdCard = cmd;
        }

        /// <summary>
        /// Each call builds a fresh wizard state and three dialogs (general, addresses, contacts)
        /// and creates a CParty through PartyFacade in a 1050×600 window. The resulting id is
        /// stored in CreatedId.
        /// </summary>
        protected virtual void CreatePartyWizard(string title)
        {
            var state = new SPartyWizard();

            var dialogs = new List<VDialog>();
            dialogs.Add(new ExtGeneral());
            dialogs.Add(new VPartyAddresses());
            dialogs.Add(new VContacts());

            CreatedId = StandardFunctions.CreateObjectWizard<CParty>(title, dialogs, state, Home.Instance.PartyFacade, new Size(1050, 600));

            // An empty Guid means no party was created, so no card is opened.
            if (CreatedId != Guid.Empty)
                _cmdCard.Execute(CreatedId, null);
        }
    }

    public class CmdAddDeptor : CmdAddPartyBase
    {
        /// <summary>
        /// Passes GoDeptor as the card command, so a newly created party opens in the deptor card.
        /// </summary>
        public CmdAddDeptor() : base(MainCommands.GoDeptor)
        {
            Text = "Добавить предприятие…";
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CreatePartyWizard("Мастер создания предприятия");
        }
    }

    public class CmdDelParty : CmdDelete
    {
        public CmdDelParty() : base("Удалить")
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var state = MyState<SPartiesList>(sender);
            // Enabled only when the list state exists and at least one row is selected.
            e.CanExecute = state != null && state.SelectedItems != null && state.SelectedItems.Count > 0;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Does nothing when the sender is not within an SPartiesList context.
            if (IsInContext<SPartiesList>(sender))
            {
                var state = MyState<SPartiesList>(sender);
                // The result is cast to List<object>, so the call must return that type or null,
                // or the cast throws.
                state.DeletedItems = (List<object>)StandardFunctions.DeleteObjects<CParty>("Вы действительно хотите удалить выделенных контрагентов?", state.SelectedItems, Home.Instance.PartyFacade);
            }
        }
    }

    public class CmdCloneParty : MainCommand
    {
        public CmdCloneParty() : base("Клонировать контрагента", "CmdCloneParty", typeof(WMain))
        {
        }

        public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var state = MyState<SPartiesList>(sender);
            // Enabled only with exactly one row selected, because Executed works on CurrentItem.
            e.CanExecute = state != null && state.SelectedItems != null && state.SelectedItems.Count == 1;
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var party = MyState<SPartiesList>(sender).CurrentItem as CParty;

            var card = new SPartyCard();
            // The wizard edits the object returned by Clone(), not the selected item itself.
            card.ObjectForEdit = party.Clone();

            // Uses VGeneral where the add wizard uses ExtGeneral, and passes no size; the returned
            // id is not used.
            StandardFunctions.CreateObjectWizard<CParty>("Клонирование контрагента",
                new List<VDialog> { new VGeneral(), new VPartyAddresses(), new VContacts() },
                card, Home.Instance.PartyFacade, null);

            // Runs whether or not the wizard created anything; with a null target, WPF routes the
            // command to the element that has keyboard focus.
            NavigationCommands.Refresh.Execute(null, null);
        }
    }

    public class CmdViewParty : CmdProps
    {
        public CmdViewParty() : base("Карточка")
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsInContext<SPartiesList>(sender))
            {
                var state = MyState<SPartiesList>(sender);
                // Always goes through GoDeptor, whatever CmdCard a subclass returns.
                MainCommands.GoDeptor.Execute((state.CurrentItem as BaseObject).Id, null);
            }
        }
    }

    public class CmdGoPartyCard : CmdGoCard
    {
        public CmdGoPartyCard()
        {
        }

        public CmdGoPartyCard(Node node) : base(node)
        {
        }

        /// <summary>
        /// Starts from the node given to the constructor, and switches to DeptorCard when the id
        /// resolves to a CParty. e.Parameter must be a boxed Guid or the unboxing throws.
        /// </summary>
        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var node = _node;
            var id = (Guid)e.Parameter;

            if (Home.Instance.PartyFacade.GetById<CParty>(id) != null)
                node = Navigation.DeptorCard;

            GoToPage(sender, node, id);
        }
    }
}
