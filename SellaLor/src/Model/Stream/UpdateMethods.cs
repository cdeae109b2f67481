using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    /// <summary>
    /// Methods indicating how data is updated in a Data Source.
    /// </summary>
    public enum UpdateMethods
    {
        /// <summary>
        /// Starts at 1; default 0 is not a valid method.
        /// </summary>
        REPLACE = 1,
        APPEND,
        UPSERT
    }
}
