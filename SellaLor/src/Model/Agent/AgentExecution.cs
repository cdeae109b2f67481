/*
 * Result of one agent execution, serialized with start time, success flag, row count, duration,
 * data source and a list of errors. The constructor creates an empty error list, so the setters
 * need no null check. Each setter adds a first ExecutionError if none exists and then writes into
 * that same first entry. Calling SetErrorMessage and SetErrorCode in either order therefore fills
 * one error object, not two.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SellaLor.Model.Agent
{
    public class AgentExecution
    {
        [JsonProperty("startTime")]
        public long StartTime { get; set; }

        [JsonProperty("successful")]
        public bool Successful { get; set; }

        [JsonProperty("rowCount")]
        public long RowCount { get; set; }

        [JsonProperty("duration")]
        public int Duration { get; set; }

        [JsonProperty("dataSourceId")]
        public string DataSourceId { get; set; }

        [JsonProperty("errors")]
        public List<ExecutionError> ErrorDetail { get; set; }

        public AgentExecution()
        {
            ErrorDetail = new List<ExecutionError>();
        }

        /// <summary>
        /// Null or empty input becomes "Unknown error", so the message is never blank once this has
        /// run. Example: SetErrorMessage("") on a fresh instance leaves one error whose Message is
        /// "Unknown error" and whose ErrorCode is still null.
        /// </summary>
        public void SetErrorMessage(string message)
        {
            if (ErrorDetail.Count == 0)
            {
                ErrorDetail.Add(new ExecutionError());
            }

            var error = ErrorDetail.ElementAt(0);

            if (!string.IsNullOrEmpty(message))
            {
                error.Message = message;
            }
            else
            {
                error.Message = "Unknown error";
            }
        }

        /// <summary>
        /// Same first-entry rule as SetErrorMessage; null or empty input is stored as "-1".
        /// </summary>
        public void SetErrorCode(string code)
        {
            if (ErrorDetail.Count == 0)
            {
                ErrorDetail.Add(new ExecutionError());
            }

            var error = ErrorDetail.ElementAt(0);

            if (!string.IsNullOrEmpty(code))
            {
                error.ErrorCode = code;
            }
            else
            {
                error.ErrorCode = "-1";
            }
        }

        public class ExecutionError
        {
            public ExecutionError()
            {
            }

            [JsonProperty("message")] public string Message { get; set; }

            [JsonProperty("code")] public string ErrorCode { get; set; }
        }
    }
}
