/*
 * Reads the running Word instance's version string over COM, logs the matching release label and
 * warns the user with a message box when the version is too old.
 */
using System;
using Word = Microsoft.Office.Interop.Word;
using log4net;
using FaSettings;

namespace GALRIRIX.ReportGeneration.Utils
{
	public class OfficeUtils
	{
		public static ILog _log = LogManager.GetLogger(typeof(OfficeUtils));

		public static bool CheckOfficeVersionUsingCom(Word.Application word)
		{
			var versionNumber = word.Version;
			var version = string.Empty;
			var result = false;
			// 12.0, 13.0, 14.0 and 16.0 pass, as does any unlisted value such as 15.0, which logs
			// an empty label; 7.0 to 11.0 fail, so "11.0" logs 2003, shows the notice and returns
			// false.
			switch (versionNumber)
			{
				case "7.0":
					version = "95";
					break;
				case "8.0":
					version = "97";
					break;
				case "9.0":
					version = "2000";
					break;
				case "10.0":
					version = "2002";
					break;
				case "11.0":
					version = "2003";
					break;
				case "12.0":
					version = "2007";
					result = true;
					break;
				case "13.0":
					version = "2013";
					result = true;
					break;
				case "14.0":
					version = "2010";
					result = true;
					break;
				case "16.0":
					version = "2016";
					result = true;
					break;
				default:
					result = true;
					break;
			}
			_log.DebugFormat("Текущая версия Word: {0}", version);
			if (!result)
			{
				ShowNotification(version);
			}
			return result;
		}

		private static void ShowNotification(string version)
		{
			System.Windows.Forms.MessageBox.Show($"Для генерации отчета необходим Microsoft Word не ниже 2010!\nТекущая версия {version}");
		}
	}
}
