/*
 * Builds chart images and manages image files for reports. CreateImage passes period data through
 * CreateGraphImage to XceedGraph, which zeroes unusable values, draws one area series per period
 * list on an Xceed chart and renders it to a 640x480 bitmap. CreateImage then writes that bitmap
 * as a PNG into the support folder and returns just the file name, which CreateImageTag can join
 * with the folder. GetWatermarkPath writes an embedded image to the temp folder,
 * DeleteWatermarkImageAfterGeneration removes a file by path, and GetFormulasImages maps string
 * keys to embedded formula bitmaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GALRIRIX.ReportGeneration.Domain;
using GALRIRIX.ReportGeneration.Properties;
using GALRIRIX.Tpl;
using Xceed.Chart;
using Xceed.Chart.Core;
using Xceed.Chart.GraphicsCore;

namespace GALRIRIX.ReportGeneration.Utils
{
    /// <summary>
    /// Работа с изображениями для отчетов
    /// </summary>
    public class ImageUtils
    {
        /// <summary>
        /// The static constructor runs once, before any member of the class is first used, so the
        /// chart library's license is set before any chart is built.
        /// </summary>
        static ImageUtils()
        {
            Xceed.Chart.Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";
        }

        public static string CreateImage(List<PeriodList> data, string supportFolderName, string prefix, string postfix = "")
        {
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(supportFolderName))
            {
                Directory.CreateDirectory(supportFolderName);
            }

            Bitmap bitmap = CreateGraphImage(640, 480, data);
            string fileName;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, ImageFormat.Png);
                memoryStream.Flush();
                // When postfix is empty, the current tick count becomes the suffix: prefix "A"
                // gives "faA" followed by the ticks and ".png". With postfix "2" the name is
                // "faA2.png".
                fileName = string.Format("fa{0}{1}.png", prefix, string.IsNullOrEmpty(postfix) ? DateTime.Now.Ticks.ToString() : postfix);
                // OpenOrCreate opens a file that already has this name instead of failing.
                using (FileStream fileStream = new FileStream(Path.Combine(supportFolderName, fileName), FileMode.OpenOrCreate))
                {
                    // Length is cast to int for Write, so a stream at or above int.MaxValue bytes
                    // is rejected first.
                    if (memoryStream.Length >= int.MaxValue)
                    {
                        throw new Exception("Размер картинки больше 2Г.");
                    }
                    // GetBuffer can return a buffer larger than the data, so only Length bytes are
                    // written.
                    fileStream.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                }
            }
            return fileName;
        }

        private static Bitmap CreateGraphImage(int width, int height, List<PeriodList> data)
        {
            // This default numeric format is not "{0:P}", so XceedGraph plots raw values without
            // percent scaling.
            return XceedGraph(width, height, data, "{0:#,###,###,###,##0}");
        }

        private static Bitmap XceedGraph(int imageWidth, int imageHeight, List<PeriodList> data, string labelFormatString = "{0:#,###,###,###,##0}")
        {
            // This changes the caller's PeriodList items in place, so NaN and infinite values also
            // stay zero after this call.
            foreach (PeriodList periodList in data)
            {
                for (int i = 0; i <= periodList.Count - 1; i++)
                {
                    if (double.IsNaN(periodList[i].Value) || double.IsInfinity(periodList[i].Value))
                    {
                        periodList[i].Value = 0d;
                    }
                }
            }

            ChartControl chartControl = new ChartControl { Width = imageWidth, Height = imageHeight };
            chartControl.Background.FillEffect.SetSolidColor(Color.White);
            chartControl.Background.StandardFrame.BevelWidth = 0;
            chartControl.Settings.EnableAntialiasing = false;

            // One font object is shared by both axes and by every series' data labels.
            Font font = new Font("Arial", 7.5f);
            Chart chart = chartControl.Charts[0];
            chart.MarginMode = MarginMode.Stretch;
            chart.Margins = new RectangleF(6f, 5f, 88f, 84f);

            chart.Axis(StandardAxis.PrimaryY).Text.Font = font;
            chart.Axis(StandardAxis.PrimaryY).SetMajorShowAtWall(ChartWallType.Back, true);
            chart.Axis(StandardAxis.PrimaryX).Text.Font = font;
            chart.Axis(StandardAxis.PrimaryX).SetMajorShowAtWall(ChartWallType.Back, true);
            // Automatic labels are off, so the X axis shows only the date strings added in the
            // series loop below.
            chart.Axis(StandardAxis.PrimaryX).DimensionScale.AutoLabels = false;
            chart.Axis(StandardAxis.PrimaryX).SetPredefinedTextLayout(PredefinedTextLayout.Horizontal);
            chart.Axis(StandardAxis.PrimaryX).DimensionScale.DisplayDataPointsBetweenTicks = false;
            chart.Axis(StandardAxis.Depth).Visible = false;

            // The front, floor and back walls are hidden and given zero width and border, so no
            // wall frame is drawn around the plot.
            chart.Walls.GetWall(ChartWallType.Front).Visible = false;
            chart.Walls.GetWall(ChartWallType.Front).Width = 0f;
            chart.Walls.GetWall(ChartWallType.Front).Border.Width = 0;
            chart.Walls.GetWall(ChartWallType.Floor).Visible = false;
            chart.Walls.GetWall(ChartWallType.Floor).Width = 0f;
            chart.Walls.GetWall(ChartWallType.Floor).Border.Width = 0;
            chart.Walls.GetWall(ChartWallType.Back).Visible = false;
            chart.Walls.GetWall(ChartWallType.Back).Width = 0f;
            chart.Walls.GetWall(ChartWallType.Back).Border.Width = 0;

            chart.View.SetPredefinedProjection(PredefinedProjection.Orthogonal);

            // Each PeriodList becomes its own area series on the same chart, with the border style
            // taken from that list.
            foreach (PeriodList periodList in data)
            {
                AreaSeries series = (AreaSeries)chart.Series.Add(SeriesType.Area);
                series.Legend.Mode = SeriesLegendMode.None;
                series.AreaBorder.Color = periodList.BorderColor;
                series.AreaBorder.Pattern = periodList.BorderPattern;
                series.AreaBorder.Width = periodList.BorderWidth;
                series.AreaFillEffect.Color = Color.White;
                series.AreaFillEffect.SetTransparencyPercent(50f);
                series.DataLabels.Mode = DataLabelsMode.Every;
                series.DataLabels.ArrowLength = 2f;
                series.DataLabels.Text.Font = font;
                series.Markers.Visible = true;
                series.Markers.Style = PointStyle.Cylinder;
                series.Markers.Height = 0.6f;
                series.Markers.Width = 0.6f;
                series.Markers.FillEffect.SetSolidColor(Color.LightGray);

                // This sets how often a data label is drawn. Count 5 gives 0, raised to 1. Count
                // 25 gives 2, lowered to 1. Count 35 gives 3, lowered to 2. Count 100 gives 10,
                // lowered to 9. So any list shorter than 30 points labels every point.
                int drawEvery = periodList.Count / 10;
                if (drawEvery < 1)
                {
                    drawEvery++;
                }
                if (drawEvery >= 2)
                {
                    drawEvery--;
                }
                series.DataLabels.DrawEvery = drawEvery;
                series.DataLabels.Text.TextOverlapsImage = true;
                series.DataLabels.Text.Backplane.Visible = true;
                series.DataLabels.Text.Backplane.FillEffect.SetSolidColor(Color.White);

                int multiplier;
                // Percent mode scales each value by 100 and appends " %", so 0.25 is shown as 25
                // %.
                if (labelFormatString == "{0:P}")
                {
                    series.DataLabels.Format = "<value> %";
                    multiplier = 100;
                }
                else
                {
                    series.DataLabels.Format = "<value>";
                    multiplier = 1;
                }

                for (int i = 0; i <= periodList.Count - 1; i++)
                {
                    series.Add(periodList[i].Value * multiplier);
                    // Every point also adds one X-axis label, formatted as a two-digit month, a
                    // dot and a four-digit year.
                    chart.Axis(StandardAxis.PrimaryX).Labels.Add(periodList[i].Date.ToString("MM.yyyy"));
                }
            }

            // The 24-bit RGB format has no alpha channel, so the rendered image sits on the
            // chart's white background.
            Bitmap bitmap = new Bitmap(chartControl.Width, chartControl.Height, PixelFormat.Format24bppRgb);
            chartControl.ImageExport.RenderToBitmap(bitmap);
            return bitmap;
        }

        public static string CreateImageTag(string imageFilename, string supportFolderName)
        {
            // The parts are joined with a literal backslash, not Path.Combine, so "img" and
            // "fa1.png" give "img\fa1.png".
            return string.Format("{0}\\{1}", supportFolderName, imageFilename);
        }

        public static string GetWatermarkPath()
        {
            // The path is fixed, so every call overwrites the same temp file. Callers pass the
            // returned path to DeleteWatermarkImageAfterGeneration when they are done with it.
            string path = Path.Combine(Path.GetTempPath(), "wm.png");
            Resources.F_Analiz_example_220x307.Save(path);
            return path;
        }

        public static Dictionary<string, Bitmap> GetFormulasImages()
        {
            // A new dictionary is built on each call, with hyphenated keys that mirror the
            // resource names.
            return new Dictionary<string, Bitmap>
            {
                { "formula-dpkzp-f", Resources.formula_dpkzp_f },
                { "formula-dpkzp-s", Resources.formula_dpkzp_s },
                { "formula-ka", Resources.formula_ka },
                { "formula-kabl", Resources.formula_kabl },
                { "formula-kosos", Resources.formula_kosos },
                { "formula-ktl", Resources.formula_ktl },
                { "formula-ncp", Resources.formula_ncp },
                { "formula-podzksa-f", Resources.formula_podzksa_f },
                { "formula-podzksa-s", Resources.formula_podzksa_s },
                { "formula-poodea", Resources.formula_poodea },
                { "formula-ra", Resources.formula_ra },
                { "formula-smv", Resources.formula_smv },
                { "formula-spto", Resources.formula_spto },
                { "formula-tbu", Resources.formula_tbu },
                { "formula-zpd", Resources.formula_zpd },
                { "formula-kvp", Resources.formula_kvp },
                { "formula-kup", Resources.formula_kup }
            };
        }

        public static void DeleteWatermarkImageAfterGeneration(string tempImagePath)
        {
            // The existence check makes this do nothing when the file is already gone.
            if (File.Exists(tempImagePath))
            {
                File.Delete(tempImagePath);
            }
        }
    }
}
