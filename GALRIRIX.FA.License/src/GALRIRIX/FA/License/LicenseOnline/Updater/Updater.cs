/*
 * Finds, downloads and verifies installers for newer product versions, then passes the local
 * installer path to subscribers of DistibutionUpdateIsReady. The version catalogue is read once as
 * JSON through SLFunctions and cached for the process. CheckNewVersion reuses an installer whose
 * MD5 matches the catalogue; otherwise it starts an asynchronous download, and the completion
 * handler checks the hash before raising the event. RunUpdate launches the external updater and
 * ends the process.
 */
using App;
using log4net;
using GALRIRIX.Common;
using GALRIRIX.FA.License.ServerLicense;
using GALRIRIX.FA.License.ServerLicense.Models;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace GALRIRIX.FA.License.LicenseOnline.Updater
{
    public class Updater
    {
        /// <summary>
        /// Created on first access to Instance and shared afterwards.
        /// </summary>
        private static Updater _instance;
        private static log4net.ILog _log = LogManager.GetLogger(typeof(Updater));
        public delegate void DistibutionUpdateIsReadyHandler(String PathToInstaller);
        public event DistibutionUpdateIsReadyHandler DistibutionUpdateIsReady;

        /// <summary>
        /// Set by CheckNewVersion before any check or download, so it names the target file even
        /// when no ready event follows.
        /// </summary>
        public String PathToInstaller = String.Empty;

        public static Updater Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Updater();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Static catalogue cache shared by all instances; it is never reloaded once filled.
        /// </summary>
        private static versions _allVersions;
        public void CheckUpdate()
        {
        }

        private versions AllVersions()
        {
            if (_allVersions == null)
            {
                var sLFunctions = new SLFunctions();
                _allVersions = JsonFunctions.ReadFromString<versions>(sLFunctions.GetVersions());
            }

            return _allVersions;
        }

        private IOrderedEnumerable<versionItem> getOrderedVersions()
        {
            // Newest first; date strings are parsed with the current culture on every comparison.
            return AllVersions().OrderByDescending(x => DateTime.Parse(x.date));
        }

        /// <summary>
        /// Takes the newest base release (last dotted part "0") dated on or before the support
        /// date. It then prefers the newest other release whose version contains that base's
        /// GetVersionNumberWithoutFix value. The fix search has no date limit, so a fix published
        /// after the support date can still win.
        /// </summary>
        private String GetLastAvailableVersion(DateTime TechSupport)
        {
            var verOrdered = getOrderedVersions();
            var lastAvailableVersion =
                verOrdered.Where(x => DateTime.Parse(x.date).Date <= TechSupport.Date &&
                (x.version.Split('.').Last()) == "0").FirstOrDefault();

            var fixVersion =
                verOrdered.Where(
                    x => x.version.Contains(lastAvailableVersion.GetVersionNumberWithoutFix()) &&
                        (x.version.Split('.').Last()) != "0")
                    .FirstOrDefault();

            if (fixVersion != null)
                return fixVersion.version;

            return lastAvailableVersion.version;
        }

        /// <summary>
        /// Does nothing for a version missing from the catalogue or lacking a download link. Old
        /// files are purged from the update folder before the existing-file check.
        /// </summary>
        private void CheckNewVersion(String version)
        {
            versionItem versionItem =
                AllVersions().Where(x => x.version == version).FirstOrDefault();

            if (versionItem != null && versionItem.download_link != null)
            {
                var localPathToInstaller = Path.Combine(PublicDataStorage.StorageDirectoryUpdate, Path.GetFileName(versionItem.download_link));
                PathToInstaller = localPathToInstaller; //для использования в случаях, когда нужно сразу после установки запустить комп.
                CheckAndDropBackupStorage();
                // An installer already on disk whose MD5 matches, ignoring case, is announced at
                // once and no download starts.
                if (File.Exists(localPathToInstaller))
                {
                    if (CalculateMD5(localPathToInstaller).ToUpper() == versionItem.md5_file.ToUpper())
                    {
                        DistributionIsReady();
                        return;
                    }
                }

                // A null background-update setting counts as enabled.
                if (LicenseStatus.GetBackgroundUpdate() ?? true)
                {

                    using (WebClient wc = new WebClient())
                    {
                        Uri url = new Uri(versionItem.download_link);

                        var proxySettings = LicenseStatus.GetProxySettings();
                        if (proxySettings.USE_PROXY == true)
                            wc.Proxy = LicenseServerClient.CreateProxy(proxySettings);

                        wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
                        // Path and expected MD5 travel as UserState so the completion handler
                        // verifies exactly the requested file.
                        wc.DownloadFileAsync(url, localPathToInstaller, new Tuple<string, string>(localPathToInstaller, versionItem.md5_file));
                    }
                }
            }
        }

        /// <summary>
        /// On a transfer error, only logs it. On success, it raises the ready event only if the
        /// file exists and its hash matches; otherwise it logs the mismatch and deletes the file,
        /// ignoring delete errors.
        /// </summary>
        private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                var download = e.UserState as Tuple<string, string>;
                if (download != null && File.Exists(download.Item1) &&
                    String.Equals(CalculateMD5(download.Item1), download.Item2, StringComparison.OrdinalIgnoreCase))
                {
                    DistributionIsReady();
                }
                else
                {
                    _log.ErrorFormat("Error download update. Checksum mismatch for {0}", download != null ? download.Item1 : String.Empty);
                    try
                    {
                        if (download != null && File.Exists(download.Item1))
                            File.Delete(download.Item1);
                    }
                    catch { }
                }
            }
            else
            {
                _log.ErrorFormat("Error download update. {0}", e.Error);
            }
        }

        /// <summary>
        /// True only when the versions differ, the current one is in the catalogue, and the
        /// candidate's release date is strictly later.
        /// </summary>
        private Boolean IsNewVersionAvailable(String lastAvailableVersion, string currentVersion)
        {
            if (lastAvailableVersion != currentVersion)
            {
                var verOrdered = getOrderedVersions();
                //проверяем только обычные минорные новые версии
                var curVersion = verOrdered.Where(x => x.version == currentVersion).FirstOrDefault();
                var availableVersion = verOrdered.Where(x => x.version == lastAvailableVersion).FirstOrDefault();

                if (curVersion != null)
                {
                    if (DateTime.Parse(availableVersion.date) > DateTime.Parse(curVersion.date))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes files created more than three months before today, comparing whole dates; any
        /// error silently stops the remaining deletions.
        /// </summary>
        private void CheckAndDropBackupStorage()
        {
            try
            {
                DirectoryInfo folder = new DirectoryInfo(PublicDataStorage.StorageDirectoryUpdate);
                foreach (FileInfo file in folder.GetFiles())
                {
                    if (file.CreationTime.Date < DateTime.Now.AddMonths(-3).Date)
                        file.Delete();
                }
            }
            catch { }
        }

        /// <summary>
        /// After the user agrees, starts the updater executable from the application folder with
        /// the quoted installer path, then exits with code 0; declining does nothing.
        /// </summary>
        public void RunUpdate(string PathToInstaller, IWin32Window owner)
        {
            var question = "После завершения процесса установки программа перезапуститься!!" + Environment.NewLine + "Вы согласны?";
            if (GALRIRIX.Common.Alert.YesNo(owner, question))
            {
                var path = Path.Combine(Application.StartupPath, @"KvintNext.Updater.exe");
                Process updater = new Process();
                updater.StartInfo.FileName = path;
                updater.StartInfo.Arguments = "\"" + PathToInstaller + "\"";
                updater.Start();

                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Reads the whole file into memory and returns its MD5 as 32 lowercase hex characters.
        /// </summary>
        private string CalculateMD5(string filename)
        {
            byte[] bytes = File.ReadAllBytes(filename);
            var hash = (new MD5CryptoServiceProvider()).ComputeHash(bytes);
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        private void DistributionIsReady()
        {
            if (DistibutionUpdateIsReady != null)
                DistibutionUpdateIsReady(PathToInstaller);
        }
    }
}
