/*
 * Builds a remote log entry for one content command. It copies the command text, the source and
 * destination domain and info, and the options string into properties. Newtonsoft.Json writes
 * these under the names given in the JsonProperty attributes.
 */
namespace SylaTra.Logging
{
    using System;

    using Melletra.DotNetCore.Connections.RemoteLogging;
    using SylaTra.Domain;

    using Newtonsoft.Json;

    public class ExcelAdminCommandsLog : RemoteLog
    {
        public ExcelAdminCommandsLog() : base() { }

        /// <summary>
        /// A null command leaves every property null, so the entry carries no command details.
        /// </summary>
        public ExcelAdminCommandsLog(ContentCommand command) : this() 
        {
            if (null != command)
            {
                this.Command = command.Command;
                this.SourceDomain = command.SourceDomain;
                this.SourceInfo = command.SourceInfo;
                this.DestinationDomain = command.DestinationDomain;
                this.DestinationInfo = command.DestinationInfo;
                this.Options = command.OptionsString;
            }
        }



        [JsonProperty( "command" )]
        public String Command { get; set; }

        [JsonProperty( "sourceDomain" )]
        public String SourceDomain { get; set; }

        [JsonProperty( "SourceInfo" )]
        public String SourceInfo { get; set; }

        [JsonProperty( "destinationDomain" )]
        public String DestinationDomain { get; set; }

        [JsonProperty( "destinationInfo" )]
        public String DestinationInfo { get; set; }

        [JsonProperty( "options" )]
        public String Options { get; set; }
    }
}
