/*
 * Holds the login username and password, keeping the password encrypted in memory and persisting
 * both through the registry. The username setter writes to or removes from the registry at once,
 * while the password is written only by an explicit SaveToRegistry call. The password getter
 * decrypts a copy of the stored bytes, so the field stays encrypted between reads.
 * CreateFromRegistry rebuilds a model from the stored values.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using CymeDex.DMS.Login.interfaces;

namespace CymeDex.DMS.Login
{
    public class LoginModel : ILoginModel
    {
        private string _username;
        /// <summary>
        /// Unicode bytes of the password, zero-padded to a multiple of 16 and encrypted in place;
        /// null when no password is set.
        /// </summary>
        private byte[] _password;

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                if (string.IsNullOrEmpty(_username))
                    RegistryAccessor.RemoveFromRegistry("Username");
                else
                    RegistryAccessor.WriteToRegistry("Username", _username);
            }
        }

        // decrypts the password on return, pads it to the block size on set
        public string Password
        {
            get
            {
                if (_password == null || _password.Length == 0)
                    return null;

                var decryptedData = new byte[_password.Length];
                _password.CopyTo(decryptedData, 0);

                SecurityManager.DecryptInMemoryData(decryptedData, MemoryProtectionScope.SameLogon);

                var decryptedString = Encoding.Unicode.GetString(decryptedData);
                return decryptedString.TrimEnd('\0'); // Remove the zero padding added to reach full block size
            }
            set
            {
                // Blank or whitespace input clears the password, so the getter then returns null
                // rather than an empty string.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _password = null;
                    return;
                }

                var data = Encoding.Unicode.GetBytes(value);
                // For example, a five-character password gives 10 UTF-16 bytes, which are
                // zero-padded to 16; the getter's TrimEnd of zero characters strips the padding
                // again.
                PadToMultipleOf(ref data, 16);
                _password = data;
                // SameLogon scope lets code running in the same logon session decrypt these bytes.
                SecurityManager.EncryptInMemoryData(_password, MemoryProtectionScope.SameLogon);
            }
        }

        public void SaveToRegistry()
        {
            // With no password, only the stored password entry is removed; the username is written
            // only in the other branch.
            if (_password == null)
            {
                RegistryAccessor.RemoveFromRegistry("Chloride");
            }
            else
            {
                var decryptedData = new byte[_password.Length];
                _password.CopyTo(decryptedData, 0);
                SecurityManager.DecryptInMemoryData(decryptedData, MemoryProtectionScope.SameLogon);
                SecurityManager.WritePassToRegistry(decryptedData);

                if (String.IsNullOrEmpty(_username))
                    RegistryAccessor.RemoveFromRegistry("Username");
                else
                    RegistryAccessor.WriteToRegistry("Username", _username);
            }
        }

        public static LoginModel CreateFromRegistry()
        {
            var retVal = new LoginModel();
            try
            {
                retVal._username = RegistryAccessor.ReadFromRegistry("Username");
                retVal._password = SecurityManager.ReadPassFromRegistry();
                // Values read from the registry are encrypted in place right away, so they match
                // the form the Password setter stores.
                if (retVal._password != null && retVal._password.Length != 0)
                    SecurityManager.EncryptInMemoryData(retVal._password, MemoryProtectionScope.SameLogon);
            }
            catch
            {
                // Any failure while reading yields an empty model rather than a partly filled one.
                return new LoginModel();
            }
            return retVal;
        }

        private static void PadToMultipleOf(ref byte[] src, int pad)
        {
            // Rounds up to the next multiple: a length of 10 with pad 16 gives (10+15)/16*16 = 16,
            // and Array.Resize fills the added bytes with zeros.
            var len = (src.Length + pad - 1) / pad * pad;
            Array.Resize(ref src, len);
        }
    }
}
