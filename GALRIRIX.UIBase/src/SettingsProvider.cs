using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using log4net;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Keeps the program's user settings in one XML file, user.config, in the folder
    /// %APPDATA%\&lt;dir&gt; set by Initialize(dir). Each setting is stored under its name as its
    /// serialized text; a setting that the file does not hold takes its default value.
    /// </summary>
    public class SettingsProvider : System.Configuration.SettingsProvider
    {
        private const string FILE_NAME = "user.config";
        private static readonly ILog _log = LogManager.GetLogger(typeof(SettingsProvider));
        private static readonly object _lock = new object();
        private static string _dir = string.Empty;

        /// <summary>
        /// Sets the settings folder under %APPDATA%, e.g. "Northsoft\FA".
        /// </summary>
        public static void Initialize(string dir)
        {
            _dir = dir ?? string.Empty;
        }

        /// <summary>
        /// Full path of the settings file.
        /// </summary>
        public static string SettingsFileName
        {
            get
            {
                string appData = Environment.GetEnvironmentVariable("APPDATA");
                if (string.IsNullOrEmpty(appData))
                {
                    appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }
                return Path.Combine(Path.Combine(appData, _dir), FILE_NAME);
            }
        }

        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(string.IsNullOrEmpty(name) ? typeof(SettingsProvider).Name : name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            Dictionary<string, string> stored = Read();
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                string text;
                if (stored.TryGetValue(property.Name, out text))
                {
                    value.SerializedValue = text;
                }
                value.IsDirty = false;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            lock (_lock)
            {
                Dictionary<string, string> stored = Read();
                foreach (SettingsPropertyValue value in collection)
                {
                    // A setting without a value is dropped, so it takes its default again.
                    object serialized = value.SerializedValue;
                    if (serialized == null)
                    {
                        stored.Remove(value.Name);
                    }
                    else
                    {
                        stored[value.Name] = serialized.ToString();
                    }
                }
                string fileName = SettingsFileName;
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                var root = new XElement("settings");
                foreach (var pair in stored)
                {
                    root.Add(new XElement("setting", new XAttribute("name", pair.Key), pair.Value));
                }
                new XDocument(root).Save(fileName);
            }
        }

        /// <summary>
        /// The stored settings; none when the file is missing or unreadable (the error is logged).
        /// </summary>
        private static Dictionary<string, string> Read()
        {
            var stored = new Dictionary<string, string>();
            string fileName = SettingsFileName;
            if (!File.Exists(fileName))
            {
                return stored;
            }
            try
            {
                foreach (XElement setting in XDocument.Load(fileName).Root.Elements("setting"))
                {
                    string name = (string)setting.Attribute("name");
                    if (name != null)
                    {
                        stored[name] = setting.Value;
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error(string.Format("Error on load settings {0}", fileName), e);
            }
            return stored;
        }
    }
}
