using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    /// <summary>
    /// Categories of errors.
    /// </summary>
    public enum ErrorCategories
    {
        /// <summary>
        /// Starts at 1; default 0 is unnamed.
        /// </summary>
        CONNECTOR = 1,
        FRAMEWORK,
        USER
    }
}
