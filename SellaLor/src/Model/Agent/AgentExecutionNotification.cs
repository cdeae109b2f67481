/*
 * Notification payload for an agent execution, with every detail nested under a "parameters"
 * object. All values except the error list are strings, so numbers such as row count or duration
 * must be formatted by whoever fills them in. The constructors create Parameters and its
 * ErrorMessages list, and AddErrorMessage appends to that list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    public class AgentExecutionNotification
    {
        [JsonProperty("parameters")]
        public NotificationParameters Parameters { get; set; }

        public AgentExecutionNotification()
        {
            Parameters = new NotificationParameters();
        }

        /// <summary>
        /// Null or empty messages are dropped without notice, so the list holds only non-empty
        /// text; duplicates are kept.
        /// </summary>
        public void AddErrorMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            Parameters.ErrorMessages.Add(message);
        }

        public class NotificationParameters
        {
            [JsonProperty("dataSourceId")]
            public string DataSourceId { get; set; }

            [JsonProperty("dataSourceName")]
            public string DataSourceName { get; set; }

            [JsonProperty("created")]
            public string Created { get; set; }

            [JsonProperty("dataSourceType")]
            public string DataSourceType { get; set; }

            [JsonProperty("ownerId")]
            public string OwnerId { get; set; }

            [JsonProperty("ownerName")]
            public string OwnerName { get; set; }

            [JsonProperty("lastDurationMinutes")]
            public string LastDurationMinutes { get; set; }

            [JsonProperty("dataRowCount")]
            public string DataRowCount { get; set; }

            [JsonProperty("errorMessages")]
            public List<string> ErrorMessages { get; set; }

            public NotificationParameters()
            {
                ErrorMessages = new List<string>();
            }
        }
    }
}
