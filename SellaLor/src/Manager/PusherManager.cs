using System;
using System.Threading;
using System.Threading.Tasks;

using PusherClient;

using SellaLor.Model.Auth;
using SellaLor.Model.Pusher;
using SellaLor.Utils;

namespace SellaLor.Manager
{
    /// <summary>
    /// Public Service to handle pusher interaction
    /// </summary>
    public class PusherManager : IDisposable
    {
        /// <summary>
        /// Event names for use with Bind and SendEvent.
        /// </summary>
        public const string PusherDataFileIDEventName = "dataFile";
        public const string PusherErrorEventName = "error";
        public const string PusherPreviewEventName = "preview";
        public const string PusherParityEventName = "parityCheck";
        
        // To make sure we cleanup
        private long _agentId;
        private Channel _channel;
        private MelletraClient _client;
        private PusherClient.Pusher _pusher;
        
        /// <summary>
        /// Fired when data is put on the pusher channel
        /// </summary>
        public event EventHandler<PusherBindEventArgs> OnPusherEvent;

        internal PusherManager(MelletraClient client)
        {
            this._client = client;
        }

        public void Bind(string eventName)
        {
            // Throws NullReferenceException if called before Connect has subscribed to a channel.
            _channel.Bind(eventName, (dynamic d) => { FirePusherEvent(eventName, d); });
        }

        public void BindAll()
        {
            // Forwards every event on the channel to OnPusherEvent.
            _channel.BindAll((eventName,data) => FirePusherEvent(eventName, data));
        }

        /// <summary>
        /// Connects the service to a melletra pusher instance for a give agentID
        /// </summary>
        /// <param name="agentID"></param>
        /// <returns></returns>
        public async Task Connect(CancellationToken cancelToken, long agentID)
        {
            // Disconnect if needed first
            if (_pusher != null)
            {
                // Tears down any earlier connection first, so only one socket and one channel
                // subscription are ever held at a time.
                if (_channel != null)
                {
                    _channel.Unsubscribe();
                    _channel = null;
                }
                _pusher.Disconnect();
                _pusher = null;
            }

            await _client.EnsureAuthenticatedAsync(cancelToken);
            // The socket response supplies the application key, host and channel name for this
            // agent.
            var result= await _client.GetAsync<SocketResponse>(cancelToken, string.Format("/api/data/v1/onboard/agents/{0}/socket", agentID));
            
            // Pusher-API
            _pusher = new PusherClient.Pusher(
                            result.ApplicationKey,
                            new PusherOptions()
                            {
                                Authorizer = new MelletraPusherHttpAuthorizer(_client, result.Host, agentID),
                                Encrypted=true,
                                Host=result.Host
                            }
                        );

            // Handlers are attached before Connect so that early connection events are not missed.
            _pusher.Connected += _pusher_Connected;
            _pusher.Error += _pusher_Error;
            _pusher.Connect();

            // Join the channel
            if (result != null && result.Channel!=null)
            {
                _channel = _pusher.Subscribe(result.Channel);
                // _agentId is set only when a channel is joined. SendEvent posts to this agent's
                // route.
                _agentId = agentID;
            }
        }

        void _pusher_Error(object sender, PusherException ex)
        {
            _client.RaiseRequestProgress("Pusher error: {0}", ex);
        }

        void _pusher_Connected(object sender)
        {
            _client.RaiseRequestProgress("Pusher successfully connected.");
        }

        public void Dispose()
        {
            // Unsubscribes before disconnecting, in the same order Connect uses. Calling Dispose
            // again does nothing.
            if (_channel!=null)
            {
                _channel.Unsubscribe();
                _channel = null;
            }
            if (_pusher != null)
            {
                _pusher.Disconnect();
                _pusher = null;
            }
        }

        /// <summary>
        /// Sends an event out to the pusher channel
        /// </summary>
        /// <param name="eventName">Event to send</param>
        /// <param name="data">Data to send with the event</param>
        /// <param name="sendSocketID">Whether the pusher socket ID is sent with the event</param>
        /// <returns></returns>
        public async Task SendEvent(string eventName, object data, bool sendSocketID)
        {
            // Push data out to the pusher channel!
            var triggerRequest = new PusherTriggerEventRequest
            {
                Channel = _channel.Name,
                Event = eventName,
                Data = data,
                SocketID = sendSocketID ? _pusher.SocketID : null
            };

            // Uses CancellationToken.None, so this post cannot be cancelled and does not call
            // EnsureAuthenticatedAsync.
            await _client.PostAsync(CancellationToken.None, string.Format("/api/data/v1/onboard/agents/{0}/triggerPush", _agentId), triggerRequest);
        }

        /// <summary>
        /// Fires an event on the local event queue
        /// </summary>
        private void FirePusherEvent(string eventName, dynamic data)
        {
            // With no subscribers, events are dropped silently.
            if (OnPusherEvent != null)
            {
                OnPusherEvent(this, new PusherBindEventArgs(eventName, data));
            }            
        }
    }
}
