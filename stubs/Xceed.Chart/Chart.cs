// Stand-in for the Xceed Chart library (namespaces Xceed.Chart, Xceed.Chart.Core and
// Xceed.Chart.GraphicsCore), which is not served. It holds only the members the report code calls.
// ChartControl.ImageExport.RenderToBitmap draws the series it was given with System.Drawing: the
// background, a value grid, the X labels, and each area series with its fill, border, markers and
// value labels.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Xceed.Chart.Core;
using Xceed.Chart.GraphicsCore;

namespace Xceed.Chart.GraphicsCore
{
	/// <summary>Values in the order of System.Drawing.Drawing2D.DashStyle.</summary>
	public enum LinePattern { Solid, Dash, Dot, DashDot, DashDotDot }

	public class FillEffect
	{
		public Color Color { get; set; } = Color.White;

		public float TransparencyPercent { get; private set; }

		public void SetSolidColor(Color color) { Color = color; }

		public void SetTransparencyPercent(float percent) { TransparencyPercent = percent; }

		internal Brush CreateBrush()
		{
			return new SolidBrush(Color.FromArgb((int)(Color.A * (100f - TransparencyPercent) / 100f), Color));
		}
	}

	public class LineProperties
	{
		public Color Color { get; set; } = Color.Black;

		public LinePattern Pattern { get; set; }

		public int Width { get; set; } = 1;

		internal Pen CreatePen()
		{
			return new Pen(Color, Width) { DashStyle = (DashStyle)Pattern };
		}
	}
}

namespace Xceed.Chart.Core
{
	public enum MarginMode { Fit, Stretch }

	public enum StandardAxis { PrimaryY, PrimaryX, Depth }

	public enum ChartWallType { Back, Floor, Front }

	public enum PredefinedTextLayout { Horizontal }

	public enum PredefinedProjection { Orthogonal }

	public enum SeriesType { Area }

	/// <summary>
	/// Only None exists here, and no legend is drawn in any case, whereas the library draws a
	/// legend for its other modes.
	/// </summary>
	public enum SeriesLegendMode { None }

	public enum DataLabelsMode { None, Every }

	/// <summary>
	/// Only Cylinder exists here, and AreaSeries draws every marker as a flat ellipse whatever its
	/// style, where the library draws the named shape.
	/// </summary>
	public enum PointStyle { Cylinder }

	public class Backplane
	{
		public bool Visible { get; set; }

		public FillEffect FillEffect { get; } = new FillEffect();
	}

	public class ChartText
	{
		public Font Font { get; set; }

		public bool TextOverlapsImage { get; set; }

		public Backplane Backplane { get; } = new Backplane();

		internal Font FontOrDefault => Font ?? SystemFonts.DefaultFont;
	}

	public class DimensionScale
	{
		public bool AutoLabels { get; set; } = true;

		public bool DisplayDataPointsBetweenTicks { get; set; } = true;
	}

	public class Axis
	{
		private readonly HashSet<ChartWallType> _majorAtWalls = new HashSet<ChartWallType>();

		public ChartText Text { get; } = new ChartText();

		public bool Visible { get; set; } = true;

		public DimensionScale DimensionScale { get; } = new DimensionScale();

		public List<string> Labels { get; } = new List<string>();

		public PredefinedTextLayout TextLayout { get; private set; }

		public void SetMajorShowAtWall(ChartWallType wall, bool show)
		{
			if (show) _majorAtWalls.Add(wall); else _majorAtWalls.Remove(wall);
		}

		public void SetPredefinedTextLayout(PredefinedTextLayout layout) { TextLayout = layout; }

		internal bool ShowsMajorAt(ChartWallType wall) => _majorAtWalls.Contains(wall);
	}

	/// <summary>
	/// Its settings are only stored: Chart.Draw draws no walls or wall borders, while the library
	/// draws the visible walls of the chart.
	/// </summary>
	public class Wall
	{
		public bool Visible { get; set; } = true;

		public float Width { get; set; }

		public LineProperties Border { get; } = new LineProperties();
	}

	public class Walls
	{
		private readonly Dictionary<ChartWallType, Wall> _walls = new Dictionary<ChartWallType, Wall>();

		public Wall GetWall(ChartWallType type)
		{
			Wall wall;
			if (!_walls.TryGetValue(type, out wall)) _walls[type] = wall = new Wall();
			return wall;
		}
	}

	/// <summary>
	/// The projection is only stored; drawing is always flat and two-dimensional, whereas the
	/// library renders the chart in the chosen projection.
	/// </summary>
	public class View
	{
		public PredefinedProjection Projection { get; private set; }

