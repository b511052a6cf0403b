// Stand-in for the WPF Toolkit DataVisualization chart (not served): a chart of line series over a
// date or number axis, drawn with WPF (axes, labels, lines, legend), for the charts of GALRIRIX.ZALTARIX.UI.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    [ContentProperty("Series")]
    public class Chart : Control
    {
        private static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.IndianRed, Brushes.SeaGreen, Brushes.DarkOrange, Brushes.MediumPurple };

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Chart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public Chart()
        {
            var series = new ObservableCollection<Series>();
            series.CollectionChanged += OnPartsChanged;
            Series = series;
            var axes = new ObservableCollection<Axis>();
            axes.CollectionChanged += OnPartsChanged;
            Axes = axes;
            MinHeight = 150;
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Collection<Series> Series { get; set; }

        public Collection<Axis> Axes { get; set; }

        private void OnPartsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (FrameworkElement part in e.NewItems)
                {
                    ((IChartPart)part).Owner = this;
                    AddLogicalChild(part);
                }
            }
            InvalidateVisual();
        }

        protected override IEnumerator LogicalChildren
        {
            get { return Series.Cast<object>().Concat(Axes).GetEnumerator(); }
        }

        /// <summary>
        /// Draws the title, axes, lines, points and legend directly in OnRender, so control
        /// templates and series styles play no part. The Toolkit's Chart instead builds its plot
        /// area and legend from its control template.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            double width = ActualWidth, height = ActualHeight;
            dc.DrawRectangle(Background ?? Brushes.White, null, new Rect(0, 0, width, height));
            double top = 8;
            if (Title != null)
            {
                FormattedText title = Text(Title.ToString(), 14);
                dc.DrawText(title, new Point((width - title.Width) / 2, top));
                top += title.Height + 6;
            }
            var series = Series.Where(s => s.Visibility == Visibility.Visible).ToList();
            var points = series.Select(s => s.Points().ToList()).ToList();
            var all = points.SelectMany(p => p).ToList();
            double legendWidth = series.Count == 0 ? 0 : series.Max(s => Text(Convert.ToString(s.Title), 11).Width) + 30;
            var plot = new Rect(60, top, Math.Max(10, width - 70 - legendWidth), Math.Max(10, height - top - 36));
            var pen = new Pen(Brushes.Gray, 1);
            dc.DrawLine(pen, plot.BottomLeft, plot.BottomRight);
            dc.DrawLine(pen, plot.BottomLeft, plot.TopLeft);
            DateTimeAxis dateAxis = Axes.OfType<DateTimeAxis>().FirstOrDefault();
            Axis valueAxis = Axes.FirstOrDefault(a => a.Orientation == AxisOrientation.Y);
            if (valueAxis != null && valueAxis.Title != null)
            {
                dc.DrawText(Text(valueAxis.Title.ToString(), 11), new Point(4, Math.Max(0, top - 16)));
            }
            if (all.Count > 0)
            {
                double minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
                double minY = Math.Min(0, all.Min(p => p.Y)), maxY = Math.Max(0, all.Max(p => p.Y));
                if (maxX == minX) { minX -= 1; maxX += 1; }
                if (maxY == minY) { maxY += 1; }
                Func<Point, Point> map = p => new Point(
                    plot.Left + (p.X - minX) / (maxX - minX) * plot.Width,
                    plot.Bottom - (p.Y - minY) / (maxY - minY) * plot.Height);
                bool dates = all.Any(p => p.IsDate);
                foreach (double x in Ticks(all.Select(p => p.X).Distinct().OrderBy(x => x).ToList(), dateAxis))
                {
                    Point at = map(new Point(x, minY));
                    dc.DrawLine(pen, at, new Point(at.X, at.Y + 4));
                    string label = dates ? DateTime.FromOADate(x).ToString(dateAxis != null && dateAxis.IntervalType == DateTimeIntervalType.Years ? "yyyy" : "MM.yyyy")
                                         : x.ToString("0.##", CultureInfo.CurrentCulture);
                    FormattedText text = Text(label, 10);
                    dc.DrawText(text, new Point(at.X - text.Width / 2, at.Y + 6));
                }
                foreach (double y in new[] { minY, 0, maxY }.Distinct())
                {
                    Point at = map(new Point(minX, y));
                    dc.DrawLine(new Pen(Brushes.LightGray, 1), at, new Point(plot.Right, at.Y));
                    FormattedText text = Text(y.ToString("0.##", CultureInfo.CurrentCulture), 10);
                    dc.DrawText(text, new Point(plot.Left - text.Width - 4, at.Y - text.Height / 2));
                }
                for (int i = 0; i < series.Count; i++)
                {
                    var line = new Pen(SeriesBrush(series[i], i), 2);
                    var mapped = points[i].OrderBy(p => p.X).Select(p => map(new Point(p.X, p.Y))).ToList();
                    for (int j = 1; j < mapped.Count; j++)
                    {
                        dc.DrawLine(line, mapped[j - 1], mapped[j]);
                    }
                    foreach (Point p in mapped)
                    {
                        dc.DrawEllipse(line.Brush, null, p, 3, 3);
                    }
                }
            }
            for (int i = 0; i < series.Count; i++)
            {
                var at = new Point(plot.Right + 12, plot.Top + i * 18);
                dc.DrawRectangle(SeriesBrush(series[i], i), null, new Rect(at.X, at.Y + 4, 10, 10));
                dc.DrawText(Text(Convert.ToString(series[i].Title), 11), new Point(at.X + 14, at.Y));
            }
        }

        /// <summary>
        /// Ticks at the points, or every Interval years/months of a date axis from the first point.
        /// </summary>
        private static Collections.Generic.IEnumerable<double> Ticks(Collections.Generic.List<double> xs, DateTimeAxis axis)
        {
            if (axis == null || axis.Interval <= 0 || xs.Count == 0 || xs.Count > 60)
            {
                return xs;
            }
            var ticks = new Collections.Generic.List<double>();
            DateTime first = DateTime.FromOADate(xs.First()), last = DateTime.FromOADate(xs.Last());
            for (int i = 0; ticks.Count < 60; i++)
            {
                int step = (int)axis.Interval * i;
                DateTime tick = axis.IntervalType == DateTimeIntervalType.Years ? first.AddYears(step) : first.AddMonths(step);
                if (tick > last)
                {
                    break;
                }
                ticks.Add(tick.ToOADate());
            }
            return ticks;
        }

        private static Brush SeriesBrush(Series series, int index)
        {
            return series.Background ?? Palette[index % Palette.Length];
        }

        private FormattedText Text(string text, double size)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), size, Foreground ?? Brushes.Black);
        }
    }

    internal interface IChartPart
    {
        Chart Owner { get; set; }
    }
}
