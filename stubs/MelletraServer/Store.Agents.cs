// Stand-in for the service's agent side, held in memory: agents with
// their jobs (config, schedule, execution history), the notifications sent to users (also written to
// the log), Buzz channels (seeded as "buzzChannels") with the messages posted to them, users' data
// access keys per dataset, and the push channel: a Pusher-protocol (version 7) WebSocket server whose
// private agent channels relay the events posted to triggerPush to their subscribers.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace MelletraServer;

public partial class Store
{
    public JsonArray Agents = new(), AgentJobs = new(), Notifications = new(), DataKeys = new();
    public readonly PushHub Push = new();
    JsonArray _buzzChannels;
    public JsonArray BuzzChannels => _buzzChannels ??= Arr("buzzChannels");

    /// Agents running this build or an older one are not offered an automatic update.
    public static readonly Version MinimumAgentBuild = new(4, 0, 0, 0);

    // ---- agents and jobs ----------------------------------------------------------------
    public JsonObject Agent(long id) => ById(Agents, id);
    public static string AgentChannel(long agentId) => "private-agent-" + agentId;

    /// The build an agent runs: the version of the first product its User-Agent names (an agent
    /// built on the SDK sends "SellaLor/4.0.5931.38908" unless it names its own product).
    public static string AgentBuild(string userAgent) => (userAgent ?? "").Split(' ')
        .Select(p => p.Split('/')).Where(p => p.Length == 2 && Version.TryParse(p[1], out _)).Select(p => p[1]).FirstOrDefault();

    public static bool ShouldAutoUpdate(JsonObject agent) => Version.TryParse(S(agent, "build"), out var v) && v > MinimumAgentBuild;

    public static JsonObject AgentJson(JsonObject a)
    {
        var o = a.DeepClone().AsObject();
        o.Remove("build");
        return o;
    }

    public IEnumerable<JsonObject> JobsOf(long agentId) => AgentJobs.OfType<JsonObject>().Where(j => L(j["agentId"]) == agentId);
    public JsonObject AgentJob(long agentId, long jobId) => JobsOf(agentId).FirstOrDefault(j => L(j["id"]) == jobId);

    /// A job as the service returns it: its config is served by the config endpoint, its schedule
    /// as the schedule's value.
    public static JsonObject JobJson(JsonObject j) => new()
    {
        ["id"] = L(j["id"]), ["agentId"] = L(j["agentId"]), ["name"] = S(j, "name"), ["configType"] = S(j, "configType"),
        ["created"] = L(j["created"]), ["modified"] = L(j["modified"]), ["lastRun"] = LN(j["lastRun"]),
        ["lastSuccessfulRun"] = LN(j["lastSuccessfulRun"]), ["schedule"] = S(j["schedule"], "value"),
        ["executionTimeout"] = LN(j["executionTimeout"]),
    };

    /// Keeps a job's config as sent: a JSON object, or a string (XML text).
    public static void SetJobConfig(JsonObject job, JsonNode config)
    {
        job["config"] = config?.DeepClone();
        job["configType"] = config is JsonObject ? "application/json" : config is JsonValue ? "text/xml" : null;
        job["modified"] = Now();
    }

    /// Keeps an execution status report as the next run of the job.
    public static void AddExecution(JsonObject job, JsonNode b)
    {
        var runs = (JsonArray)(job["executions"] ??= new JsonArray());
        var e = new JsonObject
        {
            ["executionId"] = runs.Count + 1, ["dataSourceId"] = S(b, "dataSourceId"), ["startTime"] = L(b?["startTime"]),
            ["duration"] = L(b?["duration"]), ["rowCount"] = L(b?["rowCount"]), ["successful"] = b?["successful"]?.GetValue<bool>() ?? false,
            ["errors"] = b?["errors"]?.DeepClone() ?? new JsonArray(),
        };
        runs.Add(e);
        job["lastRun"] = L(e["startTime"]);
        if (e["successful"].GetValue<bool>()) job["lastSuccessfulRun"] = L(e["startTime"]);
    }

