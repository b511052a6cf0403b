/*
 * Resolves the fixed locations the interop layer uses. HTML pages and chart images sit under an
 * html folder next to the executing assembly, and finished reports go to a documents folder under
 * the Public profile. Each method builds its path afresh with Path.Combine. Apart from the storage
 * folder, nothing checks that a path exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Interop.Services
{
    public class InteropPathHelper
    {

        /// <summary>
        /// Location is the loaded assembly's file path, so the html tree must be deployed beside
        /// that file.
        /// </summary>
        static string GetAssemblyPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        static string GetHtmlSectionPath()
        {
            return Path.Combine(GetAssemblyPath(), "html");
        }

        /// <summary>
        /// The Deals section also holds the index-fa page and the css/images folder with the chart
        /// images.
        /// </summary>
        static string GetBankrupsySectopnPath()
        {
            return Path.Combine(GetHtmlSectionPath(), "Deals");
        }

        static string GetMasterSectopnPath()
        {
            return Path.Combine(GetHtmlSectionPath(), "Master");
        }

        static string GetRegistrationSectionPath()
        {
            return Path.Combine(GetHtmlSectionPath(), "Registration");
        }

        static string GetReportSectionPath()
        {
            return Path.Combine(GetHtmlSectionPath(), "ReportGenerator");
        }


        public static string GetFaIndexPath()
        {
            return Path.Combine(GetBankrupsySectopnPath(), "index-fa.html");
        }

        public static string GetMasterIndexPath()
        {
            return Path.Combine(GetMasterSectopnPath(), "index.html");
        }
        public static string GetReportIndexPath()
        {
            return Path.Combine(GetReportSectionPath(), "index.doc.html");
        }

        /// <summary>
        /// Resolves to html/Registration/registration/index.html.
        /// </summary>
        public static string GetRegistrationIndexPath() 
        {
            return Path.Combine(Path.Combine(GetRegistrationSectionPath(), "registration"), "index.html");

        }


        /// <summary>
        /// A new dictionary keyed "gmat" and "prirost" is built on every call, and callers look up
        /// these exact keys.
        /// </summary>
        public static Dictionary<string, string> GetImageFilesPath()
        {
            var imagesFilderPath = Path.Combine(Path.Combine(GetBankrupsySectopnPath(), "css"), "images");

            var gmatFilePath = Path.Combine(imagesFilderPath, "gmat.png");
            var priostFilePath = Path.Combine(imagesFilderPath, "prirost.png");

            return new Dictionary<string, string>()
            {
                {"gmat", gmatFilePath},
                {"prirost", priostFilePath}

            };
        }


        /// <summary>
        /// Uses the Public environment variable, e.g. C:\Users\Public\Documents\Ixralio Финанализ.
        /// The folder is created on first call, so callers can write into it directly.
        /// </summary>
        public static string GetGalririxFaUserStoragePath()
        {

            // If Public is unset, GetEnvironmentVariable returns null and Path.Combine throws
            // ArgumentNullException.
            string user = Path.Combine(Environment.GetEnvironmentVariable("Public"), "Documents");
            string path = Path.Combine(user, "Ixralio Финанализ");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;

        }

    }
}
