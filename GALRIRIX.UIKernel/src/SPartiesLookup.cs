/*
 * Defines the grid columns for choosing a party (company or person) from a lookup dialog, and a
 * lookup for picking an organization. SPartiesLookup holds static column definitions and two
 * column sets, and picks one by the current locale. SDeptorLookup sets the dialog width, an add
 * command and an empty-list frame in its constructor. LoadData then applies the locale's grid and
 * fills the list from Settings.Instance.Home.PartyFacade, so Home must be assigned before the
 * lookup loads.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using GALRIRIX.BLL;
using GALRIRIX.UIBase;

namespace GALRIRIX.UIKernel
{
    public class SPartiesLookup : SGridLookup
    {
        protected static ColumnInfo NAME_COLUMN = new ColumnInfo("Name", "Наименование", 300);
        /// <summary>
        /// OKPO_COLUMN and ZKPO_COLUMN bind the same "ZKPO" property and differ only in the header
        /// text shown.
        /// </summary>
        protected static ColumnInfo OKPO_COLUMN = new ColumnInfo("ZKPO", "ОКПО", 70);
        protected static ColumnInfo ZKPO_COLUMN = new ColumnInfo("ZKPO", "ЕГРПОУ", 70);
        protected static ColumnInfo INN_COLUMN = new ColumnInfo("INN", "ИНН", 90);
        protected static ColumnInfo PHONE_COLUMN = new ColumnInfo("Phone", "Телефон", 120);
        protected static ColumnInfo FAX_COLUMN = new ColumnInfo("Fax", "Факс", 90);
        protected static ColumnInfo CELL_COLUMN = new ColumnInfo("CelPhone", "Сотовый", 90);
        protected static ColumnInfo ADDRESS_COLUMN = new ColumnInfo("FmtRegAddress", "Адрес", 250);
        protected static ColumnInfo CITY_COLUMN = new ColumnInfo("RegAddressCity", "Населенный пункт", 170);
        /// <summary>
        /// Unlike the other columns, this one has an ascending sort direction set.
        /// </summary>
        protected static ColumnInfo CITY_GRP_COLUMN = new ColumnInfo("RegAddressCityFormat", "Населенный пункт", 200,
                ColumnTypes.NORMAL, 0, ListSortDirection.Ascending); 
        protected static ColumnInfo EMAIL_COLUMN = new ColumnInfo("Email", "Эл.почта", 100);
        protected static ColumnInfo NOTES_COLUMN = new ColumnInfo("Notes", "Примечания", 200);
        protected static ColumnInfo TYPE_COLUMN = new ColumnInfo("TypeReadable", "Тип", 150);
        protected static ColumnInfo ISSYSTEM_COLUMN = new ColumnInfo("IsSystem", "Системный", 65, ColumnTypes.CHECKBOX);

        protected static List<ColumnInfo> LOOKUP_COLUMNS = new List<ColumnInfo>()
        {
            NAME_COLUMN,
            PHONE_COLUMN, 
            NOTES_COLUMN
        }; 
        /// <summary>
        /// Same as LOOKUP_COLUMNS, but with the ZKPO code column inserted after the name.
        /// </summary>
        protected static List<ColumnInfo> LOOKUP_COLUMNS_UA = new List<ColumnInfo>()
        {
            NAME_COLUMN,
            ZKPO_COLUMN,
            PHONE_COLUMN, 
            NOTES_COLUMN
        }; 

        protected static ConfigGrid LOOKUP_GRID = new ConfigGrid(LOOKUP_COLUMNS);
        protected static ConfigGrid LOOKUP_GRID_UA = new ConfigGrid(LOOKUP_COLUMNS_UA);

        /// <summary>
        /// Returns the grid without the ZKPO column when the locale is Russian, and the grid that
        /// includes it otherwise.
        /// </summary>
        protected static ConfigGrid LOOKUP_GRID_Locale {
            get { return (Locale.Instance.IsRussian ? LOOKUP_GRID : LOOKUP_GRID_UA); }
        }

        public SPartiesLookup(string name)
            : base(name)
        {
        }
    }

    public class SDeptorLookup : SPartiesLookup
    {
        public SDeptorLookup()
            : base("Выбор предприятия")
        {
            // The dialog is wider when the locale is not Russian, because that grid adds the ZKPO
            // column.
            LookupParams.Width = Locale.Instance.IsRussian ? 680 : 800; 
            LookupParams.Commands = new List<BaseCommand>() { MainCommands.AddDeptor };

            FrameForEmpty = UCEmpty.GetDeptorsEmpty();
        }
        protected override void LoadData()
        {
            GridInfo = LOOKUP_GRID_Locale;
            // The result is cast with `as`, so DataSource becomes null if the facade returns
            // something that is not an IList.
            DataSource = Settings.Instance.Home.PartyFacade.GetAllOrganizations() as System.Collections.IList;
        }
    }
}
