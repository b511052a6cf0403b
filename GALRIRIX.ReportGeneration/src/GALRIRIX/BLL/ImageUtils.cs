/*
 * Renders a list of dated value series as a 640x480 PNG area chart, saves it into a folder and
 * returns the file name. CreateImage creates the folder if needed and gets the bitmap through
 * CreateGraphImage from XceedGraph. XceedGraph zeroes non-finite values, sets up a flat Xceed
 * chart and adds one area series per PeriodList, styled by that list's border settings.
 * CreateImageTag joins the folder and a returned name into a backslash path.
 */
using GALRIRIX.BLL;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Xceed.Chart.Core;
using Xceed.Chart.GraphicsCore;
using Xceed.Chart;


namespace GALRIRIX.BLL
{
    /// <summary>
    /// One plotted point: Value is drawn on Y, and Date supplies the X-axis label.
    /// </summary>
    public class Period
    {
        public virtual DateTime Date { get; set; }
        public virtual double Value { get; set; }
    }

    /// <summary>
    /// One chart series: the points in list order plus the border style of its area. The defaults
    /// are a solid black border one unit wide.
    /// </summary>
    public class PeriodList : List<Period>
    {
        private Color _BorderColor = Color.Black;
        public Color BorderColor
        {
            get { return _BorderColor; }
            set { _BorderColor = value; }
        }

        private LinePattern _BorderPattern = LinePattern.Solid;
        public LinePattern BorderPattern
        {
            get { return _BorderPattern; }
            set { _BorderPattern = value; }
        }

        private int _BorderWidth = 1;
        public int BorderWidth
        {
            get { return _BorderWidth; }
            set { _BorderWidth = value; }
        }

        public PeriodList(IEnumerable<Period> collection) : base(collection) { }
        public PeriodList() : base() { }
    }

    public class ImageUtils
    {
        /// <summary>
        /// Runs once before ImageUtils is first used, so the chart library has its license key
        /// before any ChartControl is built.
        /// </summary>
        static ImageUtils()
        {
            Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";
        }

        public static string CreateImage(List<PeriodList> data, string supportFolderName, string prefix, string postfix="")
        {
            if (!Directory.Exists(supportFolderName))
            {
                Directory.CreateDirectory(supportFolderName);
            }

            // The size is fixed here, so every image CreateImage produces is 640x480.
            Bitmap image = CreateGraphImage(640, 480, data);

            string imageFileName;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                ms.Flush();

                // Without a postfix, the current tick count makes the name. For example, prefix
                // "X" gives "faX" plus the ticks plus ".png". FileMode.Create then overwrites any
                // file that already has that name.
                imageFileName = String.Format("fa{0}{1}.png", prefix, string.IsNullOrEmpty(postfix) ? DateTime.Now.Ticks.ToString() : postfix);
                using (FileStream fs = new FileStream(Path.Combine(supportFolderName, imageFileName), FileMode.Create))
                {
                    if (ms.Length >= int.MaxValue)
                        throw new Exception("Размер картинки больше 2Г.");

                    // GetBuffer returns the stream's whole internal array, which can be longer
                    // than the data. Only the first Length bytes are written.
                    fs.Write(ms.GetBuffer(), 0, (int)ms.Length);
                }
            }

            return imageFileName;
        }

        private static Bitmap CreateGraphImage(int width, int height, List<PeriodList> data)
        {
            return XceedGraph(width, height, data);
        }