    /// The newest runs first, at most `limit` of them.
    public static JsonObject ExecutionHistory(JsonObject job, int limit)
    {
        var runs = Ids(job["executions"]).Reverse().Take(limit).Select(e => e.DeepClone()).ToArray();
        return new JsonObject { ["metadata"] = new JsonObject { ["totalResults"] = Ids(job["executions"]).Count }, ["results"] = new JsonArray(runs) };
    }

    /// Records a message template sent to users (ids, comma separated) and writes it to the log.
    /// Returns an error text, or null when sent.
    public string Notify(string template, string recipients, JsonNode body)
    {
        var ids = (recipients ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (ids.Length == 0) return "No recipients";
        if (ids.FirstOrDefault(i => User(LN(i) ?? 0) == null) is { } unknown) return $"Recipient {unknown} not found";
        var emails = ids.Select(i => S(User(L(i)), "emailAddress")).ToArray();
        var parameters = body?["parameters"]?.DeepClone();
        Notifications.Add(new JsonObject
        {
            ["template"] = template, ["recipients"] = new JsonArray(emails.Select(e => (JsonNode)e).ToArray()), ["parameters"] = parameters, ["sent"] = Now(),
        });
        Console.WriteLine($"notification {template} to {string.Join(", ", emails)}: {parameters?.ToJsonString() ?? "{}"}");
        return null;
    }

    // ---- Buzz ---------------------------------------------------------------------------
    public JsonObject BuzzChannel(string id) => BuzzChannels.OfType<JsonObject>().FirstOrDefault(c => S(c, "id") == id);

    public JsonObject BuzzChannelsJson() => new()
    {
        ["channels"] = new JsonArray(BuzzChannels.OfType<JsonObject>().Select(c => { var o = c.DeepClone().AsObject(); o.Remove("messages"); return (JsonNode)o; }).ToArray()),
    };

    public void PostBuzz(JsonObject channel, JsonNode comment, long authorId)
    {
        var messages = (JsonArray)(channel["messages"] ??= new JsonArray());
        messages.Add(new JsonObject
        {
            ["id"] = NextId(), ["authorId"] = authorId, ["created"] = Now(),
            ["content"] = comment?["content"]?.DeepClone(), ["userContext"] = comment?["userContext"]?.DeepClone(),
        });
        channel["replyCount"] = L(channel["replyCount"]) + 1;
        foreach (var key in new[] { "lastUpdated", "lastUpdatedExcludingHuddles", "modified" }) channel[key] = Now();
    }

    // ---- users' data access keys ----------------------------------------------------------
    public IEnumerable<JsonObject> DataKeysOf(string datasetId) => DataKeys.OfType<JsonObject>().Where(k => S(k, "dataSourceId") == datasetId);

    /// Keeps one key per user and dataset: a new key replaces the user's old one.
    public void SetDataKey(JsonObject key)
    {
        foreach (var old in DataKeysOf(S(key, "dataSourceId")).Where(k => L(k["ownerId"]) == L(key["ownerId"])).ToList()) DataKeys.Remove(old);
        DataKeys.Add(key);
    }

    public void RevokeDataKeys(string datasetId, ICollection<long> userIds)
    {
        foreach (var k in DataKeysOf(datasetId).Where(k => userIds.Contains(L(k["ownerId"]))).ToList()) DataKeys.Remove(k);
    }
}

/// The push channel's server side (Pusher protocol 7): sockets get an id, subscribe to channels
/// (private ones with a signature that the channel authorization endpoint hands out) and receive
/// the events triggered on their channels.
public class PushHub
{
    public readonly string Key = "melletra-push";
    readonly byte[] _secret = RandomNumberGenerator.GetBytes(32);
    readonly ConcurrentDictionary<string, Connection> _sockets = new();

    class Connection
    {
        public WebSocket Socket;
        public readonly ConcurrentDictionary<string, bool> Channels = new();
        public readonly SemaphoreSlim Sending = new(1);
    }

