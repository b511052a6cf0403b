/*
 * Queries WMI for Win32_DiskDrive and copies model, interface type and serial number into a single
 * hard_drive object.
 */
using GALRIRIX.FA.License.ServerLicense.DiagnosticModel;
using System;
using System.Management;

namespace GALRIRIX.FA.License.ServerLicense.Diagnostic
{
    public class HardDrive
    {
        public static hard_drive GetInfo()
        {
            hard_drive result = new hard_drive();

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive"))
            {
                // Each drive overwrites the previous values, so the last drive enumerated wins. A
                // null property stops that drive's copy midway, leaving earlier drives' values in
                // the remaining fields.
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    try
                    {
                        result.model = wmi_HD["Model"].ToString();
                        result.interface_type = wmi_HD["InterfaceType"].ToString();
                        result.serial_No = wmi_HD["SerialNumber"].ToString();
                    }
                    catch (Exception) { }
                }
            }

            return result;
        }
    }
}
