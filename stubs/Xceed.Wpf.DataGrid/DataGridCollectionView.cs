// Stand-in for the Xceed DataGrid for WPF (collection view and grouping); see DataGridControl.cs.
using System;
using System.Collections;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// A list view over the source list (filter, sort, groups) that is also a read-only IList of the
    /// items it shows.
    /// </summary>
    public class DataGridCollectionView : ListCollectionView, IList
    {
        public DataGridCollectionView(IList list)
            : base(list)
        {
        }

        object IList.this[int index]
        {
            get { return GetItemAt(index); }
            set { throw new NotSupportedException(); }
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        bool IList.IsFixedSize
        {
            get { return true; }
        }

        int IList.Add(object value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        void IList.Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            Remove(GetItemAt(index));
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (var item in (IEnumerable)this)
                array.SetValue(item, index++);
        }
    }

    /// <summary>Groups by a field; SortComparer orders the groups.</summary>
    public class DataGridGroupDescription : PropertyGroupDescription
    {
        public DataGridGroupDescription(string propertyName)
            : base(propertyName)
        {
        }

        public IComparer SortComparer
        {
            get { return CustomSort; }
            set { CustomSort = value; }
        }
    }
}
