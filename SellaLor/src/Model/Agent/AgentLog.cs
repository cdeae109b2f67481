/*
 * Abstract base for agent log entries that fixes only the "type" field. The converter writes Type
 * as its enum name, such as "JobExecution", rather than as a number.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SellaLor.Model.Agent
{
    public abstract class AgentLog
    {
        public enum LogType
        {
            AgentEvent,
            JobExecution,
            TelemetricData,
            Plugin,
            Application
        }

        public enum LogLevel
        {
            Debug,
            Error,
            Warn,
            Info
        }

        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public LogType Type { get; set; }
    }
}
