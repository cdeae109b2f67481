using System;

namespace Melletra.DotNetCore.Connections.Exceptions
{
    /// <summary>
    /// The signed-in user lacks the role or grants a product needs; the message says which.
    /// </summary>
    public class InvalidUserException : Exception
    {
        public InvalidUserException(string message) : base(message)
        {
        }
    }
}
