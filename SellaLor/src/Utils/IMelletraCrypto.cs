using System;

namespace SellaLor.Utils
{
    /// <summary>
    /// Provide methods for encrypting and decrypting MELLETRA server content as well as obtaining encoding for byte/string conversion
    /// </summary>
    public interface IMelletraCrypto : IDisposable
    {
        /// <summary>
        /// Decrypt should reverse Encrypt. GetEncoding supplies the text encoding for converting to
        /// and from strings.
        /// </summary>
        byte[] Decrypt(byte[] value);

        byte[] Encrypt(byte[] value);

        /// <summary>
        /// The same encoding must be used on both sides of a byte/string conversion, or round-trips
        /// will not match.
        /// </summary>
        System.Text.Encoding GetEncoding();
    }
}
