/*
 * Holds the state behind a grid: the full data source, an optional search subset, the selection,
 * deleted items, footers and column config. Each setter raises a change notification by name. The
 * constructor subscribes the instance to its own PropertyChanged, so a change to the selection or
 * search results rebuilds the status text, and a GridInfo change sets up the default search
 * column. ViewItems prefers the search subset over the full data. Assigning DataSource clears old
 * search results, may pick a preselected item from Arguments, and then raises a batch of refresh
 * notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GALRIRIX.UIBase
{
    public class SGridBase : SBaseState
    {

        /// <summary>
        /// Static, so the value is shared by every grid instance rather than kept per grid.
        /// </summary>
        public static object LastSelectedItem { get; set; }
        public object CurrentItem { get; set; }

        public bool ShowGroupByControl { get; set; }

        public object FirstSelectedItem { get; set; }

        /// <summary>
        /// These names are passed to OnPropertyChanged, and SGridBase_PropertyChanged compares
        /// incoming names against ESELECTEDITEMS, ESEARCHITEMS and EGRIDINFO.
        /// </summary>
        public const string EDATASOURCE = "DataSource";
        public const string EDATASOURCEREFRESH = "DataSourceRefresh";
        public const string ESELECTEDITEMS = "SelectedItems";
        public const string ESEARCHITEMS = "SearchItems";
        public const string EDELETEITEMS = "DeletedItems";
        public const string EISEMPTY = "IsEmpty";
        public const string EFOOTERS = "Footers";
        public const string EVIEWITEMS = "ViewItems";
        public const string EGRIDINFO = "GridInfo";

        protected IList _selectedItems;
        public IList SelectedItems
        {
            get { return (_selectedItems); }
            set
            {
                _selectedItems = value; OnPropertyChanged(ESELECTEDITEMS);
                // FirstSelected is computed from SelectedItems, so it is announced here because it
                // has no setter of its own.
                OnPropertyChanged("FirstSelected");
            }
        }

        protected IList _searchItems;
        public IList SearchItems
        {
            get { return (_searchItems); }
            // ViewItems is derived from SearchItems, so its listeners are notified together with
            // the search list.
            set { _searchItems = value; OnPropertyChanged(ESEARCHITEMS); OnPropertyChanged(EVIEWITEMS); }
        }

        protected IList _dataSource;
        /// <summary>
        /// Заполнение основного датасорса
        /// </summary>
        public IList DataSource
        {
            get { return (_dataSource); }
            set { SetDataSource(value); }
        }
        /// <summary>
        /// Что использовать для отображения в гриде - DataSource или Search Items
        /// </summary>
        public IList ViewItems
        {
            // Only null means no active search. An empty but non-null SearchItems list still wins,
            // so the view then shows no rows.
            get { return (SearchItems == null) ? DataSource : SearchItems; }
        }
        protected IList _deletedItems;
        public IList DeletedItems
        {
            get { return (_deletedItems); }
            set { _deletedItems = value; OnPropertyChanged(EDELETEITEMS); }
        }

        protected ConfigGrid _gridInfo;

        public ConfigGrid GridInfo
        {
            get { return (_gridInfo); }
            set { _gridInfo = value; OnPropertyChanged(EGRIDINFO); }
        }


        private List<GridRowFooter> _footers;

        public List<GridRowFooter> Footers
        {
            get { return (_footers); }
            set { _footers = value; OnPropertyChanged(EFOOTERS); }
        }

        protected bool _isSearchEnabled = true;
        public bool IsSearchEnabled
        {
            get { return (_isSearchEnabled); }
            set
            {
                _isSearchEnabled = value;
                OnPropertyChanged("IsSearchEnabled");
            }
        }

        /// <summary>
        /// Starts as a new instance so that SetDefaultSearch can write to it before anyone assigns
        /// a filter. The new keyword hides a base member with the same name.
        /// </summary>
        protected Filter _filter = new Filter();
        public new Filter Filter
        {
            get { return (_filter); }
            set { _filter = value; }
        }

        public bool IsSelected
        {
            get { return (SelectedItems != null && SelectedItems.Count > 0); }
        }

        public object FirstSelected
        {
            get
            {
                return (SelectedItems != null && SelectedItems.Count > 0) ? SelectedItems[0] : null;
            }
        }

        public virtual bool IsEmpty
        {
            // Only the full DataSource counts here, so an empty search result does not make the
            // grid empty.
            get { return (DataSource == null || DataSource.Count == 0); }
        }

        public virtual bool IsEmptyAndNotFiltered
        {
            get
            {
                return IsEmpty && IsDataFilterEmpty;
            }
        }
        public SGridBase()
        {
            ShowGroupByControl = false;
            // The list constructor chains to this one, so the handler is attached before its
            // DataSource assignment raises events.
            PropertyChanged += SGridBase_PropertyChanged;
        }
        public SGridBase(IList datasource)
            : this()
        {
            DataSource = datasource;
        }
        void SetDefaultSearch()
        {
            if (GridInfo.DefaultSearch != null)
            {
                Filter.SearchColumn = GridInfo.DefaultSearch.Name;
                // Clears any previous search text so the default column starts with no search
                // applied.
                Filter.SearchText = string.Empty;
            }
        }
        public void RaiseRefresh()
        {
            OnPropertyChanged(ESELECTEDITEMS);
            OnPropertyChanged(EDATASOURCE);
            OnPropertyChanged(EISEMPTY);
            OnPropertyChanged("IsEmptyAndNotFiltered");
        }

        /// <summary>
        /// только обновить грид через рефреш.Записей не должно прибавляться, и выделение также не терятся.
        /// </summary>
        public void RefreshView()
        {
            OnPropertyChanged(EDATASOURCEREFRESH);
        }

        private void SetDataSource(IList list)
        {
            // Search results belonged to the previous list, so they are dropped first. That setter
            // already notifies SearchItems and ViewItems.
            SearchItems = null;
            _dataSource = list;
            var MyArgs = Arguments as DependProcListArgs;
            // FirstSelectedItem is only replaced when the arguments carry a non-empty id.
            // Otherwise it keeps its previous value.
            if (_dataSource != null && MyArgs != null && MyArgs.FirstSelectedId!=Guid.Empty)
            {
                    // An item matches when its GetHashCode equals the Guid's GetHashCode. The
                    // first match is taken, or null when nothing matches.
                    FirstSelectedItem =
                        _dataSource.Cast<object>().
                        Where(o => o.GetHashCode() == MyArgs.FirstSelectedId.GetHashCode()).FirstOrDefault();
                
            }
            RaiseRefresh();
        }



        void SGridBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ESELECTEDITEMS || e.PropertyName == ESEARCHITEMS)
                UpdateStatusMessage();

            if (e.PropertyName == EGRIDINFO)
                SetDefaultSearch();
        }
        protected void UpdateStatusMessage()
        {
            // Falls back to SetDefaultTextStatus when there is no data, no selection list, or an
            // empty list.
            if (DataSource == null || SelectedItems == null || DataSource.Count == 0)
            {
                SetDefaultTextStatus();
            }
            else
            {
                var col = DataSource.Count;

                // A non-empty search count takes priority over the selection count. Both are shown
                // against the total DataSource count.
                if (SearchItems != null && SearchItems.Count > 0)
                {
                    TextStatus = "Найдено: " + StatusCount(SearchItems.Count, col);
                }
                else
                {
                    TextStatus = StatusCount(SelectedItems.Count, col);
                }

                if (!string.IsNullOrEmpty(DataFilterTxt))
                    TextStatus = string.Format("{0}, применен фильтр «{1}»", TextStatus, DataFilterTxt);
            }
        }

        /// <summary>
        /// Builds the count phrase and chooses the noun ending from the last two decimal digits of
        /// col only.
        /// </summary>
        protected virtual string StatusCount(int sel, int col)
        {
            string s = col.ToString();
            string rv;
            if (sel == 0)
            {
                rv = string.Format("{0} элемент", col);
                // A tens digit of 1 (11 through 19) always takes "ов", so col=12 gives "12
                // элементов" and col=112 gives "112 элементов".
                if (s.Length >= 2 && s[s.Length - 2] == '1')
                    return rv + "ов";
                // col=21 gives "21 элемент", col=3 gives "3 элемента", and col=5 gives "5
                // элементов".
                switch (s[s.Length - 1])
                {
                    case '1':
                        return rv;
                    case '2':
                    case '3':
                    case '4':
                        return rv + "а";
                    default:
                        return rv + "ов";
                }
            }
            else
            {
                rv = string.Format("{0} из {1} элемент", sel, col);
                // Here only the tail digit "1" (excluding 11) gets "а". For example, sel=2 and
                // col=21 gives "2 из 21 элемента", while col=11 or col=5 gives the "ов" form.
                if ((s.Length >= 2 && s[s.Length - 2] == '1') || s[s.Length - 1] != '1')
                    return rv + "ов";
                return rv + "а";
            }
        }

    }
}
