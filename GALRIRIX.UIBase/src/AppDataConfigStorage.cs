/*
 * Persists one settings object as an XML file named after the storage's name, in a config folder
 * under the user's ApplicationData directory, and defines the exceptions raised when that fails.
 * Load returns a fresh instance of the configured type when no file exists, and otherwise
 * deserializes the file. Save first copies any existing file to a .bak sibling, makes sure the
 * folder exists, then overwrites the file. Load and Save build their serializer from the same type
 * and known types and both use Encoding.Default, so a file written by Save is read back by Load
 * with the same encoding.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Text;
using log4net;

namespace GALRIRIX.UIBase
{
	#region Exceptions

	/// <summary>
	/// Raised by Load after the error has been logged; the serializer or I/O error is kept as the
	/// inner exception.
	/// </summary>
	public class OptionLoadExeption : System.ApplicationException
	{
		public OptionLoadExeption(string message)
			: base(message)
		{
		}

		public OptionLoadExeption(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// Raised by Save after the error has been logged; the serializer or I/O error is kept as the
	/// inner exception.
	/// </summary>
	public class OptionSaveExeption : System.ApplicationException
	{
		public OptionSaveExeption(string message)
			: base(message)
		{
		}

		public OptionSaveExeption(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	#endregion Exceptions

	public class AppDataConfigStorage
	{
		static ILog _log = LogManager.GetLogger(typeof(AppDataConfigStorage));

		#region Config

		private string _name;
		private Type[] _knownTypes;
		/// <summary>
		/// Root type for XmlSerializer and for Activator.CreateInstance, so it needs a public
		/// parameterless constructor for Load to work when no file exists.
		/// </summary>
		public Type _type;

		public AppDataConfigStorage(string name, Type type, Type[] knownTypes)
		{
			this._name = name;
			this._type = type;
			this._knownTypes = knownTypes;
		}

		public static string GetDirectory()
		{
			// Takes the directory part of a full path built by GetFileNameEx, so it matches the
			// folder where config files are placed.
			return Path.GetDirectoryName(GetFileNameEx("fake", "txt"));
		}

		/// <summary>
		/// Инициализация директории с конфигами если они не существуют
		/// </summary>
		public static void InitDirectory()
		{
			string dir = GetDirectory();
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			_log.InfoFormat("checking directory: {0}", dir);
		}

		public void Clear()
		{
			//try delete
			if (File.Exists(GetFileName()))
				File.Delete(GetFileName());
		}

		public object Load()
		{
			// A missing file is not an error: callers get a default-constructed object of _type
			// instead.
			if (File.Exists(GetFileName()) == false)
				return Activator.CreateInstance(_type);

			try
			{
				// Sarting the xml deserialization
				XmlSerializer xmlSerializer = new XmlSerializer(_type, _knownTypes);
				StreamReader reader = new StreamReader(GetFileName(), Encoding.Default);
				object entity = xmlSerializer.Deserialize(reader);
				reader.Close();
				return entity;
			}
			catch (Exception exp)
			{
				//Bug#2073: отчет в лог
				_log.Error("Ошибка загрузки настроек программы", exp);
				throw new OptionLoadExeption("Ошибка загрузки настроек программы", exp);
			}
		}

		public void Save(ConfigHost entity)
		{
			// Backup runs before the writer truncates the file, so a copy of the last saved
			// settings exists first; a failed backup is only logged and the save goes on.
			Backup();
			try
			{
				InitDirectory();
				// Sarting the xml serialization
				XmlSerializer xmlSerializer = new XmlSerializer(_type, _knownTypes);
				// append is false, so the file is replaced rather than added to.
				StreamWriter writer = new StreamWriter(GetFileName(), false, Encoding.Default);
				xmlSerializer.Serialize(writer, entity);
				writer.Close();
			}
			catch (Exception exp)
			{
				//Bug#2073: отчет в лог
				_log.Error("Ошибка сохранения настроек программы", exp);
				throw new OptionSaveExeption("Ошибка сохранения настроек программы", exp);
			}
		}

		public bool IsConfigExists()
		{
			return File.Exists(GetFileName());
		}

		private void Backup()
		{
			if (File.Exists(GetFileName()))
			{
				try
				{
					// overwrite is true, so only the most recent previous version is kept, e.g.
					// main.xml is copied to main.xml.bak.
					File.Copy(GetFileName(), GetFileName() + ".bak", true);
				}
				catch (Exception e)
				{
					_log.ErrorFormat("Can not create config backup", e);
				}
			}
		}

		private string GetFileName()
		{
			return GetFileNameEx(_name, "xml");
		}

		public static string GetFileNameEx(string fname, string ext)
		{
			// For example, name "main" with ext "xml" gives the ApplicationData folder, then
			// AppConfig.ConfigDir, then main.xml.
			return System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppConfig.ConfigDir), string.Format("{0}.{1}", fname, ext));
		}

		#endregion Config
	}
}
