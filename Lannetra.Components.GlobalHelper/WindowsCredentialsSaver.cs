/*
 * Stores and reads passwords in Windows Credential Manager under targets built from a fixed
 * prefix, the caller's prefix and a key. Each password is encrypted with DPAPI for the current
 * user, using the caller's entropy, and saved as base64. Reading it back needs the same prefix,
 * the same entropy and the same Windows user. Saving and deleting throw on failure instead of
 * returning false.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using CredentialManagement;

namespace Lannetra.Components.GlobalHelper
{ 
    [Obsolete("Use Lannetra.Components.Security.SecretStoreClient instead")]
    public class WindowsCredentialsSaver
    {
        private const string _startprefix = "Tallatix_";
        private string _prefix;
        private byte[] _additionalEntropy;

        public WindowsCredentialsSaver(string prefix, string additionalEntropy)
        {
            if (string.IsNullOrEmpty(additionalEntropy))
            {
                throw new ArgumentException($"additional entropy is necessary to get sufficient encryption. Please pass an entropy different from null or empty string", additionalEntropy);
            }

            _additionalEntropy = Encoding.UTF8.GetBytes(additionalEntropy);
            // Targets look like "Tallatix__<prefix><key>". There is a double underscore because
            // _startprefix already ends in "_".
            _prefix = $"{_startprefix}_{prefix}";
        }

        public bool SavePassword(string key, string password)
        {
            // The key is stored as the username as well.
            return SaveCredential(key, key, password);
        }

        public bool SaveCredential(string key, string username, string password)
        {
            var cred = new Credential();
            cred.Target = _prefix + key;
            cred.Username = username;
            cred.Password = Encrypted(password);
            cred.PersistanceType = PersistanceType.LocalComputer;

            if (!cred.Save())
            {
                throw new ApplicationException("Das Passwort konnte an folgendem Ort nicht gespeichert werden: Windows Credentials", null);
            }

            return true;
        }

        public string GetPassword(string key)
        {
            var(_, password) = GetCredential(key);
            return password;
        }

        public (string username, string password) GetCredential(string key)
        {
            var cred = new Credential() { Target = _prefix + key};
            // The result of Load is not checked: for a missing credential the password comes back
            // null and the username is whatever Load left.
            cred.Load();
            // Decryption throws if the entropy or the Windows user differ from those used when
            // saving.
            var password = string.IsNullOrEmpty(cred.Password) ? null : Decrypt(cred.Password);
            return (cred.Username, password);
        }

        public bool DeletePassword(string key)
        {
            var cred = new Credential() { Target = _prefix + key };
            if (!cred.Delete())
            {
                throw new ApplicationException("Das Passwort konnte an folgendem Ort nicht gelöscht werden: Windows Credentials", null);
            }

            return true;
        }

        private string Encrypted(string password)
        {
            // A null password is stored as the encryption of an empty string, so it reads back as
            // "".
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password ?? ""),
             _additionalEntropy, DataProtectionScope.CurrentUser));
        }

        private string Decrypt(string cmPassword)
        {
            return Encoding.UTF8.GetString(
                ProtectedData.Unprotect(Convert.FromBase64String(cmPassword ?? ""), _additionalEntropy, DataProtectionScope.CurrentUser)
            );
        }
    }

}
