using System;
using System.Security.Cryptography;
using System.Text;

namespace SellaLor.Utils
{
    /// <summary>
    /// DPAPI (ProtectedData) in the given scope; no extra entropy.
    /// </summary>
    public class DpApiCryptography : IMelletraCrypto
    {
        private readonly DataProtectionScope _scope;

        public DpApiCryptography(DataProtectionScope scope)
        {
            _scope = scope;
        }

        public byte[] Decrypt(byte[] value)
        {
            // With no entropy, only the scope limits who can unprotect. Data from another user or
            // machine fails with CryptographicException.
            return ProtectedData.Unprotect(value, null, _scope);
        }

        public byte[] Encrypt(byte[] value)
        {
            return ProtectedData.Protect(value, null, _scope);
        }

        public Encoding GetEncoding()
        {
            return Encoding.UTF8;
        }

        /// <summary>
        /// Holds no state, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
