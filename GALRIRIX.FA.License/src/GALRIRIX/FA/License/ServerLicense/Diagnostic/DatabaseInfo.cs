/*
 * Fills a bd_info with the database file's creation time, its size, the free space on its drive
 * and the given backup_create text. Sizes are in whole megabytes.
 */
using GALRIRIX.FA.License.ServerLicense.DiagnosticModel;
using System;
using System.Management;

namespace GALRIRIX.FA.License.ServerLicense.Diagnostic
{
    public class DatabaseInfo
    {
        public static bd_info GetInfo(string bd_path, string backup_create)
        {
            bd_info result = new bd_info();
            // A failure leaves the later fields unset but still returns the object. For example,
            // 5,767,168 bytes floors to "5 Мб".
            try
            {
                result.bd_create = System.IO.File.GetCreationTime(bd_path).ToString();
                result.bd_size = Math.Floor((double)new System.IO.FileInfo(bd_path).Length / 1024 / 1024) + " Мб";
                result.free_size_disk = Math.Floor((double)new System.IO.DriveInfo(new System.IO.FileInfo(bd_path).Directory.Root.FullName).AvailableFreeSpace / 1024 / 1024) + " Мб";
                result.backup_create = backup_create;
            }
            catch (Exception) { }

            return result;
        }
    }
}
