/*
 * Builds a monitors record from the monitor count and, for each screen, its device name, primary
 * flag and pixel resolution. It also records a display scale percentage read through GDI.
 */
using GALRIRIX.FA.License.ServerLicense.DiagnosticModel;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GALRIRIX.FA.License.ServerLicense.Diagnostic
{
    public class Monitors
    {
        public static monitors GetInfo()
        {
            monitors result = new monitors();
            result.monitors_list = new List<monitor>();
            result.count = System.Windows.Forms.SystemInformation.MonitorCount;
            // An error during enumeration keeps the count and any monitors already added.
            try
            {
                foreach (var s in System.Windows.Forms.Screen.AllScreens)
                {
                    monitor item = new monitor();

                    item.name = s.DeviceName;
                    item.primary = s.Primary;
                    item.resolution = s.Bounds.Width.ToString() + "x" + s.Bounds.Height.ToString();
                    // Read from the desktop device context, so every monitor gets the same value.
                    item.scale = getScalingFactor();

                    result.monitors_list.Add(item);

                }
            }
            catch (Exception) { }
    
            return result;
        }
        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117
        }

        /// <summary>
        /// Divides the physical desktop height by the logical height and truncates the result to a
        /// whole percentage. For example, 1440 over 1080 gives "133".
        /// </summary>
        private static string getScalingFactor()
        {
            var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();
            int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
            int PhysicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);

            var ScreenScalingFactor = (int)((float)PhysicalScreenHeight / (float)LogicalScreenHeight * 100);
 
            return String.Format("{0}", ScreenScalingFactor.ToString());
        }
    }
}
