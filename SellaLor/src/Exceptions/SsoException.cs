using System;

namespace SellaLor.Exceptions
{
    /// <summary>
    /// Indicates some aspect of single sign on has failed eg. entering the wrong password, or permissioning.
    /// </summary>
    public class SsoException : Exception
    {
        /// <summary>
        /// Used when there is no message to give.
        /// </summary>
        public SsoException() { }

        public SsoException(string message) : base(message)
        {
        }
    }
}
