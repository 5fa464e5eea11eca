using System;

namespace Cobalt.Infrastructure.cmdbSecret
{

    /// <summary>
    /// Decrypts settings given encrypted (keys with a "+" prefix).
    /// </summary>
    public static class SecretProperty
    {
        /// <summary>
        /// No decryption key is configured for this code base, so every encrypted value fails
        /// with PropertyEncryptionException rather than being passed on unread.
        /// </summary>
        public static string Decrypt(string propertyName, string encryptedValue)
        {
            throw new PropertyEncryptionException("Cannot decrypt the setting " + propertyName + ": no decryption key is configured.");
        }
    }

}
