/*
 * A search box tied to a grid state object. Assigning State reloads the search-field menu from the
 * grid's visible columns. Each search change then writes the trimmed, lower-cased text and the
 * chosen column into the state's Filter. The ChangeSearch subscription is removed and re-added on
 * load, so repeated Loaded events attach it only once, and it is removed on unload.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GALRIRIX.UIBase;

#endregion

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Контрол для просмотра данных с сеткой и поиском.
    /// </summary>
    public class SearchControlForGrid : SearchControl
    {
        // Состояние сетки.
        private SGridBase _state = null;

        /// <summary>
        /// Возвращает или устанавливает состояние сетки. После установки состояния сетки
        /// элемент управления загружает поля для поиска из сетки.
        /// </summary>
        public SGridBase State
        {
            get
            {
                return _state;
            }

            set
            {
                _state = value;
                LoadData();
            }
        }

        /// <summary>
        /// Создает новый контрол.
        /// </summary>
        public SearchControlForGrid()
        {
            Loaded += new RoutedEventHandler(SearchControl_Loaded);
            Unloaded += new RoutedEventHandler(SearchControl_Unloaded);
        }

        // Контрол загружен.
        private void SearchControl_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeSearch -= new DelegateChangeSearch(SearchControl_ChangeSearch);
            ChangeSearch += new DelegateChangeSearch(SearchControl_ChangeSearch);
        }
        
        // Контрол выгружен.
        private void SearchControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ChangeSearch -= new DelegateChangeSearch(SearchControl_ChangeSearch);
        }

        // Переопределение метода
        protected override void GetState(out List<SearchControlField> fields, out int field_default)
        {
            // With no grid state, the base control's single default field is used.
            if (_state == null)
            {
                base.GetState(out fields, out field_default);
                return;
            }

            fields = new List<SearchControlField>();
            foreach (Xceed.Wpf.DataGrid.Column column in _state.GridInfo.XceedColumns)
            {
                if (column.Visible)
                {
                    fields.Add(new SearchControlField(column.Title as string, column.FieldName));
                }
            }
            // The index is taken over all columns and then lowered once for each hidden column
            // before it, so it points into the list of visible fields. For example, columns A
            // (hidden), B and C with default C give 2 − 1 = 1, which is C's place among B and C. A
            // default missing from Columns gives −1, which SelectColumn ignores.
            int index = _state.GridInfo.DefaultSearch == null ? 0 : _state.GridInfo.Columns.IndexOf(_state.GridInfo.DefaultSearch);
            if (_state.GridInfo.Columns.Count(c => !c.IsVisible) > 0)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    if (!_state.GridInfo.Columns[i].IsVisible)
                    {
                        index--;
                    }
                }
            }
            field_default = index;
        }

        // Изменена строка для поиска.
        private void SearchControl_ChangeSearch()
        {
            if (_state != null)
            {
                if (IsSearch)
                {
                    // The search column is only set while text is present. Clearing the search
                    // resets the text but keeps the last column.
                    _state.Filter.SearchText = TextSearch.Trim().ToLower();
                    _state.Filter.SearchColumn = SelectColumnString;
                }
                else
                {
                    _state.Filter.SearchText = string.Empty;
                }
            }
        }
    }
}
