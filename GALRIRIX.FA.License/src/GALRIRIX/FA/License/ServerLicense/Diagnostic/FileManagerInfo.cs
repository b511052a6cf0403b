/*
 * Reports a folder's creation time, total size and the free space on its drive as text, swallowing
 * errors so a partly filled fm_info is still returned.
 */
using GALRIRIX.FA.License.ServerLicense.DiagnosticModel;
using System;
using System.IO;
using System.Management;

namespace GALRIRIX.FA.License.ServerLicense.Diagnostic
{
    public class FileManagerInfo
    {
        public static fm_info GetInfo(string fm_path)
        {
            fm_info result = new fm_info();
            try
            {
                result.fm_create = Directory.GetCreationTime(fm_path).ToString();
                // The division happens in long arithmetic before the cast, so the size is already
                // truncated to whole megabytes.
                result.fm_size = Math.Floor((double)(DirSize(new DirectoryInfo(fm_path)) / 1024 / 1024)) + " Мб";
                result.free_size_disk = Math.Floor((double)new System.IO.DriveInfo(new System.IO.FileInfo(fm_path).Directory.Root.FullName).AvailableFreeSpace / 1024 / 1024) + " Мб";
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// Sums file lengths recursively through every subdirectory; an access error anywhere
        /// propagates to the caller.
        /// </summary>
        public static long DirSize(DirectoryInfo d)
        {
            long size = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                size += fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                size += DirSize(di);
            }
            return size;
        }
    }
}
