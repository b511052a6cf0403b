// Stand-in for the Xceed DataGrid for WPF: the arguments of the cell editing and validation events.
using System.Windows;

namespace Xceed.Wpf.DataGrid
{
    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);

    public delegate void CellValidationErrorRoutedEventHandler(object sender, CellValidationErrorRoutedEventArgs e);

    /// <summary>Arguments of an event whose handler can cancel the action, e.g. EditBeginning.</summary>
    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>A failed check of a cell's value.</summary>
    public class CellValidationError
    {
        public CellValidationError(Cell cellInError)
        {
            CellInError = cellInError;
        }

        public Cell CellInError { get; private set; }
    }

    public class CellValidationErrorRoutedEventArgs : RoutedEventArgs
    {
        public CellValidationErrorRoutedEventArgs(RoutedEvent routedEvent, object source, CellValidationError cellValidationError)
            : base(routedEvent, source)
        {
            CellValidationError = cellValidationError;
        }

        public CellValidationError CellValidationError { get; private set; }
    }
}
