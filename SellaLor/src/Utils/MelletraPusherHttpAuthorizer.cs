/*
 * Implements PusherClient's IAuthorizer by asking the Melletra API to authenticate an agent's
 * subscription to a channel. Authorize is synchronous. It runs authentication and the POST on the
 * thread pool, blocks on a ManualResetEvent until they finish, and returns the response serialized
 * as JSON.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Model.Pusher;
using Newtonsoft.Json;
using PusherClient;

namespace SellaLor.Utils
{
    public class MelletraPusherHttpAuthorizer : IAuthorizer
    {
        private MelletraClient _client;
        private string _domain;
        private long _agentID;

        public MelletraPusherHttpAuthorizer(MelletraClient client, string domain, long agentID)
        {
            _client = client;
            _domain = domain;
            _agentID = agentID;
        }

        public string Authorize(string channelName, string socketId)
        {
            AuthenticationResponse result = null;
            // The event is set in finally, so the waiting thread wakes even when the request
            // throws. The exception then stays inside the task, and result stays null, which
            // serializes as "null".
            using (ManualResetEvent finishedEvent = new ManualResetEvent(false))
            {
                Task.Run(async () =>
                {
                    try
                    {
                        // A default CancellationToken is never cancelled, so the wait lasts as
                        // long as the request takes.
                        CancellationToken cancelToken = new CancellationToken();
                        await _client.EnsureAuthenticatedAsync(cancelToken);
                        result =
                            await
                                _client.PostAsync<AuthenticationResponse>(cancelToken,
                                    "https://" + _client.Domain +
                                    $"/api/data/v1/onboard/agents/{_agentID}/authenticate", new
                                    {
                                        channel_name = channelName,
                                        socket_id = socketId
                                    }, null, false);
                    }
                    finally
                    {
                        finishedEvent.Set();
                    }
                });

                finishedEvent.WaitOne();
            }

            // Re-serializes the typed response into the JSON string that Authorize must return to
            // the Pusher client.
            return JsonConvert.SerializeObject(result);


        }
    }
}
