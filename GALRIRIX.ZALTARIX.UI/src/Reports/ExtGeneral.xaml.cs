/*
 * Hosts an embedded web page in a wizard dialog where the properties of a new company are entered,
 * and copies the page's results into the dialog's data context. The constructor attaches a
 * MasterScriptingContext to the WebBrowser as its script object, resets the static Counterparty,
 * and subscribes to static events on MasterScriptingContext; the balance and imported-object
 * handlers store any non-empty results on that Counterparty. The page is navigated to when the
 * view loads. IsValid and SaveAfterClose each first call a script function in the page and then
 * read the static MasterScriptingContext state, and saving copies the Counterparty's identifiers
 * and name into the SPartyProps edit object.
 */
using Interop.Services;
using Interopt.Services;
using Interopt.Services.Master;
using GALRIRIX.BLL;
using GALRIRIX.FA.Interop.Services.Master.Models;
using GALRIRIX.FA.License.LicenseOnline;
using GALRIRIX.FA.License.LicenseOnline.Controllers;
using GALRIRIX.UIBase;
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Markup;

namespace GALRIRIX.ZALTARIX.UI.Reports
{
    using ZALTARIX.UI.Dialog;
    using GALRIRIX.FA.Interop.Services.Master;
    using System.Linq;


    public partial class ExtGeneral : VDialog, IComponentConnector
    {
        /// <summary>
        /// The first open WWizard found at construction time; if none is open it stays null and no
        /// Loaded handler is attached.
        /// </summary>
        private Window _owner;
        public override bool IsCreator
        {
            get
            {
                return true;
            }
        }

        public override string Title
        {
            get
            {
                return "Свойства нового предприятия";
            }
            set
            {
                base.Title = value;
            }
        }
        public ExtGeneral()
        {
            InitializeComponent();
            // Takes the first WWizard among the application's open windows, or null when there is
            // none.
            _owner = System.Linq.Enumerable.FirstOrDefault<WWizard>(
                        System.Linq.Enumerable.OfType<WWizard>(
                        System.Windows.Application.Current.Windows));
            // Script in the hosted page calls into this object, so it must be set before the page
            // is navigated to in InitializeWebControl.
            WebBrowser.ObjectForScripting = new MasterScriptingContext();

            if (_owner != null)
                _owner.Loaded += _owner_Loaded;
            // Counterparty is static and shared by every MasterScriptingContext user, so it is
            // reset here and again when the wizard window loads, so values from an earlier dialog
            // are not carried into the new company.
            MasterScriptingContext.Counterparty = new CounterpartyModel();
            MasterScriptingContext.OnDataFeedProcessStartedEvent += new Interopt.Services.Master.MasterScriptingContext.DataFeedHasStarted(ExternalBridge_DataFeedProcessStarted);
            MasterScriptingContext.OnAmaObjecthasImportedEvent += new Interopt.Services.Master.MasterScriptingContext.MassObjectsHasImported(ExternalBridge_AmaObjecthasImported);
            MasterScriptingContext.OnRosstatBalancesFindedEvent += new Interopt.Services.Master.MasterScriptingContext.RosstatBalancesFinded(this.ExternalBridge_RosstatBalancesFindedEvent);
            MasterScriptingContext.OnDataFeedHasCompleeted += new Interopt.Services.Master.MasterScriptingContext.DataFeedHasCompleeted(ExternalBridge_OnDataFeedHasCompleeted);
        }

        private void _owner_Loaded(object sender, EventArgs e)
        {
            MasterScriptingContext.Counterparty = new CounterpartyModel();
        }

        private void ExternalBridge_OnDataFeedHasCompleeted(object sender, ProcessEventArgs args)
        {
        }

        private void ExternalBridge_RosstatBalancesFindedEvent(object sender, RosstatBalancesFindedEventArgs args)
        {
            // Only a non-empty list replaces the stored balances; an empty result leaves any
            // earlier balances in place.
            if (args.BalancesByDate.Count > 0)
            {
                MasterScriptingContext.Counterparty.BalancesByDate = args.BalancesByDate;
            }
        }

        private void ExternalBridge_AmaObjecthasImported(object sender, ObjectImportEventsArgs args)
        {
            // Same rule as for balances: an empty import leaves previously stored objects
            // untouched.
            if (args.AmaObjects.Count > 0)
            {
                MasterScriptingContext.Counterparty.AmaObjects = args.AmaObjects;
            }
        }

        private void ExternalBridge_DataFeedProcessStarted(object sender, ProcessEventArgs args)
        {
        }

        public override bool IsValid
        {
            get
            {
                // Each read runs the page's validateApplication script before returning the flag,
                // so reading IsValid has a side effect in the page.
                return this.GetAppValidationState();
            }
        }

 
        public override void SaveAfterClose()
        {
            // Document is null until the page has loaded; then the script is skipped and the save
            // copies whatever Counterparty currently holds.
            HtmlDocument masterWindow = WebBrowser.Document;
            if (masterWindow != null) { masterWindow.InvokeScript("getApplicationContent"); }

            SaveDataContext();
        }

        private bool GetAppValidationState()
        {
            HtmlDocument masterWindow = WebBrowser.Document;
            // When no document is loaded the script is not run and the last stored
            // IsApplicationValid value is returned unchanged.
            if (masterWindow != null) { masterWindow.InvokeScript("validateApplication"); }
            return MasterScriptingContext.IsApplicationValid;
        }

        private SPartyProps PartyProperties
{
            get
            {
                // Yields null when DataContext is not an SPartyProps, and SaveDataContext
                // dereferences it without a check, so the dialog must be given an SPartyProps
                // before saving.
                return DataContext as SPartyProps;
            }
        }

        private void SaveDataContext()
        {
            PartyProperties.ObjectForEdit.INN = MasterScriptingContext.Counterparty.Inn;
            PartyProperties.ObjectForEdit.OGRN = MasterScriptingContext.Counterparty.Ogrn;
            PartyProperties.ObjectForEdit.Okved = MasterScriptingContext.Counterparty.Okved;
            // The OKPO value from the page is stored in the ZKPO field of the edit object.
            PartyProperties.ObjectForEdit.ZKPO = MasterScriptingContext.Counterparty.Okpo;
            PartyProperties.ObjectForEdit.Name = MasterScriptingContext.Counterparty.Name;
        }

        private void VExtGeneral_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeWebControl();
        }

        private void InitializeWebControl()
        {
            // The Uri constructor with UriKind.Absolute throws UriFormatException unless
            // GetMasterIndexPath returns an absolute path.
            Uri index = new Uri(InteropPathHelper.GetMasterIndexPath(), UriKind.Absolute);
            WebBrowser.Navigate(index);
        }
    }
}
