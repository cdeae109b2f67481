/*
 * Carries the key and IV that AesCryptography generated to OnKeyCreated subscribers.
 */
using System;

namespace SellaLor.Utils
{
    public class AesKeyCreatedEventArgs : EventArgs
    {
        public AesKeyCreatedEventArgs(AesCryptography.AesKey aesKey)
        {
            AesKey = aesKey;
        }

        public AesCryptography.AesKey AesKey { get; private set; }
    }
}
