using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Deals {
    public class BankrupsyPathHelper {
        /// <summary>
        /// Возвращает путь к сборке
        /// </summary>
        /// <returns></returns>
        private static string GetAssemblyPath() {
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return path;
        }

        /// <summary>
        /// Путь к "Разделу HTML"
        /// </summary>
        /// <returns></returns>
        private static string GetHtmlSectionPath() {
            var path = Path.Combine(GetAssemblyPath(), "html");
            return path;
        }

        /// <summary>
        /// Путь к "Разделу о банкротстве в отчетах"
        /// </summary>
        /// <returns></returns>
        private static string GetBankrupsySectopnPath() {
            var path = Path.Combine(GetHtmlSectionPath(), "Bankrupsy");
            return path;
        }

        /// <summary>
        /// Возвращает путь к файлу index-fa.html
        /// </summary>
        /// <returns></returns>
        public static string GetFaIndexPath() {
            var pathToUserStorage = GetGalririxFaUserStoragePath();
            Console.WriteLine(pathToUserStorage);
            return Path.Combine(GetBankrupsySectopnPath(), "index-fa.html");
        }

        /// <summary>
        /// Возвращает список изображений определенных в разметке index-fa.html
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetImageFilesPath() {
            var bankrupsySectopnPath = GetBankrupsySectopnPath();
            var cssPath              = Path.Combine(bankrupsySectopnPath, "css");
            var imagesPath           = Path.Combine(cssPath, "images");
            var gmatPath             = Path.Combine(imagesPath, "gmat.png");
            var prirostPath          = Path.Combine(imagesPath, "prirost.png");
            var result = new Dictionary<string, string> {
                {"gmat", gmatPath},
                {"prirost", prirostPath}
            };
            return result;
        }

        /// <summary>
        /// Возвращает путь к папке пользователя, в которой будут созданы другие папки/файлы Рит Финанализа
        /// </summary>
        /// <returns></returns>
        public static string GetGalririxFaUserStoragePath() {
            var pubDocs           = Environment.GetEnvironmentVariable("Public");
            var storageDocs       = Path.Combine(pubDocs, "Documents");
            var userStoragePath   = Path.Combine(storageDocs, "Рит Финанализ");
            if(!Directory.Exists(userStoragePath))
                Directory.CreateDirectory(userStoragePath);
            return userStoragePath;
        }
    }
}
