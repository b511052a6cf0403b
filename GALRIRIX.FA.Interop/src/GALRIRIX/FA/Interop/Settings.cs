using System;

namespace GALRIRIX.FA.Interop
{
	/// <summary>
	/// Параметры импорта из программы-компаньона: установлена ли программа
	/// (сообщает её слой данных GALRIRIX.AMA), путь к её базе (сначала база установленной программы, затем выбор
	/// пользователя) и наименьшая версия,
	/// с которой возможен импорт.
	/// </summary>
	public class Settings
	{
		private static readonly Settings _instance = new Settings();
		public static Settings Instance { get { return _instance; } }

		/// <summary>
		/// Импорт возможен из программы не ниже версии 3.8 (подсказка действия «Импортировать финанализ из ПАУ»)
		/// </summary>
		public const string AMAVERSIONOLD = "3.8";
		public const string DBVERSIONOLD = "3.8";

		/// <summary>
		/// Пароль зашифрованной базы помощника известен только его слою данных
		/// </summary>
		public static string DBPASS { get { return string.Empty; } }

		public static Version DBBuilderVersion { get { return Connection.DBBuilderVersion; } }

		public bool IsInstall { get { return AMA.Common.Settings.Instance.IsInstall; } }

		public string DBPATH { get; private set; } = AMA.Common.Settings.Instance.DBPATH;

		public void Init(string dbPath)
		{
			DBPATH = dbPath;
		}
	}
}
