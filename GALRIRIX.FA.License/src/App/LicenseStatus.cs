using System;
using GALRIRIX.FA.License;
using GALRIRIX.FA.License.LicenseOnline;
using GALRIRIX.FA.License.ServerLicense.Models;

namespace App
{
    /// <summary>
    /// Состояние онлайн-лицензии (вызывающие зовут его и LicenseOnlineController): хранит методы,
    /// которые передаёт приложение (прокси, версия, фоновое обновление), и флаг регистрации по ключу.
    /// Онлайн-лицензию выдаёт сервер лицензий - сервис входа, который здесь не воссоздан, поэтому
    /// онлайн-члены всегда отказывают: лицензии нет, поддержки нет, получение лицензии - ошибка.
    /// </summary>
    internal class LicenseStatus
    {
        private static LicenseOnlineMethodBuilder _builder;

        /// <summary> Регистрация по ключу (файл info.txt) вместо онлайн-регистрации </summary>
        public static bool UseIronKeyRegistration { get; set; }

        public static void SetMethodBuilder(LicenseOnlineMethodBuilder builder)
        {
            _builder = builder;
        }

        /// <summary> Настройки прокси из приложения; без них - без прокси </summary>
        public static ProxySettings GetProxySettings()
        {
            return _builder?.getProxySettings?.Invoke() ?? new ProxySettings();
        }

        public static void SaveProxySettings(ProxySettings settings)
        {
            _builder?.saveProxySettings?.Invoke(settings);
        }

        /// <summary> null, когда приложение не сообщило настройку </summary>
        public static bool? GetBackgroundUpdate()
        {
            return _builder?.isBackgroundUpdate?.Invoke();
        }

        /// <summary>
        /// Дата файла старой регистрации сверяется с датой сервера лицензий; сервер здесь не
        /// воссоздан, так что проверка не проходит.
        /// </summary>
        public static bool IsValidDateCreateFileOldRegistrtion
        {
            get { return false; }
        }

        protected string _version;
        protected string _contractNumber;
        protected MachineInfo _mi;

        public LicenseStatus()
        {
            _version = _builder?.getProductVersion?.Invoke();
            _contractNumber = GetContractNumber();
        }

        public string GetContractNumber()
        {
            return new LicenseStorage().LoadContract();
        }

        public bool HasIronKeyLicense()
        {
            return new LicenseContext().HasValidLicence();
        }

        private static Exception NoServer()
        {
            return new Lib.LicenseControl.LicenseException("Сервер лицензий недоступен: онлайн-лицензия не получена.");
        }

        public license_unpacked GetLicense() { throw NoServer(); }

        public license_unpacked GetLicenseData() { throw NoServer(); }

        protected license_unpacked GetLicense(license_response response) { throw NoServer(); }

        protected license_file GetLicenseFile() { throw NoServer(); }

        public DateTime GetSupportDate(license_unpacked license)
        {
            return DateTime.MinValue;
        }

        public bool HasValidLicence(license_unpacked license)
        {
            return false;
        }

        public bool HasValidSupport(license_unpacked license)
        {
            return false;
        }
    }
}
