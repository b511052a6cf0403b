using System;
using System.Text;

namespace GALRIRIX.ZALTARIX.UI
{
    /// <summary>
    /// Пароль учетных данных Витрины данных хранится в базе в виде Base64 (UTF-8).
    /// </summary>
    public static class StringHelper
    {
        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }

        public static string Base64Decode(string encoded)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
        }
    }
}
