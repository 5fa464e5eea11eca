using System.Security.Cryptography;
using Microsoft.Win32;

namespace CymeDex
{
    /// <summary>
    /// Keeps the password protected: in memory with ProtectedMemory, in the registry with
    /// ProtectedData for the current user.
    /// </summary>
    public static class SecurityManager
    {
        private const string PasswordValueName = "Chloride";

        /// <summary>
        /// Encrypts in place; the length must be a multiple of 16.
        /// </summary>
        public static void EncryptInMemoryData(byte[] buffer, MemoryProtectionScope scope)
        {
            ProtectedMemory.Protect(buffer, scope);
        }

        /// <summary>
        /// Decrypts in place what EncryptInMemoryData encrypted.
        /// </summary>
        public static void DecryptInMemoryData(byte[] buffer, MemoryProtectionScope scope)
        {
            ProtectedMemory.Unprotect(buffer, scope);
        }

        /// <summary>
        /// Stores the padded UTF-16 password encrypted for the current user.
        /// </summary>
        public static void WritePassToRegistry(byte[] password)
        {
            var protectedData = ProtectedData.Protect(password, null, DataProtectionScope.CurrentUser);
            lock (RegistryAccessor.Sync)
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryAccessor.RootRegistryKey))
            {
                key.SetValue(PasswordValueName, protectedData, RegistryValueKind.Binary);
            }
        }

        /// <summary>
        /// The padded UTF-16 password as written, or null when none is stored.
        /// </summary>
        public static byte[] ReadPassFromRegistry()
        {
            lock (RegistryAccessor.Sync)
            using (var key = Registry.CurrentUser.OpenSubKey(RegistryAccessor.RootRegistryKey))
            {
                if (!(key?.GetValue(PasswordValueName) is byte[] protectedData))
                    return null;
                return ProtectedData.Unprotect(protectedData, null, DataProtectionScope.CurrentUser);
            }
        }
    }
}
