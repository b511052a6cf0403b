/*
 * Defines the party card page and the four commands it binds: editing general data, editing
 * addresses, editing contacts, and cloning. The page adds each static command's Binding to its own
 * CommandBindings in the constructor. Its toolbar actions are built lazily by InitActions the
 * first time Actions or ActionsOnList is read. The three edit commands wrap the card's current
 * ObjectForEdit in a fresh SPartyCard and pass it, with the party facade, to a StandardFunctions
 * editor. Cloning instead gives a copy of the party to a three-page creation wizard.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using GALRIRIX.UIKernel;

namespace GALRIRIX.ZALTARIX.UI
{
	public partial class PPartyCard
	{
		/// <summary>
		/// Static, so every card page shares one instance of each command; only their Binding
		/// objects are added per page.
		/// </summary>
		public static CmdEditPartyGeneral CmdEditGeneral = new CmdEditPartyGeneral();
		public static CmdEditPartyAddresses CmdEditAddresses = new CmdEditPartyAddresses();
		public static CmdEditPartyContacts CmdEditContacts = new CmdEditPartyContacts();
		public static CmdClonePartyCard CmdCloneParty = new CmdClonePartyCard();
		/// <summary>
		/// Stays null until InitActions runs, which also creates _actionsOnList and _actions_add.
		/// </summary>
		private IList<UIAction> _actions;
		private IList<UIAction> _actions_add;
		private IList<UIAction> _actionsOnList;
		
		/// <summary>
		/// Null when BaseState is not an SPartyCard.
		/// </summary>
		private SPartyCard MyState
		{
			get
			{
				return BaseState as SPartyCard;
			}
		}

		public override IList<UIAction> Actions
		{
			get
			{
				if (_actions == null)
					InitActions();
				// A new list is built on every read: the base actions, then _actions_add. Callers
				// can change it without affecting the fields.
				var list = new List<UIAction>();
				list.AddRange(_actions);
				list.AddRange(_actions_add);
				return list;
			}
		}

		public override IList<UIAction> ActionsOnList
		{
			get
			{
				// Same lazy trigger as Actions, but this returns the field itself. InitActions
				// leaves it empty.
				if (_actionsOnList == null)
					InitActions();
				return _actionsOnList;
			}
		}

		public PPartyCard()
		{
            this.InitializeComponent();
			// These bindings are what route the four commands' CanExecute and Executed handlers to
			// this page.
			CommandBindings.Add(CmdEditGeneral.Binding);
			CommandBindings.Add(CmdEditAddresses.Binding);
			CommandBindings.Add(CmdEditContacts.Binding);
            CommandBindings.Add(CmdCloneParty.Binding);
			_DocumentViewer.Focus();
        }

		protected override SBaseState CreateState()
		{
            // MyState and the commands below cast BaseState back to this SPartyCard type.
            return new SPartyCard();
		}

		private void InitActions()
		{
			_actions = new List<UIAction>();
			_actionsOnList = new List<UIAction>();
			// The toolbar order is the order added here: print, an EmptyAction, then clone.
			_actions.Add(new UIPrintAction("Печать карточки", new CmdPrintCard()));
            _actions.Add(new EmptyAction());
            _actions.Add(new UIAction("Клонировать…", CmdCloneParty, "ImgClone", "Создание копии контрагента"));
            _actions_add = new List<UIAction>();
		}
	}

	public class CmdEditPartyGeneral : BaseCommand
	{
		public CmdEditPartyGeneral()
			:base("Редактировать общие сведения", "CmdEditPartyGeneral", typeof(WMain))
		{
		}

		/// <summary>
		/// CanExecute is only ever set to true here. It stays at its default unless the card's
		/// state is an SPartyCard with a party loaded.
		/// </summary>
		public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			var state = (sender as PPartyCard).BaseState as SPartyCard;
			if (state != null && state.ObjectForEdit != null)
				e.CanExecute = true;
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The dialog gets its own SPartyCard, holding the card's current ObjectForEdit, plus
			// the party facade.
			StandardFunctions.EditObject<CParty, VGeneral>(new SPartyCard()
			{
				ObjectForEdit = MainCommand.MyState<SPartyCard>(sender).ObjectForEdit
			},
			Home.Instance.PartyFacade);
		}
	}

	public class CmdEditPartyAddresses : BaseCommand
	{
		public CmdEditPartyAddresses()
			:base("Редактировать адреса", "CmdEditPartyAddresses", typeof(WMain))
		{
		}

		public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			var state = (sender as PPartyCard).BaseState as SPartyCard;
			if (state != null && state.ObjectForEdit != null)
				e.CanExecute = true;
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Same pattern as the general edit, but the addresses dialog opens at a size of 800 by
			// 300.
			StandardFunctions.EditObject<CParty, VPartyAddresses>(new SPartyCard()
			{
				ObjectForEdit = MainCommand.MyState<SPartyCard>(sender).ObjectForEdit
			},
			Home.Instance.PartyFacade,
			new Size(800, 300));
		}
	}

	public class CmdEditPartyContacts : BaseCommand
	{
		public CmdEditPartyContacts()
			:base("Редактировать контактную информацию", "CmdEditPartyContacts", typeof(WMain))
		{
		}

		public override void CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Same enabling rule as the other edit commands: a party must be loaded.
			var state = (sender as PPartyCard).BaseState as SPartyCard;
			if (state != null && state.ObjectForEdit != null)
				e.CanExecute = true;
		}

		public override void Executed(object sender, ExecutedRoutedEventArgs e)
		{
            StandardFunctions.EditObject<CParty, VContacts>(new SPartyCard()
            {
                ObjectForEdit = MainCommand.MyState<SPartyCard>(sender).ObjectForEdit
            },
			Home.Instance.PartyFacade);
		}
	}

    /// <summary>
    /// Defines no CanExecute of its own, so whether it can run is left to BaseCommand.
    /// </summary>
    public class CmdClonePartyCard : BaseCommand
    {
        public CmdClonePartyCard()
            :base("Клонировать контрагента", "CmdClonePartyCard", typeof(WMain))
        {
        }

        public override void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var state = new SPartyCard();
		    var party = MainCommand.MyState<SPartyCard>(sender).ObjectForEdit;
		    // The wizard state gets the result of party.Clone(), not the card's own party
		    // instance.
		    state .ObjectForEdit = party.Clone();
		    var vGeneral = new VGeneral();
		    var vPartyAddresses = new VPartyAddresses();
		    var vContacts = new VContacts();
              // The dialogs are passed in this order, so the wizard pages run general data, then
              // addresses, then contacts. VGeneral is the page that reports IsCreator as true.
              StandardFunctions.CreateObjectWizard("Клонирование контрагента",
                new List<VDialog> { vGeneral, vPartyAddresses, vContacts },
                state,
                Home.Instance.PartyFacade);
        }
    }
}
