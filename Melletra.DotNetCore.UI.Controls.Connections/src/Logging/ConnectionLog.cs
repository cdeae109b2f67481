/*
 * Builds the remote log entry that is sent when a saved connection is created.
 * AddMelletraConnectionSettings copies the connection's domain, username, role, API key and SSO
 * flags and proxy type onto JSON fields, and the RemoteLog base sets the Application log type.
 */
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.RemoteLogging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Melletra.DotNetCore.UI.Controls.Connections.Logging
{
    /// <summary>
    /// Remote log entry for a change to a saved connection. It carries the connection's settings,
    /// never its secrets.
    /// </summary>
    public class ConnectionLog : RemoteLog
    {
        public enum ActionType
        {
            Create
        }

        /// <summary>
        /// StringEnumConverter writes the action by its name, e.g. "Create", not as 0.
        /// </summary>
        [JsonProperty("action")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ActionType Action { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("userRole")]
        public string UserRole { get; set; }

        [JsonProperty("useApiKey")]
        public bool UseApiKey { get; set; }

        [JsonProperty("isSso")]
        public bool IsSSO { get; set; }

        [JsonProperty("proxyType")]
        public string ProxyType { get; set; }

        public void AddMelletraConnectionSettings(MelletraConnection connection)
        {
            Domain = connection.Domain;
            Username = connection.Username;
            UserRole = connection.UserRole;
            UseApiKey = connection.UseApiKey;
            IsSSO = connection.IsSSO;
            // ProxyType stays null when the connection has no ClientProxy; otherwise it is the
            // enum name, e.g. "Http".
            ProxyType = connection.ClientProxy?.Type.ToString();
        }
    }
}
