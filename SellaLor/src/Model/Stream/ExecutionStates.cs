using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    /// <summary>
    /// State of an execution or phase of an execution.
    /// </summary>
    public enum ExecutionStates
    {
        /// <summary>
        /// Starts at 1; default(ExecutionStates) is 0 and matches no member.
        /// </summary>
        IDLE = 1,
        ACTIVE,
        INVALID,
        SUCCESS,
        ERROR,

        /// <summary>
        /// Client-side value for unrecognized states.
        /// </summary>
        UNKNOWN,        // sellalor custom
    }
}
