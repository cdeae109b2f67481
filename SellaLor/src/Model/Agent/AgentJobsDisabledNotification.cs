/*
 * Notification payload for disabled jobs, with job count, creation time and error messages nested
 * under "parameters". The constructors create Parameters and an empty ErrorMessages list, so both
 * serialize as objects rather than null. Unlike AgentExecutionNotification, this type has no
 * helper that filters out blank messages.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    public class AgentJobsDisabledNotification
    {
        public AgentJobsDisabledNotification()
        {
            Parameters = new NotificationParameters();
        }

        [JsonProperty("parameters")] public NotificationParameters Parameters { get; set; }

        public class NotificationParameters
        {
            public NotificationParameters()
            {
                ErrorMessages = new List<string>();
            }

            [JsonProperty("jobsCount")] public string JobsCount { get; set; }

            [JsonProperty("created")] public string Created { get; set; }

            [JsonProperty("errorMessages")] public List<string> ErrorMessages { get; set; }
        }
    }
}
