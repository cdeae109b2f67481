/*
 * Encrypts and decrypts byte arrays with AES, using a 256-bit key and IV that a caller-supplied
 * delegate provides, and builds a new Aes instance for every call. When the delegate returns null,
 * a random key and IV are generated and reported through OnKeyCreated. The object only reports
 * that key and does not store it, so decrypting later needs a delegate that returns it. Both
 * directions push the input through a read-mode CryptoStream in 4 KB chunks into a MemoryStream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SellaLor.Utils
{
    public class AesCryptography : IMelletraCrypto, IDisposable
    {
        public AesCryptography(Func<AesKey> getAesKey)
        {
            GetAesKey = getAesKey;
        }

        public event EventHandler<AesKeyCreatedEventArgs> OnKeyCreated;

        public Func<AesKey> GetAesKey { get; private set; }

        /// <summary>
        /// Reading the CryptoStream until Read returns 0 lets it process the final block and strip
        /// the padding, so the returned array holds exactly the plaintext.
        /// </summary>
        public byte[] Decrypt(byte[] value)
        {
            using (var outStream = new MemoryStream())
            using (var aes = GetAesCryptoProvider())
            using (var inStream = new MemoryStream(value))
            using (var encryptionStream = new CryptoStream(inStream, aes.CreateDecryptor(), CryptoStreamMode.Read))
            {

                var buffer = new byte[4096];
                int read;
                while ((read = encryptionStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outStream.Write(buffer, 0, read);
                }

                return outStream.ToArray();
            }
        }

        /// <summary>
        /// Only drops the key delegate, so a later Encrypt or Decrypt throws a
        /// NullReferenceException when GetAesCryptoProvider invokes it.
        /// </summary>
        public void Dispose()
        {
            GetAesKey = null;
        }

        /// <summary>
        /// Uses the same loop as Decrypt. With the default block padding of Aes.Create, the output
        /// is rounded up to a whole 16-byte block: 20 input bytes give 32.
        /// </summary>
        public byte[] Encrypt(byte[] value)
        {
            using (var outStream = new MemoryStream())
            using (var aes = GetAesCryptoProvider())
            using (var inStream = new MemoryStream(value))
            using (var encryptionStream = new CryptoStream(inStream, aes.CreateEncryptor(), CryptoStreamMode.Read))
            {

                var buffer = new byte[4096];
                int read;
                while ((read = encryptionStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outStream.Write(buffer, 0, read);
                }

                return outStream.ToArray();
            }
        }

        public Encoding GetEncoding()
        {
            return Encoding.UTF8;
        }

        /// <summary>
        /// The caller owns the returned Aes and disposes it through its using block. A supplied Key
        /// or IV of invalid length makes the setters throw.
        /// </summary>
        private Aes GetAesCryptoProvider()
        {
            var aesKey = GetAesKey();

            Aes aes = Aes.Create();
            aes.KeySize = 256;
            if (aesKey == null)
            {
                aes.GenerateIV();
                aes.GenerateKey();
                aesKey = new AesKey
                {
                    IV = aes.IV,
                    Key = aes.Key
                };

                // Raised before any data is processed, so subscribers receive the key that this
                // same call uses.
                OnKeyCreated?.Invoke(this, new AesKeyCreatedEventArgs(aesKey));
            }
            else
            {
                aes.Key = aesKey.Key;
                aes.IV = aesKey.IV;
            }

            return aes;
        }

        public class AesKey
        {
            public byte[] IV { get; set; }

            public byte[] Key { get; set; }
        }
    }
}
