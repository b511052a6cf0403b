/*
 * Wraps Windows DPAPI through ProtectedData, with the scope fixed at construction. Machine scope
 * lets any account on the same machine decrypt; user scope allows only the same Windows user.
 */
using System.Security.Cryptography;

namespace GALRIRIX.Common
{
    /// <summary> Шифрование DPAPI (ProtectedData) в хранилище машины или пользователя </summary>
    internal class DataProtectionHelper
    {
        public enum Store { USE_MACHINE_STORE, USE_USER_STORE }

        private readonly DataProtectionScope _scope;

        public DataProtectionHelper(Store store)
        {
            _scope = store == Store.USE_MACHINE_STORE ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
        }

        public byte[] Encrypt(byte[] data, byte[] entropy)
        {
            return ProtectedData.Protect(data, entropy, _scope);
        }

        public byte[] Decrypt(byte[] data, byte[] entropy)
        {
            // Needs the same entropy and scope that were used to encrypt; otherwise Unprotect
            // throws CryptographicException.
            return ProtectedData.Unprotect(data, entropy, _scope);
        }
    }
}
