/*
 * Holds application-wide settings: static product, version, language and config directory values,
 * plus a single lazily created instance that owns the host configuration. LoadHostConfig and
 * SaveHostConfig each build an AppDataConfigStorage named "ConfigHost" with the known types passed
 * to ConfigureTypes. ConfigureTypes must run first for those types to be used; until then the
 * storage receives null. Load and save failures of the option exception types are turned into user
 * warnings instead of being rethrown.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using log4net;

namespace GALRIRIX.UIBase
{
    public class AppConfig
    {
        public static string ConfigDir { get; set; }
        public static XmlLanguage Language { get; set; }
        public static string Product { get; set; }
        public static string Version { get; set; }

        private static AppConfig _instance;
        /// <summary>
        /// Created on first access and reused on every later access.
        /// </summary>
        public static AppConfig Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppConfig();
                }
                return _instance;
            }
        }

        private ConfigHost _hostCfg = new ConfigHost();
        public ConfigHost HostConfig { get { return _hostCfg; } }

        private static ILog _log = LogManager.GetLogger(typeof(AppConfig));
        private delegate void Invoker();

        private System.Type[] _knownTypes;

        public void ConfigureTypes(System.Type[] knownTypes)
        {
            _log.InfoFormat("configure known types");
            _knownTypes = knownTypes;
        }
        private AppConfig() { }

        public void LoadHostConfig()
        {
            try
            {
                AppDataConfigStorage _cfgHostStorage = new AppDataConfigStorage("ConfigHost", typeof(ConfigHost), _knownTypes);
                // When no stored config exists, defaults are applied and a process restart is
                // requested through Windows Forms Application.Restart. The finally block still
                // runs PostDeSerialization.
                if (!_cfgHostStorage.IsConfigExists())
                {
                    _hostCfg.RestoreDefaults();
                    _log.InfoFormat("Restored default config");
                    System.Windows.Forms.Application.Restart();
                }
                else
                {
                    _hostCfg = _cfgHostStorage.Load() as ConfigHost;
                    _log.InfoFormat("Loaded config version {0}.{1}", _hostCfg.VersionMajor, _hostCfg.VersionMinor);
                }
            }
            catch (OptionLoadExeption)
            {
                _hostCfg = new ConfigHost();
                _hostCfg.RestoreDefaults();
                _log.InfoFormat("Restored default config");
                // The warning is queued on the UI dispatcher with BeginInvoke, so LoadHostConfig
                // returns without waiting for the user to dismiss it.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Invoker)(() => { Alert.Warning(Application.Current.MainWindow, "При восстановлении настроек произошла ошибка.\nБудут использованы настройки по умолчанию."); }));
            }
            finally
            {
                // Runs on every path: after a successful load, after defaults are restored, and
                // after recovering from a load failure.
                _hostCfg.PostDeSerialization();
            }
        }

        public void SaveHostConfig()
        {
            try
            {
                AppDataConfigStorage _cfgHostStorage = new AppDataConfigStorage("ConfigHost", typeof(ConfigHost), _knownTypes);
                _cfgHostStorage.Save(_hostCfg);
            }
            catch (OptionSaveExeption)
            {
                // Only OptionSaveExeption is caught and reported here, with no owner window. The
                // settings stay in memory unsaved, and any other exception propagates.
                Alert.Warning(null, "При сохранении настроек произошла ошибка.\nТекущие настройки программы не будут сохранены.");
            }
        }
    }
}