		public void SetPredefinedProjection(PredefinedProjection projection) { Projection = projection; }
	}

	public class Legend
	{
		public SeriesLegendMode Mode { get; set; }
	}

	public class DataLabels
	{
		public DataLabelsMode Mode { get; set; }

		/// <summary>Distance of the label above its point, in percent of the plot height.</summary>
		public float ArrowLength { get; set; }

		public ChartText Text { get; } = new ChartText();

		public int DrawEvery { get; set; } = 1;

		/// <summary>"&lt;value&gt;" stands for the point's value.</summary>
		public string Format { get; set; } = "<value>";
	}

	public class Markers
	{
		public bool Visible { get; set; }

		public PointStyle Style { get; set; }

		/// <summary>Marker size in percent of the plot width.</summary>
		public float Width { get; set; }

		public float Height { get; set; }

		public FillEffect FillEffect { get; } = new FillEffect();
	}

	public abstract class Series
	{
		public Legend Legend { get; } = new Legend();

		public List<double> Values { get; } = new List<double>();

		public void Add(double value) { Values.Add(value); }

		internal abstract void Draw(Graphics g, RectangleF plot, Func<int, float> x, Func<double, float> y);
	}

	public class AreaSeries : Series
	{
		public LineProperties AreaBorder { get; } = new LineProperties();

		public FillEffect AreaFillEffect { get; } = new FillEffect();

		public DataLabels DataLabels { get; } = new DataLabels();

		public Markers Markers { get; } = new Markers();

		internal override void Draw(Graphics g, RectangleF plot, Func<int, float> x, Func<double, float> y)
		{
			if (Values.Count == 0) return;
			var points = Values.Select((v, i) => new PointF(x(i), y(v))).ToArray();
			float baseline = y(0);

			var area = new List<PointF> { new PointF(points[0].X, baseline) };
			area.AddRange(points);
			area.Add(new PointF(points[points.Length - 1].X, baseline));
			using (var brush = AreaFillEffect.CreateBrush()) g.FillPolygon(brush, area.ToArray());
			using (var pen = AreaBorder.CreatePen())
			{
				if (points.Length > 1) g.DrawLines(pen, points);
			}

			if (Markers.Visible)
			{
				float w = Math.Max(3f, plot.Width * Markers.Width / 100f), h = Math.Max(3f, plot.Width * Markers.Height / 100f);
				using (var brush = Markers.FillEffect.CreateBrush())
				using (var pen = new Pen(AreaBorder.Color))
				{
					foreach (var p in points)
					{
						g.FillEllipse(brush, p.X - w / 2, p.Y - h / 2, w, h);
						g.DrawEllipse(pen, p.X - w / 2, p.Y - h / 2, w, h);
					}
				}
			}

			if (DataLabels.Mode != DataLabelsMode.Every) return;
			var font = DataLabels.Text.FontOrDefault;
			float lift = plot.Height * DataLabels.ArrowLength / 100f;
			using (var textBrush = new SolidBrush(Color.Black))
			using (var backBrush = DataLabels.Text.Backplane.FillEffect.CreateBrush())
			{
				for (int i = 0; i < points.Length; i += Math.Max(1, DataLabels.DrawEvery))
				{
					var text = DataLabels.Format.Replace("<value>", Values[i].ToString("#,##0.##"));
					var size = g.MeasureString(text, font);
					var box = new RectangleF(points[i].X - size.Width / 2, points[i].Y - lift - size.Height, size.Width, size.Height);
					if (DataLabels.Text.Backplane.Visible) g.FillRectangle(backBrush, box);
					g.DrawString(text, font, textBrush, box.Location);
				}
			}
		}
	}

	public class SeriesCollection : List<Series>
	{
		/// <summary>
		/// The type is ignored and the new series is always an AreaSeries, where the library
		/// returns a series of the requested type.
		/// </summary>
		public Series Add(SeriesType type)
		{
			var series = new AreaSeries();
			Add(series);
			return series;
		}
	}

	public class Chart
	{
		private readonly Dictionary<StandardAxis, Axis> _axes = new Dictionary<StandardAxis, Axis>();

		public MarginMode MarginMode { get; set; }

		/// <summary>Plot area in percent of the control: left, top, width, height.</summary>
		public RectangleF Margins { get; set; } = new RectangleF(10f, 10f, 80f, 80f);

		public Walls Walls { get; } = new Walls();

		public View View { get; } = new View();

		public SeriesCollection Series { get; } = new SeriesCollection();

