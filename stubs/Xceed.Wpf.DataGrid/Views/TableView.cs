// Stand-in for the Xceed DataGrid for WPF (the grid's view); see DataGridControl.cs.
using System.Collections.ObjectModel;
using System.Windows;

namespace Xceed.Wpf.DataGrid.Views
{
    /// <summary>The grid's view: the footer templates shown below the rows.</summary>
    public class TableView
    {
        private readonly ObservableCollection<DataTemplate> _fixedFooters = new ObservableCollection<DataTemplate>();

        public ObservableCollection<DataTemplate> FixedFooters
        {
            get { return _fixedFooters; }
        }
    }
}
