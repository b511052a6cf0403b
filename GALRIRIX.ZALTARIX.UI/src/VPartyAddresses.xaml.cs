/*
 * The addresses page of the party dialogs, working on the SPartyProps in its DataContext. Once
 * loaded, it calls CompareAddresses on the party being edited. When the RegAddress picker changes,
 * PostAddress is set to RegAddress while IsAddressesMatch is true.
 */
using System.Windows;
using GALRIRIX.BLL;
using GALRIRIX.UIBase;
using log4net;

namespace GALRIRIX.ZALTARIX.UI
{
	public partial class VPartyAddresses
	{
		public override string Title
		{
			get
			{
				return "Адреса";
			}
		}

        private SPartyProps PartyProperties
		{
			get
			{
				return DataContext as SPartyProps;
			}
		}

		public VPartyAddresses()
        {
            InitializeComponent();
            Loaded += VPartyAddresses_Loaded;
        }

        void VPartyAddresses_Loaded(object sender, RoutedEventArgs e)
        {
            PartyProperties.ObjectForEdit.CompareAddresses();
        }

        void _RegAddress_AddressChanged(object sender, RoutedPropertyChangedEventArgs<CAddress> e)
        {
            var party = PartyProperties.ObjectForEdit;
            // When IsAddressesMatch is false, PostAddress is left as it was.
            if (party.IsAddressesMatch)
                party.PostAddress = party.RegAddress;
        }
	}
}
