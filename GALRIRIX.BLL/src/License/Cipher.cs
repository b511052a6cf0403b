using System;
using System.Security.Cryptography;

namespace GALRIRIX.License
{
    // Шифратор, расшифровщик, защита DPAPI и сообщение об ошибке - те же, что в GALRIRIX.FA.License,
    // под именами, которыми их зовет эта часть.

    internal class Encryptor : global::App.CipherEncryptor
    {
        public Encryptor(EncryptionAlgorithm algId) : base((global::App.CipherAlgorithm)algId) { }
    }

    /// <summary>
    /// Преобразование расшифровки для Decryptor
    /// </summary>
    internal class DecryptTransformer : global::App.DecryptorFactory
    {
        public DecryptTransformer(EncryptionAlgorithm algId) : base((global::App.CipherAlgorithm)algId) { }

        public ICryptoTransform GetCryptoServiceProvider(byte[] bytesKey)
        {
            return CreateDecryptor2(bytesKey);
        }
    }

    internal class DataProtector : GALRIRIX.Common.DataProtectionHelper
    {
        public enum StoreKind
        {
            USE_MACHINE_STORE,
            USE_USER_STORE
        }

        public DataProtector(StoreKind store) : base((Store)store) { }
    }

    internal static class Alert
    {
        public static void ShowErrorBox(Exception ex)
        {
            GALRIRIX.Common.Alert.ShowErrorBox(ex);
        }
    }
}
