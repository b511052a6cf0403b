using System.Configuration;

namespace GALRIRIX.BLL
{
    /// <summary>
    /// Настройки уровня бизнес-логики. Адреса внешних сервисов берутся из appSettings
    /// конфигурации программы (ключи MimelioUrl и ProbiliUrl, без завершающего слеша).
    /// </summary>
    public class Settings
    {
        private static readonly Settings _instance = new Settings();
        public static Settings Instance { get { return _instance; } }

        /// <summary>
        /// Файл пользовательских настроек программы
        /// </summary>
        public string ConfigFileName { get; set; }

        public string MimelioUrl { get { return ConfigurationManager.AppSettings["MimelioUrl"]; } }

        public string ProbiliUrl { get { return ConfigurationManager.AppSettings["ProbiliUrl"]; } }
    }
}
