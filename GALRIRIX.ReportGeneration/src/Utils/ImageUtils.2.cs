/*
 * Renders lists of period values as a PNG area chart with the Xceed chart library, saves it into a
 * support folder and returns the generated file name. CreateImage creates the folder if needed,
 * gets a 640x480 bitmap through CreateGraphImage and XceedGraph, then writes the PNG bytes to
 * disk. XceedGraph first replaces NaN and infinite values in the passed lists with zero, so the
 * caller's data is changed in place. The static constructor sets the library license before any
 * chart is built. The other helpers build image paths or markup, and write and remove a temporary
 * watermark file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using Xceed.Chart;
using Xceed.Chart.Core;
using Xceed.Chart.GraphicsCore;


namespace GALRIRIX.ReportGeneration.Utils
{
    public class ImageUtils
    {
        
        
        /// <summary>
        /// Runs once, before the first static member is used, so the chart library is licensed
        /// before CreateImage builds a ChartControl.
        /// </summary>
        static ImageUtils()
        {
            // provide license key for the chart library
            Xceed.Chart.Licenser.LicenseKey = "<XCEED-CHART-LICENSE-KEY>";
        }
        

       
        /// <summary>
        /// Returns only the file name, not the full path, so callers must join it with
        /// supportFolderName, for example through CreateImageTag. The name is "fa" + prefix +
        /// postfix, and the current tick count stands in for postfix when it is null or empty:
        /// prefix "r1" and postfix "_a" give "far1_a.png". FileMode.Create overwrites an existing
        /// file of that name.
        /// </summary>
        public static string CreateImage(List<PeriodList> data, string supportFolderName, string prefix, string postfix = "")
        {
            if (!Directory.Exists(supportFolderName))
            {
                Directory.CreateDirectory(supportFolderName);
            }

            // Every image is drawn at a fixed 640x480 pixels.
            Bitmap image = CreateGraphImage(640, 480, data);
            string imageFileName;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                memoryStream.Flush();

                imageFileName = String.Format("fa{0}{1}.png", prefix, string.IsNullOrEmpty(postfix)? DateTime.Now.Ticks.ToString() : postfix); 
                using (FileStream file = new FileStream(Path.Combine(supportFolderName, imageFileName), FileMode.Create))
                {
                    // The int cast below needs the length to be under Int32.MaxValue, so a larger
                    // image throws instead of writing a cut-off byte count.
                    if (memoryStream.Length >= Int32.MaxValue)
                    {
                        throw new Exception("Размер картинки больше 2Г.");
                    }
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // data, so only Length bytes are written.
                    file.Write(memoryStream.GetBuffer(), 0, (int) memoryStream.Length);
                }
            }
            return imageFileName;
        }

        private static Bitmap CreateGraphImage(int width, int height, List<PeriodList> data)
        {
            return XceedGraph(width, height, data);
        }

        /// <summary>
        /// labelFormatString matters only when it equals "{0:P}": values are then multiplied by 100
        /// and labelled with a percent sign. Any other string, including the default, plots the raw
        /// values.
        /// </summary>
        private static Bitmap XceedGraph(int imageWidth, int imageHeight, List<PeriodList> data, 
            string labelFormatString = "{0:#,###,###,###,##0}")
        {
            // фиксация значений NaN и Infinity
            foreach (PeriodList periodList in data)
            {
                // Changes NaN and infinity to zero in the caller's lists, so the chart gets finite
                // values and the change is still there after CreateImage returns.
                for (int i = 0; i <= periodList.Count - 1; i++)
                {
                    if (Double.IsNaN(periodList[i].Value) || Double.IsInfinity(periodList[i].Value))
                    {
                        periodList[i].Value = 0;
                    }
                }

            }
            ChartControl chartControl = new ChartControl
            {
                Width = imageWidth,
                Height = imageHeight
            };

            chartControl.Background.FillEffect.SetSolidColor(System.Drawing.Color.White);
            chartControl.Background.StandardFrame.BevelWidth = 0;
            chartControl.Settings.EnableAntialiasing = false;
            Xceed.Chart.Core.Chart graphLine = null;
            Font font = new Font("Arial", 7.5F);
            // The first chart of the control is the single plot, and every series below is added
            // to it.
            graphLine = chartControl.Charts[0];

            graphLine.MarginMode = MarginMode.Percentage;
            // In percentage mode this rectangle puts the plot area 6% from the left and 5% from
            // the top, with 88% of the control's width and 84% of its height.
            graphLine.Margins = new RectangleF(6F, 5F, 88F, 84F);


            graphLine.Axis(StandardAxis.PrimaryY).Text.Font = font;
            graphLine.Axis(StandardAxis.PrimaryY).SetMajorShowAtWall(ChartWallType.Floor, true);

            graphLine.Axis(StandardAxis.PrimaryX).Text.Font = font;
            graphLine.Axis(StandardAxis.PrimaryX).SetMajorShowAtWall(ChartWallType.Floor, true);
            // Automatic labels are off, so the X axis shows only the month labels added for each
            // point below.
            graphLine.Axis(StandardAxis.PrimaryX).DimensionScale.AutoLabels = false;
            
            graphLine.Axis(StandardAxis.PrimaryX).SetPredefinedTextLayout(PredefinedTextLayout.AlignRight_45Degrees);
            graphLine.Axis(StandardAxis.PrimaryX).DimensionScale.DisplayDataPointsBetweenTicks = false;

            

            graphLine.Axis(StandardAxis.DepthZ).Visible = false;

            // The left, right and floor walls are hidden and given zero width and border, so no
            // wall frame is drawn around the plot.
            graphLine.Walls.GetWall(ChartWallType.Left).Visible = false;
            graphLine.Walls.GetWall(ChartWallType.Left).Width = 0F;
            graphLine.Walls.GetWall(ChartWallType.Left).Border.Width = 0;

            graphLine.Walls.GetWall(ChartWallType.Right).Visible = false;
            graphLine.Walls.GetWall(ChartWallType.Right).Width = 0F;
            graphLine.Walls.GetWall(ChartWallType.Right).Border.Width = 0;

            graphLine.Walls.GetWall(ChartWallType.Floor).Visible = false;
            graphLine.Walls.GetWall(ChartWallType.Floor).Width = 0F;
            graphLine.Walls.GetWall(ChartWallType.Floor).Border.Width = 0;

            graphLine.View.SetPredefinedProjection(PredefinedProjection.Perspective);

            foreach (PeriodList periodList in data)
            {
                AreaSeries gLine = null;
                // Each PeriodList becomes its own area series, using its own border color, pattern
                // and width over a half-transparent white fill.
                gLine = (AreaSeries)graphLine.Series.Add(Xceed.Chart.Core.SeriesType.Area);
                
                gLine.Legend.Mode = SeriesLegendMode.None; // легенду точно не надо выводить - по крайней мере с линией и ее именем 
                gLine.AreaBorder.Color = periodList.BorderColor;
                gLine.AreaBorder.Pattern = periodList.BorderPattern;
                gLine.AreaBorder.Width = periodList.BorderWidth;
                gLine.AreaFillEffect.Color = System.Drawing.Color.White;
                gLine.AreaFillEffect.SetTransparencyPercent(50);

                
                gLine.DataLabels.Mode = DataLabelsMode.ShowDataPointValues;
                gLine.DataLabels.ArrowLength = 2;
                
                gLine.DataLabels.Text.Font = font;
                gLine.Markers.Visible = true;
                gLine.Markers.Style = PointStyle.Sphere;
                gLine.Markers.Height = 0.6F;
                gLine.Markers.Width = 0.6F;
                gLine.Markers.FillEffect.SetSolidColor(Color.LightGray);

                // Thins the value labels on long series: Count/10 is raised to at least 1, then
                // reduced by one when it is 2 or more. From 0 to 29 points every point is
                // labelled; 35 points give 3-1=2, so every second point is labelled; 100 points
                // give 9.
                int drawEvery = periodList.Count / 10;
                if (drawEvery < 1)
                {
                    drawEvery++;
                }
                if (drawEvery >= 2)
                {
                    drawEvery--;
                }
                gLine.DataLabels.DrawEvery = drawEvery;
                gLine.DataLabels.Text.TextOverlapsImage = true;
                gLine.DataLabels.Text.Backplane.Visible = true;
                gLine.DataLabels.Text.Backplane.FillEffect.SetSolidColor(Color.White);
                int multiplicator;
                if (labelFormatString == "{0:P}")
                {
                    gLine.DataLabels.Format = "<value> %";
                    multiplicator = 100;
                }
                else
                {
                    gLine.DataLabels.Format = "<value>";
                    multiplicator = 1;
                }
                // Each point adds its value and a MM.yyyy label to the X axis label list, so a
                // label lines up with its point by index.
                for (int i = 0; i <= periodList.Count - 1; i++)
                {
                    gLine.Add(periodList[i].Value * multiplicator);
                    graphLine.Axis(StandardAxis.PrimaryX).Labels.Add(periodList[i].Date.ToString("MM.yyyy"));
                }
            }

            // The bitmap matches the control size. The 24-bit format has no alpha channel, so the
            // rendered image is stored opaque.
            Bitmap bitMap = new Bitmap(chartControl.Width, chartControl.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            chartControl.ImageExport.RenderToBitmap(bitMap);
            return bitMap;
        }
        /// <summary>
        /// формирование пути к картинке в папке поддержки
        /// </summary>
        public static string CreateImageTag(string imageFilename, string supportFolderName)
        {
            // Joins the parts with a backslash rather than Path.Combine: "support" and "fa1.png"
            // give "support\fa1.png".
            return string.Format("{0}\\{1}", supportFolderName, imageFilename);
        }

        public static string GetWatermarkPath()
        {
            // Uses the fixed name wm.png in the temp folder, so each call overwrites the same file
            // and returns the same path.
            var path = Path.Combine(Path.GetTempPath(), "wm.png");
            Properties.Resources.F_Analiz_example_220x307.Save(path);
            return path;
        }

        public static void DeleteWatermarkImageAfterGeneration(string tempImagePath)
        {
            // A missing file is skipped, so calling this twice, or with a path that was never
            // created, does not throw.
            if (File.Exists(tempImagePath))
            {
                File.Delete(tempImagePath);
            }
        }

        /// <summary>
        /// Builds Word-style HTML for one image: a VML shape inside an "if gte vml 1" conditional
        /// comment, plus a plain img for renderers without VML. imageFileName must come without an
        /// extension, because .png is appended to both src attributes.
        /// </summary>
        private string  CreateImageTag(string imageFileName, int width, int height, int index, string filesFolderName) //imageFileName передавать без расширения
        {
            // Index 7 becomes "0007", which gives the shape id _x0000_i0007. The img's v:shapes
            // attribute repeats that id to tie the fallback image to the same shape.
            string imageOrder = string.Format("{0:0000}", index);
            StringBuilder imageTag = new StringBuilder();
            string imgHref = Path.Combine(filesFolderName, imageFileName); 
            imageTag.Append(@"<!--[if gte vml 1]>");
            imageTag.Append(@"<v:shape id=""_x0000_i" + imageOrder + @""" ");
            imageTag.Append(@"type=""#_x0000_t75"" ");
            imageTag.Append(@"style='width:" + width + @"px; height:" + height + @"px; color: ffffff;' ");
            imageTag.Append(@"o:allowoverlap=""f""> ");
            imageTag.Append(string.Format(@"<v:imagedata src=""{0}.png"" o:title=""img{1}.png"" />", imgHref, imageOrder));
            imageTag.Append(@"</v:shape>");
            imageTag.Append(@"<![endif]-->");
            imageTag.Append(@"<![if !vml]>");
            imageTag.Append(string.Format(@"<img src=""{0}.png"" v:shapes=""_x0000_i{1}"" />", imgHref, imageOrder));
            imageTag.Append(@"<![endif]>");
            return imageTag.ToString();
        }         

    }
}
