using System;

namespace Lib.LicenseControl
{
    /// <summary> Лицензию не удалось получить или проверить </summary>
    internal class LicenseException : Exception
    {
        public LicenseException(string message) : base(message) { }
    }
}
