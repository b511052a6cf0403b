/*
 * Converts between twips and pixels at 15 twips per pixel, and measures text against the screen's
 * graphics context.
 */
using System;
using System.Drawing;

namespace GALRIRIX.ReportGeneration.Functions.Rtf {
    public static class RtfHelper {
        private const uint _coeff = 15;

        /// <summary>
        /// Integer division truncates: 100 twips gives 6 pixels.
        /// </summary>
        public static uint TwipsToPixels(uint twips) {
            return Convert.ToUInt32(twips/_coeff);
        }

        public static uint PixelsToTwips(uint twips) {
            // Takes pixels: 75 gives 1125 twips.
            return twips*_coeff;
        }

        public static SizeF MeasureString(string str, Font font) {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
                return graphics.MeasureString(str, font);
        }
    }
}
