#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Interaction logic for SearchControl.xaml
    /// </summary>
    public partial class SearchControl : UserControl
    {
        /// <summary>
        /// Зависимое свойство для задания подсказки. 
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register("Placeholder", typeof(string), typeof(SearchControl), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Зависимое свойство для задания отображения кнопки очистки поиска. 
        /// </summary>
        public static readonly DependencyProperty VisibilityButtonProperty =
            DependencyProperty.Register("VisibilityButton", typeof(Visibility), typeof(SearchControl), 
            new FrameworkPropertyMetadata(Visibility.Visible, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        
        /// <summary>
        /// Зависимое свойство для установки фокуса при первом рендеринге.
        /// </summary>
        public static readonly DependencyProperty FirstFocusProperty =
            DependencyProperty.Register("FirstFocus", typeof(bool), typeof(SearchControl));
        
        /// <summary>
        /// Римкрывяемое значение поля TextSearch.
        /// </summary>
        public static readonly DependencyPropertyKey TextSearchKey =
            DependencyProperty.RegisterReadOnly("TextSearch", typeof(string), typeof(SearchControl),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Зависимое свойство для хранения текущего значения поиска.
        /// </summary>
        public static readonly DependencyProperty TextSearchProperty = TextSearchKey.DependencyProperty;

        /// <summary>
        /// Подсказка, которая выводится если поле ввода пустое. 
        /// </summary>
        public string Placeholder
        {
            get
            {
                return GetValue(PlaceholderProperty).ToString();
            }
            set
            {
                SetValue(PlaceholderProperty, value);
            }
        }

        /// <summary>
        /// Отображение кнопки очистки поиска. Visible - отображается, Collapsed - нет. 
        /// </summary>
        public Visibility VisibilityButton
        {
            get
            {
                return (Visibility)GetValue(VisibilityButtonProperty);
            }
            set
            {
                SetValue(VisibilityButtonProperty, value);
            }
        }

        /// <summary>
        /// Установить фокус в TextBox при первом рендеринге.
        /// </summary>
        public bool FirstFocus
        {
            get
            {
                return (bool)GetValue(FirstFocusProperty);
            }
            set
            {
                SetValue(FirstFocusProperty, value);
            }
        }

        /// <summary>
        /// Получить или установить строку для поиска.
        /// </summary>
        public string TextSearch
        {
            get
            {
                return (string)GetValue(TextSearchProperty);
            }
            protected set
            {
                SetValue(TextSearchKey, value);
            }
        }

        /// <summary>
        /// Идет ли поиск.
        /// </summary>
        public bool IsSearch
        {
            get
            {
                // TextSearch starts as an empty string and changes only in the text box's
                // TextChanged handler, so this stays false until the user has typed something.
                return TextSearch.Length > 0;
            }
        }

        /// <summary>
        /// Доступ к управляемому TextBox.
        /// </summary>
        public TextBoxSearch TextBox
        {
            get
            {
                return _search;
            }
        }

        // Пункт меню, который отображает информацию о поле для поиска.
        System.Windows.Controls.MenuItem _menu;

        // Данные загружены.
        private bool _data_is_loaded;

        /// <summary>
        /// Создает новый элемент управления.
        /// </summary>
        public SearchControl()
        {
            InitializeComponent();
            // Loaded and Unloaded can fire more than once, for example when the control is moved
            // in or out of the visual tree, so both handlers below must tolerate repeats.
            Loaded += new RoutedEventHandler(SearchControl_Loaded);
            Unloaded += new RoutedEventHandler(SearchControl_Unloaded);
        }

        // Контрол выгружен.
        private void SearchControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _search.TextChanged -= new TextChangedEventHandler(_search_TextChanged);
        }

        // Контрол загружен.
        private void SearchControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The menu lives in the TextBoxSearch template. If that template has no
            // PART_MenuHeader, nothing is wired: no text handler and no column items.
            _menu = _search.Template.FindName("PART_MenuHeader", _search) as System.Windows.Controls.MenuItem;
            if (_menu == null)
            {
                return;
            }
            // Remove before add, so a repeated Loaded leaves exactly one TextChanged subscription.
            // Unloaded removes it again.
            _search.TextChanged -= new TextChangedEventHandler(_search_TextChanged);
            _search.TextChanged += new TextChangedEventHandler(_search_TextChanged);
            // Columns are filled only on the first successful load, so a later Loaded keeps the
            // column the user picked.
            if (!_data_is_loaded)
            {
                LoadData();
            }

            _data_is_loaded = true;
            if (FirstFocus)
            {
                _search.Focus();
            }
        }
        
        /// <summary>
        /// Установить фокус в текстовом поле.
        /// </summary>
        /// <returns>Фокус установлен, да/нет.</returns>
        public bool SetFocus()
        {
            return _search.Focus();
        }

        /// <summary>
        /// Заполняет данные поля и колонку, по которой выполняется поиск, по умолчанию.
        /// </summary>
        protected void LoadData()
        {
            // Clear also empties the search text. Until Loaded has found the menu, Clear,
            // AddMenuItem and the SelectColumn setter all return early, so this whole call leaves
            // the menu untouched.
            Clear();
            List<SearchControlField> fields;
            int field_default;
            GetState(out fields, out field_default);
            foreach (SearchControlField item in fields)
            {
                // AddMenuItem skips entries with a null or empty title, which shifts the positions
                // of the items after them. field_default counts menu items, not fields.
                AddMenuItem(item.Title, item.FieldName);
            }
            // An index outside 0..item count - 1 is ignored, and then no column is checked.
            SelectColumn = field_default;
        }

        /// <summary>
        /// Функция, которая должна установить поля для отображения колонок и по какой колонку пройдет
        /// поиск испо умолчанию.
        /// </summary>
        /// <param name="fields">Список полей.</param>
        /// <param name="field_default">Индекс поля по умолчанию.</param>
        protected virtual void GetState(out List<SearchControlField> fields, out int field_default)
        {
            // This is a single title-only entry with a null field, so SelectColumnString returns
            // null until a derived class supplies real columns.
            fields = new List<SearchControlField>() { new SearchControlField ("Название", null) };
            field_default = 0;
        }

        // Пункт меню (колонка по которой выполняем поиск, выбран).
        private void _menu_Click(object sender, RoutedEventArgs e)
        {
            // The items act as a radio group. All are unchecked and then the clicked one is forced
            // on, so clicking the checked item again cannot leave none selected.
            ResetChecked();
            (e.Source as System.Windows.Controls.CheckBox).IsChecked = true;
            OnChangeSearch();
        }

        /// <summary>
        /// Номер колонки между 0 и _menu.Items.Count - 1, если -1 - колонка не выбрана.
        /// </summary>
        public int SelectColumn
        {
            get
            {
                if (_menu != null)
                {
                    // Returns the first checked item, and a CheckBox whose IsChecked is null
                    // counts as unchecked. The result is -1 before the menu is found or when
                    // nothing is checked.
                    for (int i = 0; i < _menu.Items.Count; i++)
                    {
                        if ((_menu.Items[i] as System.Windows.Controls.CheckBox).IsChecked.HasValue)
                        {
                            if ((_menu.Items[i] as System.Windows.Controls.CheckBox).IsChecked.Value)
                            {
                                return i;
                            }
                        }
                    }
                }
                return -1;
            }

            set
            {
                // Out-of-range values are dropped silently and raise no ChangeSearch.
                if (_menu == null || value < 0 || _menu.Items.Count <= value)
                {
                    return;
                }

                ResetChecked();
                (_menu.Items[value] as System.Windows.Controls.CheckBox).IsChecked = true;
                // ChangeSearch is raised even when the same column is selected again.
                OnChangeSearch();
            }
        }

        // Сброс всех отметок в меню.
        private void ResetChecked()
        {
            // Every item must be a CheckBox, which holds while AddMenuItem is the only place that
            // adds items. Callers must make sure _menu is not null.
            foreach (var item in _menu.Items)
            {
                (item as System.Windows.Controls.CheckBox).IsChecked = false;
            }
        }

        /// <summary>
        /// Возвращает или устанавливает колонку по которой осуществяется поиск в формате:
        /// - как Tag в CheckBox, если колонка выбрана;
        /// - пустой строки;
        /// - null, если колонка е выбрана.
        /// </summary>
        public string SelectColumnString
        {
            get
            {
                // The Tag holds the field passed to AddMenuItem. So this is null both when no
                // column is checked and when the checked item had a null field.
                if (SelectColumn >= 0 && _menu != null && _menu.Items.Count > SelectColumn)
                {
                    return (_menu.Items[SelectColumn] as System.Windows.Controls.CheckBox).Tag as string;
                }
                return null;
            }
        }

        /// <summary>
        /// Очищает данные в меню колонок поиска.
        /// </summary>
        public void Clear()
        {
            if (_menu == null)
            {
                return;
            }
            _menu.Items.Clear();
            _search.Clear();
        }

        /// <summary>
        /// Выделить весь текст.
        /// </summary>
        public void SelectText()
        {
            if (_search != null)
            {
                _search.SelectAll();
            }
        }

        /// <summary>
        /// Добавляет новый член к меню.
        /// </summary>
        /// <param name="text">Подпись, которая видна в меню.</param>
        /// <param name="field">Колонка, которая передается для поиска. Если null, то 
        /// пользователь только видит подпись в заголовке.</param>
        public void AddMenuItem(string text, string field)
        {
            // A null field is accepted. A null or empty text is not, and then nothing is added.
            if (_menu == null || string.IsNullOrEmpty(text))
            {
                return;
            }
            System.Windows.Controls.CheckBox item = new System.Windows.Controls.CheckBox();
            item.Content = text;
            item.Tag = field;
            item.Click += new RoutedEventHandler(_menu_Click);
            _menu.Items.Add(item);
        }

        // Изменение строки поиска.
        private void _search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextSearch is set before the event is raised so subscribers read the new text.
            TextSearch = _search.Text;
            OnChangeSearch();
        }

        /// <summary>
        /// Делегат, используется при вызове событий смены поиска.
        /// </summary>
        public delegate void DelegateChangeSearch();

        /// <summary>
        /// Событие смены любого параметра строки поиска.
        /// </summary>
        public event DelegateChangeSearch ChangeSearch;

        // Вызывает событие ChangeSearch, если оно определено.
        private void OnChangeSearch()
        {
            // Raised with no arguments, so subscribers read TextSearch and SelectColumnString
            // themselves.
            if (ChangeSearch != null)
            {
                ChangeSearch();
            }
        }
    }
}
