using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    /// <summary>
    /// Types of stream execution.
    /// </summary>
    public enum RunTypes
    {
        /// <summary>
        /// Starts at 1; default 0 is unnamed.
        /// </summary>
        AUTOMATED = 1,
        MANUAL,

        RETRY,

        /// <summary>
        /// Client-side value for unrecognized run types.
        /// </summary>
        UNKNOWN,            // sellalor custom
    }
}
