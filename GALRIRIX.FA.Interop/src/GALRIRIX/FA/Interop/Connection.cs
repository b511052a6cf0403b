using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using GALRIRIX.AMA.Common;
using GALRIRIX.AMA.Data;
using GALRIRIX.AMA.Data.BO;

namespace GALRIRIX.FA.Interop
{
	public class Connection : IDisposable
	{
		private static Connection _instance = null;
		protected static ILog _log = LogManager.GetLogger(typeof(Connection));

		public static String DBBUILDERVERSION = "2.31.0";

		public static Version DBBuilderVersion
		{
			get { return new AMAVersion(DBBUILDERVERSION).Version; }
		}

		//  Данные о соединении с базой данных помощника
		public bool IsEstablished { get; protected set; }
		public bool IsUpr { get; protected set; }
		public string DBVersion { get; protected set; }
		public string ErrorDescription { get; protected set; }

		public string ConnectionString
		{
			get { return GetConnectionString(); }
		}

		private Version DBVersionObj
		{
			get { return new AMAVersion(DBVersion).Version; }
		}

		public bool IsBuilderEnabled
		{
			get { return DBVersionObj >= Settings.DBBuilderVersion; }
		}

		/// <summary>
		/// Создает или возвращает существующий объект класса Connection
		/// </summary>
		public static Connection Instance
		{
			get
			{
				if (_instance == null)
					_instance = new Connection();

				return _instance;
			}
		}

		/// <summary>
		/// Установка соединения с БД программы "Помощник арбитражного управляющего"
		/// </summary>
		public void Init()
		{
			// Reset first so a repeated call never keeps the result of an earlier attempt.
			IsEstablished = false;
			DBVersion = null;
			ErrorDescription = null;

			//  Проверяем установлена ли на текущем ПК программа
			var helperSettings = Settings.Instance;
			if (!helperSettings.IsInstall)
			{
				ErrorDescription = "Программа «Помощник арбитражного управляющего» не установлена на данном компьютере.";
				return;
			}

			//  Проверяем наличие файла БД программы "Помощник арбитражного управляющего"
			if (!System.IO.File.Exists(helperSettings.DBPATH))
			{
				ErrorDescription =
					String.Format("Не найден файл базы данных программы «Помощник арбитражного управляющего»:\r\n{0}",
								  helperSettings.DBPATH);
				return;
			}

			//  Открываем соединение и получаем параметры подключения
			OpenConnection();
		}

		/// <summary>
		/// Открытие соединения с БД Помощника арбитражного управляющего
		/// Получение информации о версии базы данных и типа базы (упр)
		/// </summary>
		private void OpenConnection()
		{
			try
			{
				DBCommon.g_Connection = null;
				AMA.Common.Settings.Instance.AConnectionString = ConnectionString;
				AMA.Common.Settings.Instance.AShowDBAlert = false;

				// The database must already be reachable through the shared settings set above.
				DBVersion = SystemBO.GetSystemTableValue("VERSION");
				// Only the exact text "TRUE" counts as enterprise; any other value, including an
				// absent one, gives false.
				IsUpr = SystemBO.GetSystemTableValue("ISENTERPRISE") == "TRUE";

				// Also published to the shared common flag so the assistant's data code sees the
				// same type.
				AMA.Common.Common.g_IsEnterprise = IsUpr;

				AMAVersion amaVersionOld = new AMAVersion(Settings.DBVERSIONOLD);
				AMAVersion currentAmaVersion = new AMAVersion(DBVersion);
				// A too-old version still leaves IsEstablished true, so callers must check
				// ErrorDescription as well.
				if (currentAmaVersion.Version < amaVersionOld.Version)
					ErrorDescription =
						String.Format(
							"Импорт данных возможен начиная с версии {0} программы «Помощник арбитражного управляющего».\r\n\r\nОбновите программу «Помощник арбитражного управляющего» до указанной версии и повторите попытку импорта.",
							Settings.AMAVERSIONOLD);

				IsEstablished = true;
			}
			catch (BOException e)
			{
				_log.Error("Ошибка подключения к базе данных Помощника АУ", e);
				ErrorDescription =
					"Произошла ошибка подключения к базе данных программы «Помощник арбитражного управляющего».\r\n\r\nИмпорт объектов произведен не будет.";
			}
		}

		/// <summary>
		/// Закрывает соединение с БД помощника арбитражного управляющего
		/// </summary>
		public void CloseConnection()
		{
			if (DBCommon.g_Connection != null)
			{
				_log.Debug("Close AMA connection");
				DBCommon.g_Connection.Close();
			}

			// Close does not clear the shared reference, so the state after closing can still be
			// logged.
			if (DBCommon.g_Connection != null)
				_log.DebugFormat("Connection status: {0}", DBCommon.g_Connection.State.ToString());
		}

		/// <summary>
		/// Формирует строку подключения к базе данных Помошник арбитражного управляющего
		/// </summary>
		private String GetConnectionString()
		{
			var connectionString = new StringBuilder();
			connectionString.Append("Provider=Microsoft.Jet.OLEDB.4.0;");
			// The path is quoted so folders with spaces are accepted.
			connectionString.Append("Data Source=\"").Append(Settings.Instance.DBPATH).Append("\";");
			// Lets other processes, such as the assistant program itself, keep the same file open.
			connectionString.Append("Mode=Share Deny None;");
			connectionString.Append("Jet OLEDB:Database Password=\"").Append(Settings.DBPASS).Append("\";");
			// The database is encrypted, so the password above is required to open it.
			connectionString.Append("Jet OLEDB:Encrypt Database=True;");

			return connectionString.ToString();
		}

		#region IDisposable Members

		/// <summary>
		/// Закрывает соединение с БД помощника арбитражного управляющего.
		/// Вызывается при закрытии объекта
		/// </summary>
		public void Dispose()
		{
			CloseConnection();
		}

		#endregion
	}


	/// <summary>
	/// Параметры, необходимые для синхронизации
	/// </summary>
	public class ImportArgs
	{
		public List<FinanalizSyncObject> FinAnalysis { get; set; }
		public List<DeptorSyncObject> Deptors { get; set; }
		public List<ProceduresSyncObjects> Procedures { get; set; }
	}
}
