using GALRIRIX.FA.License.LicenseOnline.UI.Registration;

namespace GALRIRIX.FA.License.ServerLicense
{
    /// <summary>
    /// Параметры обмена с сервером лицензий. Сам сервер (сервис входа) здесь не воссоздан: его
    /// редакция, адреса, ключи и алгоритм подписи не известны и оставлены пустыми, поэтому ответы
    /// не расшифровываются и не проходят проверку подписи - онлайн-лицензия не выдаётся.
    /// </summary>
    internal static class Config
    {
        public static readonly string Edition = string.Empty;
        public static readonly string psAlgorithmHashance = string.Empty;
        // Запросы WMI: "Select" + select + " from Win32_..."
        public static readonly string select = " *";
        public static readonly string managementScope = @"root\CIMV2";
        public static readonly string defaultProcessorId = string.Empty;

        public static class UnpackLicenseErrorParameters
        {
            public static readonly string Error = string.Empty;
        }
    }

    internal static class FnMethodParams
    {
        // Имя операции сервера (ServerOperation) идёт путём после адреса сервера
        public static readonly string MethodPrefix = "/";
        public static readonly string LicenseParamsUrl = string.Empty;
        public static readonly string DiagnosticInfoUrl = string.Empty;
        public static readonly string[] FileRetrievalService = { string.Empty };
    }

    /// <summary> Ключ и вектор расшифровки ответов сервера не известны: расшифровка отказывает </summary>
    internal static class DataLicensing
    {
        public static readonly string key = string.Empty;
        public static readonly string iv = string.Empty;
    }

    internal static class AccountParams
    {
        public static class types
        {
            // Логин этого типа уходит на сервер как телефон, остальные - как почта
            public static readonly string AccountLogin = AccountType.phone.ToString();
        }
    }
}
