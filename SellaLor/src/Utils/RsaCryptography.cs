using System;
using System.Security.Cryptography;
using System.Text;

namespace SellaLor.Utils
{
    /// <summary>
    /// RSA (OAEP) with a key pair kept per domain in the user's key container store, so values
    /// encrypted for one domain decrypt only with that domain's key.
    /// </summary>
    public class RsaCryptography : IMelletraCrypto
    {
        private const int KeySize = 2048;
        private RSACryptoServiceProvider _rsa;

        public RsaCryptography(string domain)
        {
            var parameters = new CspParameters { KeyContainerName = "SellaLor." + domain };
            _rsa = new RSACryptoServiceProvider(KeySize, parameters) { PersistKeyInCsp = true };
        }

        /// <summary>
        /// The public key as RSA key-value XML (modulus and exponent).
        /// </summary>
        public string PublicKey
        {
            get { return _rsa.ToXmlString(false); }
        }

        /// <summary>
        /// Longest plain value in bytes one OAEP (SHA-1) block can hold.
        /// </summary>
        public long GetMaxStringLength()
        {
            return _rsa.KeySize / 8 - 42;
        }

        public byte[] Decrypt(byte[] value)
        {
            return _rsa.Decrypt(value, true);
        }

        public byte[] Encrypt(byte[] value)
        {
            return _rsa.Encrypt(value, true);
        }

        public Encoding GetEncoding()
        {
            return Encoding.UTF8;
        }

        public void Dispose()
        {
            if (_rsa != null)
            {
                _rsa.Dispose();
                _rsa = null;
            }
        }
    }
}