        private static Bitmap XceedGraph(int imageWidth, int imageHeight, List<PeriodList> data,
                                         string labelFormatString = "{0:#,###,###,###,##0}")
        {
            //фикс в связи с проблемами с графиком
            foreach (var d in data)
            {
                // This changes the caller's Period objects in place, because Period is a class.
                // After the call, NaN and infinity values read as 0 in the caller's lists too.
                for (int i = 0; i <= d.Count - 1; i++)
                {
                    if (Double.IsNaN(d[i].Value) || Double.IsInfinity(d[i].Value))
                    {
                        d[i].Value = 0;
                    }
                }
            }

            ChartControl oChart = new ChartControl();

            oChart.Width = imageWidth;
            oChart.Height = imageHeight;
            oChart.Background.FillEffect.SetSolidColor(Color.White);
            oChart.Background.StandardFrame.BevelWidth = 0;
            oChart.Settings.EnableAntialiasing = false;

            Xceed.Chart.Core.Chart c0 = null;

            // One font object is shared by both axes and by every series' data labels.
            Font xFont = new Font("Arial", 7.5f);

            c0 = oChart.Charts[0];
            c0.MarginMode = MarginMode.RectMeasuredInPercent;
            // The rectangle is read as percentages because of the MarginMode set on the line
            // above.
            c0.Margins = new RectangleF(6, 5, 88, 84);
            c0.Axis(StandardAxis.PrimaryY).Text.Font = xFont;
            c0.Axis(StandardAxis.PrimaryY).SetMajorShowAtWall(ChartWallType.Back, true);
            c0.Axis(StandardAxis.PrimaryX).Text.Font = xFont;
            c0.Axis(StandardAxis.PrimaryX).SetMajorShowAtWall(ChartWallType.Back, true);

            //выводим все подписи для оси Х
            ((AxisScale)(c0.Axis(StandardAxis.PrimaryX).DimensionScale)).AutoLabels = false;

            //выводим подписи для оси Х перпендикулярно
            c0.Axis(StandardAxis.PrimaryX).SetPredefinedTextLayout(PredefinedTextLayout.X90Degrees);

            //не сдвигать на 1 шаг значения и подписи относительно начала оси Х
            c0.Axis(StandardAxis.PrimaryX).DimensionScale.DisplayDataPointsBetweenTicks = false;

            // With the depth axis hidden, the walls hidden and the projection set to None, the
            // chart draws as a flat 2D plot.
            c0.Axis(StandardAxis.Depth).Visible = false;

            c0.Walls.GetWall(ChartWallType.Left).Visible = false;
            c0.Walls.GetWall(ChartWallType.Left).Width = 0;
            c0.Walls.GetWall(ChartWallType.Left).Border.Width = 0;

            c0.Walls.GetWall(ChartWallType.Base).Visible = false;
            c0.Walls.GetWall(ChartWallType.Base).Width = 0;
            c0.Walls.GetWall(ChartWallType.Base).Border.Width = 0;

            c0.Walls.GetWall(ChartWallType.Back).Visible = false;
            c0.Walls.GetWall(ChartWallType.Back).Width = 0;
            c0.Walls.GetWall(ChartWallType.Back).Border.Width = 0;

            c0.View.SetPredefinedProjection(PredefinedProjection.None);

            AreaSeries aSeries = null;

            foreach (var d in data)
            {
                // Each PeriodList becomes one area series, added in the order of the data list.
                aSeries = (AreaSeries)c0.Series.Add(SeriesType.Area);
                aSeries.Legend.Mode = SeriesLegendMode.None;

                aSeries.AreaBorder.Color = d.BorderColor;
                aSeries.AreaBorder.Pattern = d.BorderPattern;
                aSeries.AreaBorder.Width = d.BorderWidth;

                // A half-transparent white fill keeps overlapping areas apart mainly by their
                // borders.
                aSeries.AreaFillEffect.Color = Color.White;
                aSeries.AreaFillEffect.SetTransparencyPercent(50);

                aSeries.DataLabels.Mode = DataLabelsMode.Symbol;
                aSeries.DataLabels.ArrowLength = 2;
                aSeries.DataLabels.Text.Font = xFont;

                aSeries.Markers.Visible = true;
                aSeries.Markers.Style = PointStyle.Square;
                aSeries.Markers.Height = 0.6f;
                aSeries.Markers.Width = 0.6f;
                aSeries.Markers.FillEffect.SetSolidColor(Color.LightGray);

                // Labels are thinned by count/10, raised to at least 1, and then lowered by one
                // when 2 or more. Counts 5, 25 and 35 give 1, 1 and 2. So every count from 1 to 29
                // labels every point.
                int drawEvery = d.Count/10;
                if (drawEvery < 1)
                {
                    drawEvery++;
                }

                if (drawEvery >= 2)
                {
                    drawEvery--;
                }
                aSeries.DataLabels.DrawEvery = drawEvery;

                aSeries.DataLabels.Text.TextOverlapsImage = true;
                aSeries.DataLabels.Text.Backplane.Visible = true;
                aSeries.DataLabels.Text.Backplane.FillEffect.SetSolidColor(Color.White);

                int multiplier;
                // Only the exact string "{0:P}" selects percent mode. Values are then multiplied
                // by 100, so 0.25 is plotted and labelled as 25 %. Any other format plots the raw
                // values.
                if (labelFormatString == "{0:P}")
                {
                    aSeries.DataLabels.Format = "<value> %";
                    multiplier = 100;
                }
                else
                {
                    aSeries.DataLabels.Format = "<value>";
                    multiplier = 1;
                }
                for (int i = 0; i <= d.Count - 1; i++)
                {
                    aSeries.Add(d[i].Value*multiplier);
                    // Each point appends an X label in month.year form. A point in March shows
                    // "03." followed by its four-digit year.
                    c0.Axis(StandardAxis.PrimaryX).Labels.Add(d[i].Date.ToString("MM.yyyy"));
                }
            }

            // A 24-bit bitmap matches the control size, and the chart is rendered into it.
            var image = new Bitmap(oChart.Width, oChart.Height, PixelFormat.Format24bppRgb);
            oChart.ImageExport.RenderToBitmap(image);
            return image;
        }

        public static string CreateImageTag(string imageFilename, string supportFolderName)
        {
            // The result is folder, a backslash, then the name CreateImage returned.
            return String.Format("{0}\\{1}", supportFolderName, imageFilename);
        }
    }
}
