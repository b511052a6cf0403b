// Stand-in for GALRIRIX.AMA.Common, part of the data layer of the companion program (its own encrypted Jet
// database, a host program not rebuilt here). Its database is stood in for by an SQLite file made from ama.sql
// beside this file (see Data.cs). The installed program's database is the file named by the appSetting AMA.DBPATH
// of the exe's configuration (GALRIRIX.FA.App.exe.config; empty in the shipped one): while that file exists the
// program counts as installed.
using System;
using System.Configuration;
using System.IO;

namespace GALRIRIX.AMA.Common
{
	/// <summary>Номер версии программы или базы в виде "2.31.0"</summary>
	public class AMAVersion
	{
		public Version Version { get; private set; }

		public AMAVersion(string version)
		{
			Version = string.IsNullOrEmpty(version) ? new Version(0, 0) : new Version(version);
		}
	}

	/// <summary>Настройки подключения слоя данных помощника</summary>
	public class Settings
	{
		private static readonly Settings _instance = new Settings();
		public static Settings Instance { get { return _instance; } }

		private Settings()
		{
			DBPATH = ConfigurationManager.AppSettings["AMA.DBPATH"];
		}

		/// <summary>Файл базы установленной программы (настройка AMA.DBPATH)</summary>
		public string DBPATH { get; private set; }

		/// <summary>Программа установлена: файл её базы есть</summary>
		public bool IsInstall { get { return !string.IsNullOrEmpty(DBPATH) && File.Exists(DBPATH); } }

		/// <summary>Строка подключения (Jet): база - её Data Source</summary>
		public string AConnectionString { get; set; }

		public bool AShowDBAlert { get; set; }
	}

	public static class Common
	{
		/// <summary>База помощника - версия для управляющих компаний</summary>
		public static bool g_IsEnterprise;
	}
}
