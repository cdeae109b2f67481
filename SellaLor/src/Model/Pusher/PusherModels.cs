/*
 * Holds the arguments for a bound event, whose name and payload are fixed at construction. Also
 * defines JSON shapes for a data file id, an error, and an event trigger request.
 */
using Newtonsoft.Json;
using System;

namespace SellaLor.Model.Pusher
{
    public class PusherBindEventArgs : EventArgs
    {
        public string EventName { get; private set; }
        /// <summary>
        /// The payload is typed object and passed through unconverted, so readers cast it to the
        /// type the raiser supplied.
        /// </summary>
        public object Data { get; private set; }

        public PusherBindEventArgs(string eventName, object data)
        {
            this.EventName = eventName;
            this.Data = data;
        }
    }

    public class PusherDataFileRequest
    {
        [JsonProperty("dataFileID")]
        public long DataFileID { get; set; }
    }

    public class PusherErrorRequest
    {
        [JsonProperty("exception")]
        public Exception Exception { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class PusherTriggerEventRequest
    {

        [JsonProperty("channel")]
        public string Channel { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET writes it using its runtime type.
        /// </summary>
        [JsonProperty("data")]
        public object Data { get; set; }

        [JsonProperty("event")]
        public string Event { get; set; }

        [JsonProperty("socketID")]
        public string SocketID { get; set; }
    }
}
