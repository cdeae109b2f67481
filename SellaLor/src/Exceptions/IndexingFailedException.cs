using System;

namespace SellaLor.Exceptions
{
    /// <summary>
    /// Indicaes the data upload has failed.
    /// </summary>
    public class IndexingFailedException : Exception
    {
        /// <summary>
        /// Carries the reason the upload failed.
        /// </summary>
        public IndexingFailedException(string message) : base(message)
        { }
    }
}
