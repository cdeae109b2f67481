/*
 * Remote log entry for a data export, holding the exporter type and, optionally, a domain. Each
 * constructor chains to the one before it, so setting both fields passes through all three.
 */
namespace SylaTra.Logging
{
    using Melletra.DotNetCore.Connections.RemoteLogging;

    using Newtonsoft.Json;

    public class ExcelAdminExportDataLog : RemoteLog
    {
        public ExcelAdminExportDataLog() : base() { }

        public ExcelAdminExportDataLog(string type) : this()
        {
            this.ExporterType = type;
        }

        public ExcelAdminExportDataLog(string type, string domain) : this(type)
        {
            this.Domain = domain;
        }

        [JsonProperty("exporterType")]
        public string ExporterType { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }
    }
}
