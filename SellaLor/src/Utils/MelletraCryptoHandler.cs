/*
 * Chooses one IMelletraCrypto implementation from the configured method, caches it in _Crypto on
 * first use and passes encrypt and decrypt calls to it. Null input is returned as null, and Base64
 * helpers wrap both directions. Rsa_DpApi picks RSA unless the data is longer than RSA allows, and
 * then uses DPAPI. When a Rsa_DpApi decrypt throws, a second attempt is made with DPAPI. AES
 * key-creation events are forwarded through OnAesKeyCreated, and Dispose disposes the cached
 * implementation.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SellaLor.Utils
{
    public class MelletraCryptoHandler : IDisposable
    {
        /// <summary>
        /// Set on the first GetMelletraCrypto call and reused for every later call, whatever the
        /// data length.
        /// </summary>
        private IMelletraCrypto _Crypto;

        public MelletraCryptoHandler(
            MelletraEncryptionMethods method,
            string domain = null,
            DataProtectionScope scope = DataProtectionScope.LocalMachine,
            Func<AesCryptography.AesKey> getAesKey = null)
        {
            Method = method;
            ProtectionScope = scope;
            Domain = domain;
            GetAesKey = getAesKey;
        }

        public event EventHandler<AesKeyCreatedEventArgs> OnAesKeyCreated;

        public string Domain { get; private set; }

        public Func<AesCryptography.AesKey> GetAesKey { get; private set; }

        public MelletraEncryptionMethods Method { get; private set; }

        public DataProtectionScope ProtectionScope { get; private set; }

        /// <summary>
        /// For Rsa_DpApi, the first attempt uses whichever implementation is cached. If it throws,
        /// a temporary DPAPI instance tries again. For any other method the exception is rethrown.
        /// </summary>
        public byte[] Decrypt(byte[] value)
        {
            if (value == null)
            {
                return (null);
            }

            // No data length is passed here, so on a first call with Rsa_DpApi the comparison
            // against 0 caches RSA.
            var crypto = GetMelletraCrypto(Method);
            try
            {
                return crypto.Decrypt(value);
            }
            catch
            {
                if (Method != MelletraEncryptionMethods.Rsa_DpApi)
                {
                    throw;
                }
            }

            // This DPAPI instance is not cached and is disposed in the finally block.
            crypto = new DpApiCryptography(ProtectionScope);
            try
            {
                return crypto.Decrypt(value);
            }
            finally
            {
                crypto.Dispose();
            }
        }

        public byte[] DecryptFromBase64String(string base64Value)
        {
            if (base64Value == null)
            {
                return (null);
            }

            return (Decrypt(Convert.FromBase64String(base64Value)));
        }

        public string DecryptFromBase64StringToString(string base64Value)
        {
            if (base64Value == null)
            {
                return (null);
            }

            return (DecryptToString(Convert.FromBase64String(base64Value)));
        }

        /// <summary>
        /// Decodes with the encoding of the implementation that actually decrypted. It returns null
        /// when that implementation returns null.
        /// </summary>
        public string DecryptToString(byte[] value)
        {
            var crypto = GetMelletraCrypto(Method);
            try
            {
                var decryptedValue = crypto.Decrypt(value);
                if (decryptedValue == null)
                {
                    return (null);
                }

                return crypto.GetEncoding().GetString(decryptedValue);
            }
            catch
            {
                if (Method != MelletraEncryptionMethods.Rsa_DpApi)
                {
                    throw;
                }
            }

            // Fallback path for Rsa_DpApi only. It mirrors Decrypt but decodes the result to text.
            crypto = new DpApiCryptography(ProtectionScope);
            try
            {
                return crypto.GetEncoding().GetString(crypto.Decrypt(value));
            }
            finally
            {
                crypto.Dispose();
            }
        }

        public void Dispose()
        {
            if (_Crypto != null)
            {
                _Crypto.Dispose();
                _Crypto = null;
            }
        }

        public byte[] Encrypt(byte[] value)
        {
            if (value == null)
            {
                return (null);
            }

            // Passing the length lets Rsa_DpApi choose DPAPI for data too long for RSA.
            return (GetMelletraCrypto(Method, value.Length).Encrypt(value));
        }

        public byte[] Encrypt(string value)
        {
            if (value == null)
            {
                return (null);
            }

            // Only Rsa_DpApi uses the length, so the other methods pass 0. The UTF-8 byte count
            // matters because "é" counts as 2 bytes, not 1 character.
            var encodedStringSize = Method == MelletraEncryptionMethods.Rsa_DpApi ? Encoding.UTF8.GetByteCount(value) : 0;
            var crypto = GetMelletraCrypto(Method, encodedStringSize);
            return (crypto.Encrypt(crypto.GetEncoding().GetBytes(value)));
        }

        public string EncryptAndBase64(byte[] value)
        {
            if (value == null)
            {
                return (null);
            }

            return (Convert.ToBase64String(Encrypt(value)));
        }

        public string EncryptAndBase64(string value)
        {
            if (value == null)
            {
                return (null);
            }

            return (Convert.ToBase64String(Encrypt(value)));
        }

        /// <summary>
        /// The implementation is chosen once. For Rsa_DpApi, a first call with 150 bytes against an
        /// RSA maximum of 100 caches DPAPI, and later calls keep using DPAPI.
        /// </summary>
        private IMelletraCrypto GetMelletraCrypto(MelletraEncryptionMethods method, long dataLength = 0)
        {
            IMelletraCrypto crypto = null;
            if (_Crypto == null)
            {
                switch (method)
                {
                    case MelletraEncryptionMethods.Aes:
                        {
                            var aesCrypto = new AesCryptography(GetAesKey);
                            // The lambda reads OnAesKeyCreated when the event fires, so handlers
                            // added after this point still receive it.
                            aesCrypto.OnKeyCreated += (sender, args) => OnAesKeyCreated?.Invoke(sender, args);
                            crypto = aesCrypto;
                        }

                        break;

                    case MelletraEncryptionMethods.DpApi:
                    // Both of these enum values map to the same DPAPI implementation.
                    case MelletraEncryptionMethods.EncryptWithNonStaticKeyForNonAdmin:
                        crypto = new DpApiCryptography(ProtectionScope);
                        break;

                    case MelletraEncryptionMethods.Rsa:
                        crypto = new RsaCryptography(Domain);
                        break;

                    case MelletraEncryptionMethods.Rsa_DpApi:

                        var rsaCrypto = new RsaCryptography(Domain);
                        if (rsaCrypto.GetMaxStringLength() < dataLength)
                        {
                            crypto = new DpApiCryptography(ProtectionScope);
                        }
                        else
                        {
                            crypto = rsaCrypto;
                        }

                        break;
                }

                // Reached when the method value matches no case.
                if (crypto == null)
                {
                    throw new NullReferenceException("No valid cryptography type was selected.");
                }

                _Crypto = crypto;
            }
            else
            {
                crypto = _Crypto;
            }

            // Applies per call: when RSA is cached but this data exceeds its limit, a new uncached
            // DPAPI instance handles just this call.
            var cachedRsa = crypto as RsaCryptography;
            if (method == MelletraEncryptionMethods.Rsa_DpApi && cachedRsa != null && cachedRsa.GetMaxStringLength() < dataLength)
            {
                crypto = new DpApiCryptography(ProtectionScope);
            }

            return (crypto);
        }

        public enum MelletraEncryptionMethods
        {
            DpApi,
            Rsa,
            Rsa_DpApi,
            Aes,
            EncryptWithNonStaticKeyForNonAdmin
        }
    }
}
