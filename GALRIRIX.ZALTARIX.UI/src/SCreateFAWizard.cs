/*
 * Drives the wizard that creates a financial analysis around a shared SCreateFA state. Pages start
 * as the debtor-selection and analysis-properties pages, with the enterprise-information page in
 * front when no party exists yet. Before each navigation, the wizard inserts or hides that page
 * according to ActionDebtor and copies client-side counterparty data into the debtor. On close,
 * the debtor is saved and UpdateSName runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
	public class SCreateFAWizard : SWizard
	{
		private SCreateFA _state;

		public SCreateFAWizard(SCreateFA state)
		{
			_state = state;

			// With no saved parties there is nothing to select, so the state is forced to create a
			// new debtor.
			if (!HasDebtors)
			{
				_state.ActionDebtor = FActionDebtor.CreateNew;
			}

			Pages = new List<PWizard>();

			Pages.AddRange(DefaultDialogs.Select(dialog => GetPage(dialog)));

			SetOrder();
		}

		#region Dialogs
		/// <summary>
		/// Each read builds a new view instance, so a page added later gets its own dialog.
		/// </summary>
		private VDialog GeneralDialog
		{
			get
			{
				return new VGeneralForWizard();
			}
		}
		private VDialog DebtorsDialog
		{
			get
			{
				return new VDebtorsForWizard();
			}
		}
		private VDialog CreateFADialog
		{
			get
			{
				return new VCreateFAForWizard();
			}
		}
		private IEnumerable<VDialog> DefaultDialogs
		{
			get
			{

                if (!this.HasDebtors)
                {
                    yield return GeneralDialog;
                }

                yield return DebtorsDialog;

                yield return CreateFADialog;
			}
		}
		#endregion

		private bool HasDebtors
		{
			get
			{
				return ((BaseHome)Home.Instance).PartyFacade.GetAll().Count > 0;
			}
		}

		/// <summary>
		/// Replaces the state's debtor with a fresh CParty using the first balance option, which
		/// must exist or First() throws. Every request for the general page's context does this.
		/// </summary>
		private SPartyCard GetDebtorDataContext(SCreateFA defaultContext)
		{
            var result = new SPartyCard();

            defaultContext.Deptor = result.ObjectForEdit = new CParty
            {
                BalanceOption = ((BaseHome)Home.Instance).BalanceOptionsFacade.GetAll().First()
            };
            
            return result;
		}
        private PWizard GetPage(VDialog dialog)
		{
			return new PWizard(dialog, this);
		}

		#region Work with pages
		private bool EqualPageDialogWithDialogType(PWizard page, Type dialogType)
		{
			return dialogType.IsInstanceOfType(page.Dialog);
		}
		private bool CurrentPageEqual(Type dialogType)
		{
			return EqualPageDialogWithDialogType(CurrentPage, dialogType);
		}
		private int GetPagePosition(PWizard page)
		{
			return Pages.IndexOf(page);
		}
		private int GetCurrentPagePosition()
		{
			return GetPagePosition(CurrentPage);
		}
		#endregion

		#region private methods for work with Debtor

		private CParty UpdateDebtorByClientSide(CParty debtor)
		{
            var watcher = Interopt.Services.Master.MasterScriptingContext.Counterparty;

            debtor.Name = watcher.Name;
            debtor.INN = watcher.Inn;
            debtor.OGRN = watcher.Ogrn;
            debtor.Okved = watcher.Okved;
            debtor.ZKPO = watcher.Okpo;
            // EmployeesCount must be an integer string, or int.Parse throws.
            debtor.NumberOfEmployees = int.Parse(watcher.EmployeesCount);
            debtor.BalanceOption = ((BaseHome) Home.Instance).BalanceOptionsFacade.GetByName(watcher.BalanceType);

            return debtor;
		}
        private void SaveDebtor(CParty debtor)
		{
			((BaseHome)Home.Instance).PartyFacade.Save(debtor);
		}
		#endregion

		#region [Wizard extensions]
		private void CheckCreateNewDebtor()
		{
			// On the selection page with CreateNew chosen, the general page is inserted right
			// after the current one. Choosing SelectExist hides it.
			if (CurrentPageEqual(typeof(VDebtorsForWizard)) && _state.ActionDebtor == FActionDebtor.CreateNew)
			{
                AddPage(GeneralDialog, GetCurrentPagePosition() + 1);
				
			}
			else if (_state.ActionDebtor == FActionDebtor.SelectExist)
			{
                HidePage(typeof(VGeneralForWizard));
			}
		}
		private void CheckNeedPages()
		{
			CheckCreateNewDebtor();
		}
		private void ChangeFields()
		{
			if (CurrentPageEqual(typeof(VGeneralForWizard)))
			{
				UpdateDebtorByClientSide(_state.Deptor);
				_state.UpdateSName();
			}
		}
		#endregion
			
		public override object GetDataContextByDialogType(Type dialogType)
		{
			if (dialogType == typeof(VGeneralForWizard))
			{
				return GetDebtorDataContext(_state);
			}
			else
			{
				return _state;
			}
		}

		public override PWizard NextPage
		{
			get 
			{
				return CurrentPage.NextPage;
			}
		}

		/// <summary>
		/// Pages are adjusted before fields are copied, and both steps look at CurrentPage.
		/// </summary>
		public override void BeforeNavigate()
		{
			CheckNeedPages();
			ChangeFields();
		}

		public override bool IsLastPage
		{
			get
			{
				// Only the base setter uses the assigned value. This getter ignores it and checks
				// for the analysis-properties page.
				return CurrentPage != null && typeof(VCreateFAForWizard).IsInstanceOfType(CurrentPage.Dialog);
			}
			set
			{
				base.IsLastPage = value;
			}
		}

		public override void BeforeClose()
		{
			SaveDebtor(_state.Deptor);
			_state.UpdateSName();
		}
	}
}
