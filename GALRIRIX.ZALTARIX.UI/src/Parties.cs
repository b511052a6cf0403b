/*
 * Holds the dialog states for a party. SPartyProps adds a cached list of balance options.
 * SPartyCard loads an existing party by the id in its CardArgs and shows that party's Name as the
 * title. SPartyWizard creates a new party whose balance option defaults to the first one
 * available.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.ZALTARIX.UI
{
    public class SPartyProps : SDialog<CParty>
    {
        /// <summary>
        /// Named after SPartyCard, so every subclass logs under that one logger name.
        /// </summary>
        protected ILog _log = LogManager.GetLogger(typeof(SPartyCard));
        
        public SPartyProps()
        {
        }

        private IEnumerable<CBalanceOption> _BalanceOptions;

        public IEnumerable<CBalanceOption> BalanceOptions
        {
            // Loaded from BalanceOptionsFacade on the first read, then cached for the life of this
            // state object.
            get { return _BalanceOptions ?? (_BalanceOptions = Home.Instance.BalanceOptionsFacade.GetAll()); }
        }
    }

    public class SPartyCard : SPartyProps
    {
        private CardArgs MyArgs
        {
            get { return Arguments as CardArgs; }
        }

        public override string Title
        {
            // The title is empty until a party is loaded.
            get { return ObjectForEdit != null ? ObjectForEdit.Name : string.Empty; }
        }
        
        public SPartyCard()
        {
        }

        protected override void LoadData()
        {
            // Without CardArgs nothing is loaded, and ObjectForEdit keeps whatever value it has.
            if (MyArgs != null)
            {
                var party = Home.Instance.PartyFacade.GetById<CParty>(MyArgs.ObjectId);
                // The stored object is the UnProxy result cast to CParty. A lookup that returns
                // null raises ObjectNotFoundException naming the id.
                if (party != null)
                    ObjectForEdit = (CParty)party.UnProxy;
                else
                    throw new ObjectNotFoundException(string.Format("Party with id: '{0}' not found", MyArgs.ObjectId));
            }
        }
    }

    public class SPartyWizard : SPartyProps
    {
        private bool _initialized;

        public SPartyWizard()
        {
        }

        public void Init()
        {
            if (!_initialized)
            {
                _initialized = true;
            }
        }

        public override void CreateNewObject()
        {
            // A party is only created when nothing is being edited yet. First() throws
            // InvalidOperationException if there are no balance options.
            if (ObjectForEdit == null)
                ObjectForEdit = new CParty
                    {
                        BalanceOption = BalanceOptions.First()
                    };
        }
    }
}
