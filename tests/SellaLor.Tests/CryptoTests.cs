using System.Security.Cryptography;
using SellaLor.Utils;
using Xunit;

namespace SellaLor.Tests
{
    public class CryptoTests
    {
        /// <summary>
        /// The method and scope the add-in stores connection passwords and tokens with
        /// (MelletraCryptography); a value saved in one session must decrypt in the next.
        /// </summary>
        [Fact]
        public void StoredSecretDecryptsToTheOriginalInALaterHandler()
        {
            const string secret = "pa$$wörd-ünïcode";
            string encrypted;
            using (var handler = new MelletraCryptoHandler(MelletraCryptoHandler.MelletraEncryptionMethods.EncryptWithNonStaticKeyForNonAdmin, null, DataProtectionScope.LocalMachine))
            {
                encrypted = handler.EncryptAndBase64(secret);
            }
            Assert.NotEqual(secret, encrypted);

            using (var handler = new MelletraCryptoHandler(MelletraCryptoHandler.MelletraEncryptionMethods.EncryptWithNonStaticKeyForNonAdmin, null, DataProtectionScope.LocalMachine))
            {
                Assert.Equal(secret, handler.DecryptFromBase64StringToString(encrypted));
            }
        }
    }
}
