// Stand-in for GALRIRIX.AMA.Common, part of the data layer of the companion program
// (its own encrypted Jet database). That program is a host that is not rebuilt here: the stand-in
// reports it as not installed, so the import screens say so and nothing reads its database.
using System;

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

		/// <summary>Программа на этом компьютере не установлена (stand-in)</summary>
		public bool IsInstall { get { return false; } }

		public string AConnectionString { get; set; }

		public bool AShowDBAlert { get; set; }
	}

	public static class Common
	{
		/// <summary>База помощника - версия для управляющих компаний</summary>
		public static bool g_IsEnterprise;
	}
}
