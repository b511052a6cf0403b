using System;
using System.IO;
using System.Security.Cryptography;

namespace GALRIRIX.License
{
    /// <summary>
    /// Симметричный алгоритм (режим CBC) по EncryptionAlgorithm с заданными ключом и вектором
    /// </summary>
    internal static class CipherProvider
    {
        public static SymmetricAlgorithm Create(EncryptionAlgorithm algId, byte[] key, byte[] iv)
        {
            SymmetricAlgorithm alg;
            switch (algId)
            {
                case EncryptionAlgorithm.Des: alg = DES.Create(); break;
                case EncryptionAlgorithm.Rc2: alg = RC2.Create(); break;
                case EncryptionAlgorithm.Rijndael: alg = Rijndael.Create(); break;
                case EncryptionAlgorithm.TripleDes: alg = TripleDES.Create(); break;
                default: throw new CryptographicException("Algorithm ID '" + algId + "' not supported.");
            }
            alg.Mode = CipherMode.CBC;
            alg.Key = key;
            if (iv != null)
                alg.IV = iv;
            return alg;
        }
    }

    /// <summary>
    /// Преобразование расшифровки для Decryptor
    /// </summary>
    internal class DecryptTransformer
    {
        private readonly EncryptionAlgorithm _algId;

        public DecryptTransformer(EncryptionAlgorithm algId)
        {
            _algId = algId;
        }

        public byte[] IV { get; set; }

        public ICryptoTransform GetCryptoServiceProvider(byte[] bytesKey)
        {
            return CipherProvider.Create(_algId, bytesKey, IV).CreateDecryptor();
        }
    }

    /// <summary>
    /// Шифрование данных ключом; пара к Decryptor
    /// </summary>
    internal class Encryptor
    {
        private readonly EncryptionAlgorithm _algId;

        public Encryptor(EncryptionAlgorithm algId)
        {
            _algId = algId;
        }

        public byte[] IV { get; set; }

        public byte[] Encrypt(byte[] bytesData, byte[] bytesKey)
        {
            using (var alg = CipherProvider.Create(_algId, bytesKey, IV))
            using (var memStream = new MemoryStream())
            {
                using (var crStream = new CryptoStream(memStream, alg.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crStream.Write(bytesData, 0, bytesData.Length);
                }
                IV = alg.IV;
                return memStream.ToArray();
            }
        }
    }

    /// <summary>
    /// Защита данных средствами DPAPI (ProtectedData)
    /// </summary>
    internal class DataProtector
    {
        public enum StoreKind
        {
            USE_MACHINE_STORE,
            USE_USER_STORE
        }

        private readonly DataProtectionScope _scope;

        public DataProtector(StoreKind store)
        {
            _scope = store == StoreKind.USE_MACHINE_STORE ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
        }

        public byte[] Encrypt(byte[] plainText, byte[] optionalEntropy)
        {
            return ProtectedData.Protect(plainText, optionalEntropy, _scope);
        }

        public byte[] Decrypt(byte[] cipherText, byte[] optionalEntropy)
        {
            return ProtectedData.Unprotect(cipherText, optionalEntropy, _scope);
        }
    }

    internal static class Alert
    {
        private static log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Alert));

        public static void ShowErrorBox(Exception ex)
        {
            _log.Error(ex.Message, ex);
            System.Windows.Forms.MessageBox.Show(ex.Message, "Ошибка", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
    }
}
