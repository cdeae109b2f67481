/*
 * Encrypts and decrypts strings through one shared MelletraCryptoHandler, with Base64 text as the
 * encrypted form. A null input passes through as null.
 */
using SellaLor.Utils;
using static SellaLor.Utils.AesCryptography;
using System.Security.Cryptography;

namespace Melletra.DotNetCore.Utility
{
    public static class MelletraCryptography
    {        
        /// <summary>
        /// The handler is created once per process and used by both methods. So a value from
        /// Encrypt is meant to be passed back to Decrypt under the same settings.
        /// </summary>
        private static MelletraCryptoHandler _cryptoHandler = new MelletraCryptoHandler(MelletraCryptoHandler.MelletraEncryptionMethods.EncryptWithNonStaticKeyForNonAdmin, null, DataProtectionScope.LocalMachine, null);

        public static string Encrypt(string value)
        {
            if (value == null)
            {
                return null;
            }
            return _cryptoHandler.EncryptAndBase64(value);
        }

        public static string Decrypt(string value)
        {
            if (value == null)
            {
                return null;
            }
            return _cryptoHandler.DecryptFromBase64StringToString(value);
        }
    }
}
