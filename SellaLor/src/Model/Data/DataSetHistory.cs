/*
 * Models two history payloads read from JSON: DataSetHistory for a single run with its phases and
 * errors, and DataSetHistorySummary for the latest runs plus per-day entries. DataSetHistory keeps
 * its start, end and runtime values as raw strings and never parses them. The summary uses
 * nullable longs, so absent times stay null. Each class defines its own Error type with the same
 * shape, so the two types are not interchangeable.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SellaLor.Model.Data
{
    public class DataSetHistory
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "importId")]
        public string ImportId { get; set; }

        [JsonProperty(PropertyName = "currentPhase")]
        public string CurrentPhase { get; set; }

        [JsonProperty(PropertyName = "currentState")]
        public string CurrentState { get; set; }

        [JsonProperty(PropertyName = "dateTimeStarted")]
        public string Started { get; set; }

        [JsonProperty(PropertyName = "dateTimeEnded")]
        public string Ended { get; set; }

        [JsonProperty(PropertyName = "runtime")]
        public string Runtime { get; set; }

        [JsonProperty(PropertyName = "toe")]
        public string Toe { get; set; }

        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }

        /// <summary>
        /// Unlike Runtime, this is numeric, and a missing duration reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "duration")]
        public long Duration { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public List<Error> Errors { get; set; }

        /// <summary>
        /// A single object, not a list: its members QUEUE, IMPORT, INDEX and DATASTORE each map to
        /// a fixed property.
        /// </summary>
        [JsonProperty(PropertyName = "phases")]
        public Phase Phases { get; set; }

        /// <summary>
        /// A phase missing from the JSON leaves its property null, so each phase needs a null check
        /// before Started is read.
        /// </summary>
        public class Phase
        {
            [JsonProperty(PropertyName = "QUEUE")]
            public DataPhase QueuePhase { get; set; }

            [JsonProperty(PropertyName = "IMPORT")]
            public DataPhase ImportPhase { get; set; }

            [JsonProperty(PropertyName = "INDEX")]
            public DataPhase IndexPhase { get; set; }

            [JsonProperty(PropertyName = "DATASTORE")]
            public DataPhase DataStorePhase { get; set; }
        }

        /// <summary>
        /// Only dateStarted is read from each phase object; with default serializer settings, any
        /// other members in it are dropped.
        /// </summary>
        public class DataPhase
        {
            [JsonProperty(PropertyName = "dateStarted")]
            public string Started { get; set; }
        }

        public class Error
        { 
            [JsonProperty(PropertyName = "executionId")]
            public long ExecutionId { get; set; }

            [JsonProperty(PropertyName = "category")]
            public string Category { get; set; }

            [JsonProperty(PropertyName = "message")]
            public string Message { get; set; }

            /// <summary>
            /// Nullable, so an error without a code keeps null rather than 0.
            /// </summary>
            [JsonProperty(PropertyName = "code")]
            public long? Code { get; set; }
        }
    }

    public class DataSetHistorySummary
    { 
        [JsonProperty(PropertyName = "lastExecution")]
        public Execution LastExecution { get; set; }

        [JsonProperty(PropertyName = "lastSuccessfulExecution")]
        public Execution LastSuccessfulExecution { get; set; }

        [JsonProperty(PropertyName = "entries")]
        public List<Entry> Entries { get; set; }

        /// <summary>
        /// A separate type from DataFlow.Execution. It maps onboardImportId to ImportId, and its
        /// times are nullable, so missing times read as null instead of 0.
        /// </summary>
        public class Execution
        {
            [JsonProperty(PropertyName = "id")]
            public long Id { get; set; }

            [JsonProperty(PropertyName = "onboardImportId")]
            public long ImportId { get; set; }

            [JsonProperty(PropertyName = "startTime")]
            public long? StartTime { get; set; }

            [JsonProperty(PropertyName = "endTime")]
            public long? EndTime { get; set; }

            [JsonProperty(PropertyName = "success")]
            public bool Success { get; set; }
        }

        /// <summary>
        /// No property of DataSetHistorySummary uses this type, so deserializing a summary never
        /// fills it.
        /// </summary>
        public class Error
        {
            [JsonProperty(PropertyName = "executionId")]
            public long ExecutionId { get; set; }

            [JsonProperty(PropertyName = "category")]
            public string Category { get; set; }

            [JsonProperty(PropertyName = "message")]
            public string Message { get; set; }

            [JsonProperty(PropertyName = "code")]
            public long? Code { get; set; }
        }

        /// <summary>
        /// Every field is nullable, so a missing count or average stays null rather than reading as
        /// 0.
        /// </summary>
        public class Entry
        {
            [JsonProperty(PropertyName = "date")]
            public long? Date { get; set; }

            [JsonProperty(PropertyName = "successes")]
            public long? Successes { get; set; }

            [JsonProperty(PropertyName = "failures")]
            public long? Failures { get; set; }

            [JsonProperty(PropertyName = "averageSuccessDurationForDay")]
            public long? AverageSuccessDurationForDay { get; set; }
        }
    }
}
