using Newtonsoft.Json;

namespace SellaLor.Model.Stream
{
    /// <summary>
    /// Method by which data was loaded for a Data Source
    /// </summary>
    public enum TransportType
    {
        /// <summary>
        /// UNKNOWN = 0 is the default when the transport is not set.
        /// </summary>
        UNKNOWN = 0,

        API,

        CONNECTOR,

        EXCEL,

        PLUGIN,

        SFTP,

        WEBFORM,

        WORKBENCH,

        FUSION,

        DATAFLOW,

        SMTP,

        /// <summary>
        /// Values are implicit and sequential; inserting a member shifts every later numeric value.
        /// </summary>
        UPLOAD,
    }
}
