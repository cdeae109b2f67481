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
        public DpApiCryptography(DataProtectionScope scope)
        {
            Scope = scope;
        }

        public DataProtectionScope Scope { get; private set; }

        public byte[] Decrypt(byte[] value)
        {
            return ProtectedData.Unprotect(value, null, Scope);
        }

        public byte[] Encrypt(byte[] value)
        {
            return ProtectedData.Protect(value, null, Scope);
        }

        public Encoding GetEncoding()
        {
            return Encoding.UTF8;
        }

        public void Dispose()
        {
        }
    }
}