    /// The authorization of a socket's subscription to a private channel: "key:signature".
    public string Sign(string socketId, string channel) =>
        Key + ":" + Convert.ToHexString(HMACSHA256.HashData(_secret, Encoding.UTF8.GetBytes(socketId + ":" + channel))).ToLowerInvariant();

    public async Task Serve(WebSocket socket, string key)
    {
        var id = $"{Random.Shared.Next(100000, 999999)}.{Random.Shared.Next(100000, 999999)}";
        var conn = new Connection { Socket = socket };
        _sockets[id] = conn;
        try
        {
            if (key != Key)
            {
                await Send(conn, "pusher:error", null, new JsonObject { ["message"] = $"App key {key} not in use", ["code"] = 4001 });
                return;
            }
            await Send(conn, "pusher:connection_established", null, new JsonObject { ["socket_id"] = id, ["activity_timeout"] = 120 });
            for (var text = await Receive(socket); text != null; text = await Receive(socket))
            {
                var m = JsonNode.Parse(text);
                var data = m?["data"] is JsonValue v && v.TryGetValue<string>(out var s) ? JsonNode.Parse(s) : m?["data"];
                var channel = Store.S(data, "channel");
                switch (Store.S(m, "event"))
                {
                    case "pusher:subscribe" when channel != null:
                        if ((channel.StartsWith("private-") || channel.StartsWith("presence-")) && Store.S(data, "auth") != Sign(id, channel))
                            await Send(conn, "pusher:error", null, new JsonObject { ["message"] = $"Subscription to {channel} refused: invalid signature", ["code"] = 4009 });
                        else
                        {
                            conn.Channels[channel] = true;
                            await Send(conn, "pusher_internal:subscription_succeeded", channel, new JsonObject());
                        }
                        break;
                    case "pusher:unsubscribe" when channel != null:
                        conn.Channels.TryRemove(channel, out _);
                        break;
                    case "pusher:ping":
                        await Send(conn, "pusher:pong", null, new JsonObject());
                        break;
                }
            }
        }
        catch (WebSocketException)
        {
            // the client went away without closing
        }
        finally
        {
            _sockets.TryRemove(id, out _);
            if (socket.State is WebSocketState.Open or WebSocketState.CloseReceived)
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
        }
    }

    /// Sends the event to every socket subscribed to the channel but the one excepted (the sender's,
    /// when it gives its socket id); returns how many received it.
    public async Task<int> Trigger(string channel, string eventName, JsonNode data, string exceptSocketId)
    {
        var count = 0;
        foreach (var (id, conn) in _sockets.ToArray())
            if (id != exceptSocketId && conn.Channels.ContainsKey(channel))
            {
                try
                {
                    await Send(conn, eventName, channel, data);
                    count++;
                }
                catch (WebSocketException)
                {
                    // that socket closed meanwhile
                }
            }
        return count;
    }

    static async Task<string> Receive(WebSocket socket)
    {
        var buffer = new byte[8192];
        using var message = new MemoryStream();
        WebSocketReceiveResult result;
        do
        {
            result = await socket.ReceiveAsync(buffer, CancellationToken.None);
            if (result.MessageType == WebSocketMessageType.Close) return null;
            message.Write(buffer, 0, result.Count);
        } while (!result.EndOfMessage);
        return Encoding.UTF8.GetString(message.ToArray());
    }

    /// A Pusher message: the event's data travels as a JSON string.
    static async Task Send(Connection conn, string eventName, string channel, JsonNode data)
    {
        var message = new JsonObject { ["event"] = eventName, ["data"] = data?.ToJsonString() ?? "null" };
        if (channel != null) message["channel"] = channel;
        await conn.Sending.WaitAsync();
        try
        {
            if (conn.Socket.State == WebSocketState.Open)
                await conn.Socket.SendAsync(Encoding.UTF8.GetBytes(message.ToJsonString()), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        finally { conn.Sending.Release(); }
    }
}
