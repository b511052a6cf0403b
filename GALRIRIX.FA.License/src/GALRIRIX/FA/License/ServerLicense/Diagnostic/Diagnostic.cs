/*
 * Reads hardware details through WMI queries and copies them into the diagnostic model objects
 * that go into the diagnostic report. Each GetInfo opens a searcher over one WMI class, walks
 * every returned instance and copies selected properties into a new model object, so when several
 * instances come back, the last one read without error wins. An exception while reading one
 * instance is swallowed, so a property that cannot be read leaves the model field null instead of
 * failing the report.
 */
using GALRIRIX.FA.License.ServerLicense.DiagnosticModel;
using System;
using System.Linq;
using System.Management;

namespace GALRIRIX.FA.License.ServerLicense.Diagnostic
{
    public class Processor
    {
        public static DiagnosticModel.processor GetInfo()
        {
            DiagnosticModel.processor processor = new DiagnosticModel.processor();

            using (var searcher = new ManagementObjectSearcher("Select" + Config.select + " from Win32_Processor"))
            {
                foreach (var item in searcher.Get())
                {
                    try
                    {
                        string name = item["Name"].ToString();

                        // Only the value 9 becomes x64; any other value is reported as x32.
                        string architecture = item["Architecture"].ToString() == "9" ? "x64" : "x32";

                        string manufacturer = item["Manufacturer"].ToString();

                        string clockSpeed = item["MaxClockSpeed"].ToString();

                        // The fields are assigned only after all four reads succeed, so a failure
                        // on any read drops that whole instance rather than leaving it half
                        // copied.
                        processor.name = name;
                        processor.architecture = architecture;
                        processor.manufacturer = manufacturer;
                        processor.clock_speed = clockSpeed;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return processor;
        }
    }

    public class PhysicalMemory
    {
        public static DiagnosticModel.physical_memory GetInfo()
        {
            DiagnosticModel.physical_memory physical_memory = new DiagnosticModel.physical_memory();

            using (var searcher = new ManagementObjectSearcher("Select" + Config.select + " from Win32_ComputerSystem"))
            {
                foreach (var item in searcher.Get())
                {
                    try
                    {
                        // TotalPhysicalMemory arrives in bytes, and integer division by 1048576
                        // (2^20) truncates to whole megabytes, e.g. 17179869184 becomes 16384
                        // followed by the megabyte suffix.
                        string totalPhysicalMemory = (ulong.Parse(item["TotalPhysicalMemory"].ToString()) / 1048576).ToString() + " МБ";
                        physical_memory.capacity = totalPhysicalMemory;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return physical_memory;
        }
    }
}
