/*
 * Describes grouping by a column at a given index, with an optional comparer. The title is copied
 * from the column's Title at construction, so later changes to the column's title are not picked
 * up.
 */
using System.Collections;

namespace GALRIRIX.UIBase
{
    public class GroupInfo
    {
        public string Title;

        public ColumnInfo Column;

        public int Index = -1;

        public IComparer Comparer;

        public GroupInfo(ColumnInfo column, int index)
        {
            Column = column;
            Index = index;
            Title = column.Title;
        }

        public GroupInfo(ColumnInfo column, int index, IComparer comparer) : this(column, index)
        {
            Comparer = comparer;
        }
    }
}
