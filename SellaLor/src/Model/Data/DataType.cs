using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    /// <summary>
    /// Data type of a column
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// NONE = 0 is the default for an unset column type.
        /// </summary>
        NONE = 0,

        STRING,

        DOUBLE,

        LONG,

        DATE,

        DATETIME,

        DECIMAL,
    }
}