		public Axis Axis(StandardAxis axis)
		{
			Axis result;
			if (!_axes.TryGetValue(axis, out result)) _axes[axis] = result = new Axis();
			return result;
		}

		internal void Draw(Graphics g, Size size)
		{
			var plot = new RectangleF(size.Width * Margins.X / 100f, size.Height * Margins.Y / 100f,
				size.Width * Margins.Width / 100f, size.Height * Margins.Height / 100f);
			int count = Series.Count == 0 ? 0 : Series.Max(s => s.Values.Count);
			if (count == 0) return;

			var values = Series.SelectMany(s => s.Values).ToList();
			double min = Math.Min(0d, values.Min()), max = Math.Max(0d, values.Max());
			if (max == min) max = min + 1d;
			Func<int, float> x = i => count == 1 ? plot.Left + plot.Width / 2f : plot.Left + plot.Width * i / (count - 1);
			Func<double, float> y = v => (float)(plot.Bottom - plot.Height * (v - min) / (max - min));

			var xAxis = Axis(StandardAxis.PrimaryX);
			var yAxis = Axis(StandardAxis.PrimaryY);
			using (var gridPen = new Pen(Color.LightGray))
			using (var axisPen = new Pen(Color.Black))
			using (var textBrush = new SolidBrush(Color.Black))
			{
				if (yAxis.Visible)
				{
					for (int k = 0; k <= 5; k++)
					{
						double v = min + (max - min) * k / 5;
						if (yAxis.ShowsMajorAt(ChartWallType.Back)) g.DrawLine(gridPen, plot.Left, y(v), plot.Right, y(v));
						var text = v.ToString("#,##0.##");
						var size2 = g.MeasureString(text, yAxis.Text.FontOrDefault);
						g.DrawString(text, yAxis.Text.FontOrDefault, textBrush, plot.Left - size2.Width - 2f, y(v) - size2.Height / 2f);
					}
					g.DrawLine(axisPen, plot.Left, plot.Top, plot.Left, plot.Bottom);
				}
				if (xAxis.Visible)
				{
					for (int i = 0; i < count && i < xAxis.Labels.Count; i++)
					{
						if (xAxis.ShowsMajorAt(ChartWallType.Back)) g.DrawLine(gridPen, x(i), plot.Top, x(i), plot.Bottom);
						var size2 = g.MeasureString(xAxis.Labels[i], xAxis.Text.FontOrDefault);
						g.DrawString(xAxis.Labels[i], xAxis.Text.FontOrDefault, textBrush, x(i) - size2.Width / 2f, plot.Bottom + 2f);
					}
					g.DrawLine(axisPen, plot.Left, y(0), plot.Right, y(0));
				}
			}

			foreach (var series in Series) series.Draw(g, plot, x, y);
		}
	}
}

namespace Xceed.Chart
{
	/// <summary>Holds the key the program sets; the stand-in checks no licence.</summary>
	public static class Licenser
	{
		public static string LicenseKey { get; set; }
	}

	/// <summary>
	/// BevelWidth is only stored; RenderToBitmap draws no frame around the chart, unlike the
	/// library's standard frame.
	/// </summary>
	public class StandardFrame
	{
		public int BevelWidth { get; set; }
	}

	public class Background
	{
		public FillEffect FillEffect { get; } = new FillEffect();

		public StandardFrame StandardFrame { get; } = new StandardFrame();
	}

	public class ChartSettings
	{
		public bool EnableAntialiasing { get; set; } = true;
	}

	public class ImageExport
	{
		private readonly ChartControl _control;

		internal ImageExport(ChartControl control) { _control = control; }

		/// <summary>Draws the control's charts onto the bitmap, over its whole size.</summary>
		public void RenderToBitmap(Bitmap bitmap)
		{
			using (var g = Graphics.FromImage(bitmap))
			{
				g.SmoothingMode = _control.Settings.EnableAntialiasing ? SmoothingMode.AntiAlias : SmoothingMode.None;
				using (var brush = _control.Background.FillEffect.CreateBrush()) g.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
				foreach (var chart in _control.Charts) chart.Draw(g, bitmap.Size);
			}
		}
	}

	public class ChartControl
	{
		public ChartControl()
		{
			Charts = new List<Core.Chart> { new Core.Chart() };
			ImageExport = new ImageExport(this);
		}

		public int Width { get; set; } = 400;

		public int Height { get; set; } = 300;

		public Background Background { get; } = new Background();

		public ChartSettings Settings { get; } = new ChartSettings();

		public List<Core.Chart> Charts { get; }

		public ImageExport ImageExport { get; }
	}
}
