/*
 * Describes a data grid's columns and groups and turns them into Xceed grid columns, group
 * descriptions and sort descriptions. It also stores each grid's group expansion state in an XML
 * file under the user's application-data folder. Both the file name and the cache key come from
 * FullName, so Name and Context need to be set before LoadConfig runs. LoadConfig gets a
 * ConfigGridHost from a static cache shared by all instances, then from the file, and otherwise
 * uses an empty host. SaveConfig copies the current state into that host, rewrites the file and
 * refreshes the cache. Display templates are looked up by resource key on the main window each
 * time a column list is built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xceed.Wpf.DataGrid;
using System.Windows;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Windows.Controls;
using System.Xml.Serialization;
using log4net;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Markup;
using Xceed.Wpf.DataGrid.ValidationRules;
using System.Resources;

namespace GALRIRIX.UIBase
{
    public class ConfigGrid
    {
        #region Свойства

        /// <summary>
        /// Имя грида
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetName(value); }
        }

        /// <summary>
        /// Контекст
        /// </summary>
        public string Context
        {
            get { return _context; }
            set { SetContext(value); }
        }

        /// <summary>
        /// Колонки
        /// </summary>
        public IList<ColumnInfo> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Список свойств групп
        /// </summary>
        public IList<GroupInfo> Groups
        {
            get { return _groups; }
        }

        /// <summary>
        /// Свойства колонки, по которой вызывается фильтр
        /// </summary>
        public ColumnInfo DefaultSearch
        {
            get { return _defaultSearch; }
        }

        /// <summary>
        /// Полное имя
        /// </summary>
        public string FullName
        {
            get
            {
                // The context is used only when both parts are non-empty, and the name comes
                // first: Name "Orders" with Context "Main" gives "Orders.Main", so the file is
                // "Orders.Main.xml". With only a context set, the result is just the name.
                if (!string.IsNullOrEmpty(_context) && !string.IsNullOrEmpty(_name))
                    return string.Format("{0}.{1}", _name, _context);
                else
                    return _name;
            }
        }

        /// <summary>
        /// Полный путь
        /// </summary>
        private string HostFileName { get { return System.IO.Path.Combine(GridDirectory, string.Format("{0}.{1}", FullName, "xml")); } }

        /// <summary>
        /// Папка с настройками гридов
        /// </summary>
        private string GridDirectory { get { return GetGridDirectory(); } }

        /// <summary>
        /// Развернута ли группировка по умолчанию
        /// </summary>
        public bool Default_IsGroupExpanded
        {
            get { return _default_IsGroupExpanded; }
        }

        /// <summary>
        /// Развернута ли группировка
        /// </summary>
        public bool IsGroupExpanded { get; set; }

        /// <summary>
        /// Состояние развернутости элементов группировки
        /// </summary>
        public Dictionary<string, bool> StateGroups { get; set; }

        /// <summary>
        /// Список колонок упорядоченных по знаку Sort
        /// </summary>
        public LinkedList<ColumnInfo> SortedColumns
        {
            get
            {
                // Rebuilt on every read with an insertion sort in ascending SortIndex order, so
                // edits to SortIndex take effect on the next read.
                LinkedList<ColumnInfo> c = new LinkedList<ColumnInfo>();
                List<ColumnInfo> temp = new List<ColumnInfo>();
                // Group columns are added after the plain columns, so a grouped column takes part
                // in sorting even if it is not in Columns.
                temp.AddRange(Columns);
                foreach (var item in Groups)
                    temp.Add(item.Column);
                foreach (var item in temp)
                {
                    // A negative SortIndex means the column is not sorted and is left out.
                    if (item.SortIndex >= 0)
                    {
                        if (c.Count == 0)
                        {
                            c.AddFirst(item);
                        }
                        else
                        {
                            bool b = false;
                            // Each item goes before the first node whose index is equal or
                            // greater, so on ties the later item comes first: indices A=2, B=0,
                            // C=2 give B,A after two steps, and then C goes before A, giving
                            // B,C,A.
                            foreach (var item1 in c)
                                if (item.SortIndex <= item1.SortIndex)
                                {
                                    c.AddBefore(c.Find(item1), item);
                                    b = true;
                                    break;
                                }
                            // An index greater than every node already placed is appended at the
                            // end.
                            if (!b)
                                c.AddLast(item);
                        }
                    }
                }

                return c;
            }
        }

        /// <summary>
        /// Колонки для группировки
        /// </summary>
        private IList<GroupDescription> _GroupDescriptions = null;

        /// <summary>
        /// Колонки для группировки
        /// </summary>
        public IList<GroupDescription> GroupDescriptions
        {
            get
            {
                // Built once, from Groups as they are at first read; later changes to Groups are
                // not reflected unless the cached list is replaced or set to null.
                if (_GroupDescriptions == null)
                {
                    _GroupDescriptions = new List<GroupDescription>();
                    foreach (var col in Groups)
                    {
                        // Each group is keyed by its column name, and the group's own comparer is
                        // used only when one is supplied.
                        DataGridGroupDescription a = new DataGridGroupDescription(col.Column.Name);
                        if (col.Comparer != null)
                            a.SortComparer = col.Comparer;
                        _GroupDescriptions.Add(a);
                    }
                }

                return _GroupDescriptions;
            }
            // Assigning null makes the next read rebuild the list from Groups.
            set { _GroupDescriptions = value; }
        }

        private IList<SortDescription> _SortDescriptions;

        public IList<SortDescription> SortDescriptions
        {
            get
            {
                // Cached the same way as GroupDescriptions: taken from SortedColumns on first
                // read, using each column's name and direction.
                if (_SortDescriptions == null)
                {
                    _SortDescriptions = new List<SortDescription>();
                    foreach (var col in SortedColumns)
                        _SortDescriptions.Add(new SortDescription(col.Name, col.SortDirection));
                }

                return _SortDescriptions;
            }
            set { _SortDescriptions = value; }
        }

        /// <summary>
        /// Колонки гриида
        /// </summary>
        public IList<Column> XceedColumns
        {
            get
            {
                // A new set of Column objects is created on every read, so changes made to an
                // earlier result do not carry over.
                List<Column> cols = new List<Column>();
                foreach (ColumnInfo cfg_col in Columns)
                {
                    Column col = new Column(cfg_col.Name, cfg_col.Title, null);

                    col.Width = cfg_col.Width; // Ширину ставить перед Visible иначе при настройке ширину изменить не получится
                    col.ReadOnly = cfg_col.IsReadOnly;
                    col.Visible = cfg_col.IsVisible;
                    // An explicit template takes precedence over the one chosen by column type,
                    // and is used for both the cells and the group header value.
                    if (cfg_col.Template == null)
                        SetXceedColumnType(col, cfg_col.ColumnType);
                    else
                    {
                        col.CellContentTemplate = cfg_col.Template;
                        col.GroupValueTemplate = cfg_col.Template;
                    }
                    cols.Add(col);
                }

                return cols;
            }
        }
        #endregion
        /// <summary>
        /// A single static logger is shared by all instances.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(ConfigGrid));
        

        #region Настройки гридов

        /// <summary>
        /// Shared by all instances and keyed by FullName, so grids with the same name and context
        /// get the same ConfigGridHost object.
        /// </summary>
        static Hashtable _config_hash = new Hashtable();

        public static Dictionary<string, bool> ConvertStateGroups(Dictionary<string, IList> groups)
        {
            // A null input gives null rather than an empty dictionary.
            if (groups == null) return null;

            var res = new Dictionary<string, bool>();
            foreach (var item in groups.Keys)
            {
                // Each value list must hold a bool at index 1, otherwise the indexing or the cast
                // throws; for example {"A": [x, true]} becomes {"A": true}.
                res.Add(item, (bool)groups[item][1]);
            }
            return res;
        }
        public static ConfigGridHost LoadConfigHost(ConfigGrid config_grid)
        {
            _log.DebugFormat("Load grid '{0}' settings...", config_grid.FullName);

            // The cache is checked before the file, so once a grid's full name is cached (by an earlier
            // load or a save), its file is not read again during this run.
            if (_config_hash.ContainsKey(config_grid.FullName))
                return _config_hash[config_grid.FullName] as ConfigGridHost;

            // A missing folder or file is not an error; the method just returns a new empty host.
            if (new DirectoryInfo(config_grid.GridDirectory).Exists
                && System.IO.File.Exists(config_grid.HostFileName))
            {
                try
                {
                    // The dictionary type is passed as an extra known type so the serializer can
                    // handle the StateGroups member.
                    XmlSerializer s = new XmlSerializer(typeof(ConfigGridHost), new Type[] { typeof(SerializableDictionary<string, bool>) });
                    System.IO.StreamReader myReader = new System.IO.StreamReader(config_grid.HostFileName, System.Text.Encoding.Default);
                    // DTD processing is prohibited and there is no resolver, so the file cannot
                    // pull in external entities.
                    XmlReader xmlReader = XmlReader.Create(myReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                    ConfigGridHost c = s.Deserialize(xmlReader) as ConfigGridHost;
                    myReader.Close();
                    // A host read from the file is returned without being cached here, because
                    // AddHash is called only from SaveConfigHost.
                    return c;
                }
                catch (Exception e)
                {
                    // Any read or parse failure is logged and the method falls through to an empty
                    // host, so callers never see the exception.
                    _log.Error(string.Format("Error on load grid {0}", config_grid.FullName), e);
                }
            }
            return new ConfigGridHost();
        }

        public static void SaveConfigHost(ConfigGrid config_grid, ConfigGridHost config)
        {
            _log.DebugFormat(string.Format("Save grid '{0}' settings", config_grid.FullName));

            try
            {
                // Creates the settings folder on the first save, since LoadConfigHost only reads
                // it when it already exists.
                if (!Directory.Exists(config_grid.GridDirectory))
                    Directory.CreateDirectory(config_grid.GridDirectory);

                XmlSerializer s = new XmlSerializer(typeof(ConfigGridHost), new Type[] { typeof(SerializableDictionary<string, bool>) });
                // Overwrites any existing file, using the same encoding that LoadConfigHost reads
                // with.
                StreamWriter sw = new StreamWriter(config_grid.HostFileName, false, Encoding.Default);

                s.Serialize(sw, config);
                sw.Close();

                // The cache is updated only after a successful write, so later loads for this
                // FullName return this same object without reading the file.
                AddHash(config_grid.FullName, config);
            }
            catch (Exception e)
            {
                _log.Error(string.Format("Error on save grid {0}", config_grid.FullName), e);
            }
        }

        /// <summary>
        /// Добавить в хэш
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        static void AddHash(string key, ConfigGridHost value)
        {
            // Inserts the value or replaces an existing one, so saving the same grid again never
            // fails on a duplicate key.
            if (_config_hash.ContainsKey(key))
                _config_hash[key] = value;
            else
                _config_hash.Add(key, value);
        }

        /// <summary>
        /// Загрузить настрйоки гридов
        /// </summary>
        public void LoadConfig()
        {
            // Reading GroupDescriptions here builds and caches it. A grid without groups never
            // loads a host, so _cfg stays null and SaveConfig does nothing for it.
            if (GroupDescriptions != null && GroupDescriptions.Count > 0)
            {
                _cfg = LoadConfigHost(this);
               
                // The stored value overrides the one given to the constructor; an empty host
                // supplies its own defaults.
                this.IsGroupExpanded = _cfg.IsGroupExpanded;
                this.StateGroups = SerializableDictionary<string, bool>.Convert(_cfg.StateGroups);
            }
        }

        /// <summary>
        /// Сохранить насройки грида
        /// </summary>
        public void SaveConfig()
        {
            // Only a grid that loaded a host in LoadConfig can save, so LoadConfig has to run
            // first.
            if (_cfg != null)
            {
                // _cfg may be the cached object shared with other grids of the same FullName, so
                // these assignments also change what those grids see.
                _cfg.IsGroupExpanded = this.IsGroupExpanded;
                _cfg.StateGroups = SerializableDictionary<string, bool>.Convert(this.StateGroups);

                SaveConfigHost(this, _cfg);
            }
        }

        #endregion

        #region Запросы источнику данных
        private string _name = string.Empty;
        private string _context = string.Empty;
        
        private List<ColumnInfo> _columns = new List<ColumnInfo>();
        private List<GroupInfo> _groups = new List<GroupInfo>();
        
        private ColumnInfo _defaultSearch;

        /// <summary>
        /// Keeps the constructor's expansion value, while IsGroupExpanded can later be replaced by
        /// LoadConfig.
        /// </summary>
        public bool _default_IsGroupExpanded;

        /// <summary>
        /// Set only by LoadConfig, and stays null until then.
        /// </summary>
        private ConfigGridHost _cfg;

        public ConfigGrid(IEnumerable<ColumnInfo> columns)
        {
            // The columns are copied into the grid's own list, so later changes to the passed
            // sequence are not seen.
            _columns.AddRange(columns);
        }

        public ConfigGrid(IEnumerable<ColumnInfo> columns, IEnumerable<GroupInfo> groups)
            : this(columns)
        {
            _groups.AddRange(groups);
        }

        public ConfigGrid(IEnumerable<ColumnInfo> columns, ColumnInfo defaultSearch)
            : this(columns)
        {
            this._defaultSearch = defaultSearch;
        }

        public ConfigGrid(IEnumerable<ColumnInfo> columns, IEnumerable<GroupInfo> groups, ColumnInfo defaultSearch)
            : this(columns, groups)
        {
            this._defaultSearch = defaultSearch;
        }

        public ConfigGrid(IEnumerable<ColumnInfo> columns, IEnumerable<GroupInfo> groups, bool isGroupExpanded)
            : this(columns, groups)
        {
            _default_IsGroupExpanded = isGroupExpanded;

            // Starts the current state at the default; LoadConfig may replace it with the saved
            // state.
            IsGroupExpanded = isGroupExpanded;
        }

        public ConfigGrid(IEnumerable<ColumnInfo> columns, IEnumerable<GroupInfo> groups, bool isGroupExpanded, ColumnInfo defaultSearch)
            : this(columns, groups, isGroupExpanded)
        {
            this._defaultSearch = defaultSearch;
        }
        #endregion

        #region События

        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check until it is
        /// replaced.
        /// </summary>
        public VGridBase.ResizeColumns OnResizeColumns = (double width, ColumnCollection columns) => { };        

        #endregion

        /// <summary>
        /// Для заданной колонки грида уставанвливает шаблон для отображания
        /// </summary>
        /// <param name="xcdcolumn">Колонка</param>
        /// <param name="type">Тип колонки</param>
        private void SetXceedColumnType(Column xcdcolumn, ColumnTypes type)
        {
            // Each known type sets a matching pair of cell and group-value templates.
            switch (type)
            {
                case ColumnTypes.Currency:
                    xcdcolumn.CellContentTemplate = CurrencyCellTemplate;
                    xcdcolumn.GroupValueTemplate = CurrencyGroupValueTemplate;
                    break;

                case ColumnTypes.Currency1K:
                    xcdcolumn.CellContentTemplate = Currency1KCellTemplate;
                    xcdcolumn.GroupValueTemplate = Currency1KGroupValueTemplate;
                    break;

                case ColumnTypes.Date:
                    xcdcolumn.CellContentTemplate = DateCellTemplate;
                    xcdcolumn.GroupValueTemplate = DateGroupValueTemplate;
                    break;

                case ColumnTypes.DateTime:
                    xcdcolumn.CellContentTemplate = DateTimeCellTemplate;
                    xcdcolumn.GroupValueTemplate = DateTimeGroupValueTemplate;
                    break;

                case ColumnTypes.String:
                    xcdcolumn.CellContentTemplate = StringCellTemplate;
                    xcdcolumn.GroupValueTemplate = StringGroupValueTemplate;
                    break;

                case ColumnTypes.Boolean:
                    xcdcolumn.CellContentTemplate = BooleanCellTemplate;
                    xcdcolumn.GroupValueTemplate = BooleanGroupValueTemplate;
                    break;

                case ColumnTypes.Number:
                    xcdcolumn.CellContentTemplate = NumberCellTemplate;
                    xcdcolumn.GroupValueTemplate = NumberGroupValueTemplate;
                    break;

                case ColumnTypes.Image:
                    xcdcolumn.CellContentTemplate = ImageCellTemplate;
                    xcdcolumn.GroupValueTemplate = ImageGroupValueTemplate;
                    break;

                // Any other type leaves the column's templates unset, so the grid's own default
                // display is used.
                default:
                    break;
            }
        }

        #region Шаблоны для вывода типа колонок

        /// <summary>
        /// Возвращает шаблон по имени
        /// </summary>
        /// <param name="name">Имя шаблона</param>
        /// <returns></returns>
        private static DataTemplate FindTemplateByName(string name)
        {
            // Needs Application.Current.MainWindow to exist. FindResource throws when the key is
            // not found, and the as cast yields null when the resource is not a DataTemplate.
            return Application.Current.MainWindow.FindResource(name) as DataTemplate;
        }

        #region Денежные суммы

        /// <summary>
        /// Every getter here does a fresh resource lookup, and the cell and group-value templates
        /// of a type use the same resource key.
        /// </summary>
        public static DataTemplate CurrencyCellTemplate { get { return FindTemplateByName("CurrencyCell"); } }

        public static DataTemplate CurrencyGroupValueTemplate { get { return FindTemplateByName("CurrencyCell"); } }

        public static DataTemplate Currency1KCellTemplate { get { return FindTemplateByName("Currency1KCell"); } }

        public static DataTemplate Currency1KGroupValueTemplate { get { return FindTemplateByName("Currency1KCell"); } }

        #endregion

        #region Дата и время

        public static DataTemplate DateCellTemplate { get { return FindTemplateByName("DateCell"); } }

        public static DataTemplate DateGroupValueTemplate { get { return FindTemplateByName("DateCell"); } }

        public static DataTemplate DateTimeCellTemplate { get { return FindTemplateByName("DateTimeCell"); } }

        public static DataTemplate DateTimeGroupValueTemplate { get { return FindTemplateByName("DateTimeCell"); } }

        #endregion

        #region Строковые шаблоны

        public static DataTemplate StringCellTemplate { get { return FindTemplateByName("StringCell"); } }

        public static DataTemplate StringGroupValueTemplate { get { return FindTemplateByName("StringCell"); } }

        #endregion

        #region Булевы шаблоны

        public static DataTemplate BooleanCellTemplate { get { return FindTemplateByName("BooleanCell"); } }

        public static DataTemplate BooleanGroupValueTemplate { get { return FindTemplateByName("BooleanCell"); } }

        #endregion

        #region Числовые шаблоны

        public static DataTemplate NumberCellTemplate { get { return FindTemplateByName("NumberCell"); } }

        #endregion

        #region Шаблоны для картинок

        public static DataTemplate ImageCellTemplate { get { return FindTemplateByName("ImageCell"); } }

        public static DataTemplate ImageGroupValueTemplate { get { return FindTemplateByName("ImageCell"); } }

        public static DataTemplate NumberGroupValueTemplate { get { return FindTemplateByName("NumberCell"); } }

        #endregion

        #endregion

        /// <summary>
        /// Null or empty values are ignored, so a name cannot be reset to empty once it has been
        /// set.
        /// </summary>
        private void SetName(string name)
        {
            if (!string.IsNullOrEmpty(name))
                _name = name;
        }

        /// <summary>
        /// Same rule as SetName: an empty context is ignored, which keeps a previously set context
        /// in FullName.
        /// </summary>
        private void SetContext(string context)
        {
            if (!string.IsNullOrEmpty(context))
                _context = context;
        }

        private string GetGridDirectory()
        {
            // Settings live in a "Grid" subfolder of AppConfig.ConfigDir under the user's roaming
            // application-data folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppConfig.ConfigDir + "\\Grid");
        }
    }    
}
