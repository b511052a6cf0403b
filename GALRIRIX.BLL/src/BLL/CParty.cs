/*
 * Holds a debtor party with its requisites, contacts, two addresses and reporting option, plus the
 * address component it uses. Changing the name raises a property change notification. The
 * formatting properties return empty strings or a placeholder when an address or the option is
 * missing. CompareAddresses must be called to refresh IsAddressesMatch. Clone produces an unsaved
 * copy whose addresses are copied field by field through CAddress.CopyOf.
 */
using System;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Контрагент (предприятие-должник). Таблица Parties, имя хранится в столбце ShortName.
    /// </summary>
    public class CParty : BaseObject
    {
        public CParty()
        {
            // Для прокси NHibernate свойство виртуальное, поэтому UnProxy прокси отдает реальный объект
            UnProxy = this;
        }

        /// <summary>
        /// Goes through the parameterless constructor first so UnProxy is set.
        /// </summary>
        public CParty(string name) : this()
        {
            Name = name;
        }

        private string _name;
        public virtual string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // The notification goes out on every assignment, even when the value is unchanged.
                OnPropertyChanged("Name");
            }
        }

        public virtual string INN { get; set; }
        public virtual string OGRN { get; set; }
        public virtual string ZKPO { get; set; }
        public virtual string Okved { get; set; }
        public virtual int NumberOfEmployees { get; set; }

        public virtual string Phone { get; set; }
        public virtual string Fax { get; set; }
        public virtual string CelPhone { get; set; }
        public virtual string Email { get; set; }

        public virtual CAddress RegAddress { get; set; }
        public virtual CAddress PostAddress { get; set; }

        public virtual CBalanceOption BalanceOption { get; set; }

        /// <summary>
        /// Почтовый адрес совпадает с юридическим (не хранится, выставляется CompareAddresses)
        /// </summary>
        public virtual bool IsAddressesMatch { get; set; }

        public virtual string FmtRegAddress { get { return RegAddress == null ? string.Empty : RegAddress.Format(); } }

        public virtual string RegAddressCity { get { return RegAddress == null ? string.Empty : RegAddress.City; } }

        /// <summary>
        /// An empty or missing city, including a missing RegAddress, shows the placeholder text.
        /// </summary>
        public virtual string RegAddressCityFormat { get { return string.IsNullOrEmpty(RegAddressCity) ? "(не указан)" : RegAddressCity; } }

        public virtual string DeptorFinDocTypeReadable { get { return BalanceOption == null ? string.Empty : BalanceOption.Name; } }

        public virtual void CompareAddresses()
        {
            // A missing address is compared as an empty CAddress, whose Format gives an empty
            // string. So two missing addresses match, and a missing one also matches an address
            // whose parts are all blank.
            IsAddressesMatch = (RegAddress ?? new CAddress()).Format() == (PostAddress ?? new CAddress()).Format();
        }

        /// <summary>
        /// Несохраненная копия контрагента с копиями адресов
        /// </summary>
        public virtual CParty Clone()
        {
            // BalanceOption is the same object in both parties, while each address gets a fresh
            // copy, so editing the clone's addresses leaves the original untouched.
            // IsAddressesMatch is not copied and starts false.
            return new CParty(Name)
            {
                INN = INN, OGRN = OGRN, ZKPO = ZKPO, Okved = Okved, NumberOfEmployees = NumberOfEmployees,
                Phone = Phone, Fax = Fax, CelPhone = CelPhone, Email = Email, BalanceOption = BalanceOption,
                RegAddress = CAddress.CopyOf(RegAddress), PostAddress = CAddress.CopyOf(PostAddress)
            };
        }
    }

    /// <summary>
    /// Адрес контрагента (компонент CParty)
    /// </summary>
    public class CAddress
    {
        public string ZipCode { get; set; }
        public string Region { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string AddressLine { get; set; }

        public void Copy(CAddress address)
        {
            // A null source leaves the current values unchanged.
            if (address == null)
                return;
            ZipCode = address.ZipCode;
            Region = address.Region;
            District = address.District;
            City = address.City;
            AddressLine = address.AddressLine;
        }

        /// <summary>
        /// Returns null for null, so Clone keeps a missing address missing.
        /// </summary>
        internal static CAddress CopyOf(CAddress address)
        {
            if (address == null)
                return null;
            CAddress copy = new CAddress();
            copy.Copy(address);
            return copy;
        }

        /// <summary>
        /// Адрес одной строкой: непустые части через запятую
        /// </summary>
        public string Format()
        {
            // Null, empty and whitespace-only parts are dropped together with their separators.
            // For example, zip "123456", a blank region and city "Москва" give "123456, Москва";
            // all parts blank give an empty string.
            return string.Join(", ", Array.FindAll(new[] { ZipCode, Region, District, City, AddressLine }, s => !string.IsNullOrWhiteSpace(s)));
        }

        /// <summary>
        /// Первый субъект РФ из справочника, имя которого входит в адрес; пустая строка, если такого нет
        /// </summary>
        public static string DetectRegionByRegionList(string address)
        {
            if (string.IsNullOrEmpty(address))
                return string.Empty;
            // Case-insensitive substring search; when several regions occur in the address, the
            // first one in the list's order wins.
            return RegionsHelper.GetListRegions().Find(r => address.IndexOf(r, StringComparison.OrdinalIgnoreCase) >= 0) ?? string.Empty;
        }
    }
}
