/*
 * Describes one grid column: bound name, title, width, type, sort position and direction,
 * read-only and visible flags, and an optional cell template. Constructors chain into shorter
 * overloads, each adding a few fields. Fields that are not set keep their defaults: width 0, sort
 * index -1, read-only true, visible true, and the default ColumnType and ListSortDirection values.
 */
using System.ComponentModel;
using System.Windows;

namespace GALRIRIX.UIBase
{
    public class ColumnInfo
    {
        public string Name;
        public string Title;
        public int Width;

        /// <summary>
        /// Stays -1 unless one of the sorting constructors sets it.
        /// </summary>
        public int SortIndex = -1;

        public ListSortDirection SortDirection;

        public bool IsReadOnly = true;

        public DataTemplate Template;

        public ColumnTypes ColumnType;

        public bool IsVisible = true;

        public ColumnInfo(string name, string title)
        {
            Name = name;
            Title = title;
        }

        public ColumnInfo(string name, string title, int width) : this(name, title)
        {
            Width = width;
        }

        public ColumnInfo(string name, string title, ColumnTypes type) : this(name, title)
        {
            ColumnType = type;
        }

        public ColumnInfo(string name, string title, int width, ColumnTypes type) : this(name, title, width)
        {
            ColumnType = type;
        }

        public ColumnInfo(string name, string title, int width, ColumnTypes type, bool isreadonly) : this(name, title, width, type)
        {
            IsReadOnly = isreadonly;
        }

        /// <summary>
        /// The template key is resolved with TryFindResource from the main window, which searches
        /// that window's resources and then the application's. A missing key, or a resource that is
        /// not a DataTemplate, leaves Template null, and IsReadOnly stays true.
        /// </summary>
        public ColumnInfo(string name, string title, int width, ColumnTypes type, string template) : this(name, title, width)
        {
            ColumnType = type;
            Template = Application.Current.MainWindow.TryFindResource(template) as DataTemplate;
        }

        /// <summary>
        /// There is no width argument here, so Width stays 0 unless the six-argument overload sets
        /// it afterwards.
        /// </summary>
        public ColumnInfo(string name, string title, ColumnTypes type, int sortindex, ListSortDirection sortdirection)
            : this(name, title, type)
        {
            SortIndex = sortindex;
            SortDirection = sortdirection;
        }

        public ColumnInfo(string name, string title, int width, ColumnTypes type, int sortindex, ListSortDirection sortdirection)
            : this(name, title, type, sortindex, sortdirection)
        {
            Width = width;
        }

        /// <summary>
        /// The chain runs 7 → 6 → 5 → 3 → 2 arguments, each step adding its own fields. For
        /// example, width 120, sort index 0 ascending and visible false end with all of them set
        /// and IsReadOnly still true.
        /// </summary>
        public ColumnInfo(string name, string title, int width, ColumnTypes type, int sortindex, ListSortDirection sortdirection, bool isvisible)
            : this(name, title, width, type, sortindex, sortdirection)
        {
            IsVisible = isvisible;
        }

        public ColumnInfo(string name, string title, bool isreadonly) : this(name, title)
        {
            IsReadOnly = isreadonly;
        }
    }
}
