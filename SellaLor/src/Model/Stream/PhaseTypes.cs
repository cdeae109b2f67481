using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    /// <summary>
    /// Phases of an execution (in order of possible execution).
    /// </summary>
    public enum PhaseTypes
    {
        /// <summary>
        /// Declared in execution order, so numeric comparison follows phase order. Values start at
        /// 1.
        /// </summary>
        INIT = 1,
        QUEUE,
        IMPORT,
        DATASTORE,
        INDEX,
        FINAL
    }
}
