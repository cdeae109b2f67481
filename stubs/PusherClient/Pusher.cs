// Stands in for the PusherClient library (the synchronous 0.x/1.x API), which no registry here
// serves. Only the members the SellaLor SDK calls: a Pusher-protocol (version 7) client over
// System.Net.WebSockets that connects, reports the socket id, subscribes (with the authorizer for
// private- and presence- channels), dispatches channel events to bound handlers and disconnects.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PusherClient
{
    public interface IAuthorizer
    {
        string Authorize(string channelName, string socketId);
    }

    public class PusherOptions
    {
        public IAuthorizer Authorizer { get; set; }
        public bool Encrypted { get; set; }
        /// <summary>
        /// Nothing fills in a host when this is unset, unlike PusherClient, which falls back to
        /// Pusher's own host.
        /// </summary>
        public string Host { get; set; }
    }

    public class PusherException : Exception
    {
        public PusherException(string message, Exception inner = null) : base(message, inner) { }
    }

    public delegate void ConnectedEventHandler(object sender);
    public delegate void ErrorEventHandler(object sender, PusherException error);

    public class Channel
    {
        private readonly Pusher _pusher;
        private readonly ConcurrentDictionary<string, List<Action<dynamic>>> _handlers = new ConcurrentDictionary<string, List<Action<dynamic>>>();
        private readonly List<Action<string, dynamic>> _allHandlers = new List<Action<string, dynamic>>();

        internal Channel(string name, Pusher pusher)
        {
            Name = name;
            _pusher = pusher;
        }

        public string Name { get; private set; }

        public void Bind(string eventName, Action<dynamic> listener)
        {
            _handlers.GetOrAdd(eventName, e => new List<Action<dynamic>>()).Add(listener);
        }

        public void BindAll(Action<string, dynamic> listener)
        {
            _allHandlers.Add(listener);
        }

        public void Unsubscribe()
        {
            _pusher.Unsubscribe(Name);
        }

        internal void Emit(string eventName, dynamic data)
        {
            if (_handlers.TryGetValue(eventName, out var listeners))
                foreach (var listener in listeners.ToArray()) listener(data);
            foreach (var listener in _allHandlers.ToArray()) listener(eventName, data);
        }
    }

    public class Pusher
    {
        private readonly string _applicationKey;
        private readonly PusherOptions _options;
        private readonly ConcurrentDictionary<string, Channel> _channels = new ConcurrentDictionary<string, Channel>();
        private ClientWebSocket _socket;
        private CancellationTokenSource _cancel;

        public Pusher(string applicationKey, PusherOptions options)
        {
            _applicationKey = applicationKey;
            _options = options ?? new PusherOptions();
        }

        public event ConnectedEventHandler Connected;
        public event ErrorEventHandler Error;

        public string SocketID { get; private set; }

        public void Connect()
        {
            _cancel = new CancellationTokenSource();
            _socket = new ClientWebSocket();
            var uri = new Uri(string.Format("{0}://{1}/app/{2}?protocol=7&client=sellalor&version=1.0",
                _options.Encrypted ? "wss" : "ws", _options.Host, _applicationKey));
            try
            {
                _socket.ConnectAsync(uri, _cancel.Token).Wait();
            }
            catch (Exception ex)
            {
                RaiseError(new PusherException("Could not connect to " + uri, ex));
                return;
            }
            Task.Run(ReceiveLoop);
        }

        public void Disconnect()
        {
            if (_socket == null) return;
            try
            {
                if (_socket.State == WebSocketState.Open)
                    _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(5000);
            }
            catch (Exception)
            {
            }
            _cancel.Cancel();
            _socket.Dispose();
            _socket = null;
            SocketID = null;
        }

        public Channel Subscribe(string channelName)
        {
            var channel = _channels.GetOrAdd(channelName, n => new Channel(n, this));
            // Before the connection is established the subscription is sent when it is.
            if (SocketID != null) SendSubscribe(channelName);
            return channel;
        }

        internal void Unsubscribe(string channelName)
        {
            if (_channels.TryRemove(channelName, out _) && SocketID != null)
                Send("pusher:unsubscribe", new JObject { ["channel"] = channelName });
        }

        private void SendSubscribe(string channelName)
        {
            var data = new JObject { ["channel"] = channelName };
            if ((channelName.StartsWith("private-") || channelName.StartsWith("presence-")) && _options.Authorizer != null)
            {
                var auth = JObject.Parse(_options.Authorizer.Authorize(channelName, SocketID));
                foreach (var property in auth.Properties()) data[property.Name] = property.Value;
            }
            Send("pusher:subscribe", data);
        }

        private void Send(string eventName, JObject data)
        {
            var message = new JObject { ["event"] = eventName, ["data"] = data }.ToString(Formatting.None);
            var bytes = Encoding.UTF8.GetBytes(message);
            try
            {
                _socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, _cancel.Token).Wait();
            }
            catch (Exception ex)
            {
                RaiseError(new PusherException("Could not send " + eventName, ex));
            }
        }

        private async Task ReceiveLoop()
        {
            var socket = _socket;
            var token = _cancel.Token;
            var buffer = new byte[8192];
            try
            {
                while (socket.State == WebSocketState.Open && !token.IsCancellationRequested)
                {
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                            message.Write(buffer, 0, result.Count);
                        } while (!result.EndOfMessage);
                        // A close or a dropped connection ends this loop for good. This stub never
                        // reconnects, while PusherClient reconnects on its own after an unexpected
                        // close.
                        if (result.MessageType == WebSocketMessageType.Close) break;
                        HandleMessage(Encoding.UTF8.GetString(message.ToArray()));
                    }
                }
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                    RaiseError(new PusherException("The connection failed.", ex));
            }
        }

        private void HandleMessage(string text)
        {
            var message = JObject.Parse(text);
            var eventName = (string)message["event"];
            // Pusher sends the event data as a JSON string inside the message.
            var rawData = message["data"];
            dynamic data = rawData != null && rawData.Type == JTokenType.String
                ? ParseData((string)rawData)
                : rawData;

            switch (eventName)
            {
                case "pusher:connection_established":
                    SocketID = (string)data.socket_id;
                    foreach (var name in _channels.Keys) SendSubscribe(name);
                    Connected?.Invoke(this);
                    break;
                case "pusher:error":
                    RaiseError(new PusherException(data == null ? "Pusher error" : (string)(data.message ?? "Pusher error")));
                    break;
                case "pusher:ping":
                    Send("pusher:pong", new JObject());
                    break;
                // Every other event, including pusher_internal:subscription_succeeded, goes
                // straight to the channel's bound handlers. PusherClient handles that event itself
                // to mark the channel subscribed.
                default:
                    var channelName = (string)message["channel"];
                    if (channelName != null && _channels.TryGetValue(channelName, out var channel))
                        channel.Emit(eventName, data);
                    break;
            }
        }

        private static object ParseData(string raw)
        {
            try
            {
                return JsonConvert.DeserializeObject(raw);
            }
            catch (JsonException)
            {
                return raw;
            }
        }

        private void RaiseError(PusherException error)
        {
            Error?.Invoke(this, error);
        }
    }
}
