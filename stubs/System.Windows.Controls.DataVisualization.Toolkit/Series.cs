// Stand-in for the WPF Toolkit DataVisualization chart (not served): series, axes and data points.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// A change only invalidates the owning chart, which then redraws, and nothing happens before
    /// the series has an owner; the toolkit's series instead draw themselves through their own
    /// templates.
    /// </summary>
    public abstract class Series : Control, IChartPart
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Series), new PropertyMetadata(null, Redraw));

        static Series()
        {
            BackgroundProperty.OverrideMetadata(typeof(Series), new FrameworkPropertyMetadata(null, Redraw));
            VisibilityProperty.OverrideMetadata(typeof(Series), new FrameworkPropertyMetadata(Visibility.Visible, Redraw));
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        Chart IChartPart.Owner { get; set; }

        protected static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Chart owner = ((IChartPart)d).Owner;
            if (owner != null)
            {
                owner.InvalidateVisual();
            }
        }

        internal abstract Collections.Generic.IEnumerable<ChartPoint> Points();
    }

    /// <summary>
    /// Series of items whose IndependentValuePath gives X (a date or a number) and DependentValuePath Y.
    /// </summary>
    public abstract class DataPointSeries : Series
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(DataPointSeries), new PropertyMetadata(null, OnItemsSourceChanged));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string IndependentValuePath { get; set; }

        public string DependentValuePath { get; set; }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (DataPointSeries)d;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= series.OnItemsChanged;
            }
            var newItems = e.NewValue as INotifyCollectionChanged;
            if (newItems != null)
            {
                newItems.CollectionChanged += series.OnItemsChanged;
            }
            Redraw(d, e);
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Redraw(this, new DependencyPropertyChangedEventArgs());
        }

        internal override Collections.Generic.IEnumerable<ChartPoint> Points()
        {
            if (ItemsSource == null)
            {
                yield break;
            }
            foreach (object item in ItemsSource)
            {
                object x = Read(item, IndependentValuePath);
                object y = Read(item, DependentValuePath);
                if (x == null || y == null)
                {
                    continue;
                }
                bool isDate = x is DateTime;
                yield return new ChartPoint
                {
                    X = isDate ? ((DateTime)x).ToOADate() : Convert.ToDouble(x),
                    Y = Convert.ToDouble(y),
                    IsDate = isDate
                };
            }
        }

        /// <summary>
        /// Follows only dotted property names through TypeDescriptor, unlike the toolkit, which
        /// turns the path into a WPF binding that also takes indexers and attached properties; a
        /// missing property gives null, and Points then skips the item.
        /// </summary>
        private static object Read(object item, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return item;
            }
            foreach (string name in path.Split('.'))
            {
                if (item == null)
                {
                    return null;
                }
                PropertyDescriptor property = TypeDescriptor.GetProperties(item)[name];
                item = property == null ? null : property.GetValue(item);
            }
            return item;
        }
    }

    public class LineSeries : DataPointSeries
    {
    }

    internal struct ChartPoint
    {
        public double X;
        public double Y;
        public bool IsDate;
    }

    /// <summary>
    /// A point of a series.
    /// </summary>
    public abstract class DataPoint : Control
    {
    }

    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    /// <summary>
    /// Holds only Auto, Months and Years; the toolkit's enumeration also has Milliseconds through
    /// Weeks between them, so the numeric values of Months and Years differ from it.
    /// </summary>
    public enum DateTimeIntervalType
    {
        Auto,
        Months,
        Years
    }

    public abstract class Axis : Control, IChartPart
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Axis), new PropertyMetadata(null, Redraw));

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(AxisOrientation), typeof(Axis), new PropertyMetadata(AxisOrientation.None, Redraw));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public AxisOrientation Orientation
        {
            get { return (AxisOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        Chart IChartPart.Owner { get; set; }

        protected static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Chart owner = ((IChartPart)d).Owner;
            if (owner != null)
            {
                owner.InvalidateVisual();
            }
        }
    }

    /// <summary>
    /// Has no Minimum, Maximum or Interval here, unlike the toolkit's LinearAxis.
    /// </summary>
    public class LinearAxis : Axis
    {
    }

    /// <summary>
    /// Date axis with a tick every Interval units of IntervalType.
    /// </summary>
    public class DateTimeAxis : Axis
    {
        public static readonly DependencyProperty IntervalTypeProperty = DependencyProperty.Register(
            "IntervalType", typeof(DateTimeIntervalType), typeof(DateTimeAxis), new PropertyMetadata(DateTimeIntervalType.Auto, Redraw));

        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
            "Interval", typeof(double), typeof(DateTimeAxis), new PropertyMetadata(0.0, Redraw));

        public DateTimeIntervalType IntervalType
        {
            get { return (DateTimeIntervalType)GetValue(IntervalTypeProperty); }
            set { SetValue(IntervalTypeProperty, value); }
        }

        public double Interval
        {
            get { return (double)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }
    }
}
