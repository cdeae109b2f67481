/*
 * Reads chat channels and posts messages to one channel; each call authenticates through the
 * shared client before its request, and the blocking wrappers forward with a default token that
 * never cancels.
 */
using SellaLor.Model.Buzz;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SellaLor.Manager
{
    public class BuzzManager
    {
        MelletraClient client;
        internal BuzzManager(MelletraClient client)
        {
            this.client = client;
        }

        public async Task<BuzzChannel> GetChannelsAsync(CancellationToken cancelToken)
        {
            await client.EnsureAuthenticatedAsync(cancelToken);
            // The whole reply is deserialized into a single BuzzChannel object rather than a list.
            var result = await client.GetAsync<BuzzChannel>(
                    cancelToken,
                    "/api/buzz/v1/channels/");

            return result;
        }

        public BuzzChannel GetChannels()
        {
            return GetChannelsAsync(new CancellationToken()).Result;
        }

        public void CreateBuzzMessage(string channelId, BuzzComment comment)
        {
            CreateBuzzMessageAsync(new CancellationToken(), channelId, comment).Wait();
        }

        public async Task CreateBuzzMessageAsync(CancellationToken cancelToken, string channelId, BuzzComment comment)
        {
            // channelId goes into the path unescaped, and mentionsGrantPermission=true is always
            // sent with the message.
            string apiUrl = string.Format("/api/buzz/v1/channels/{0}/messages?mentionsGrantPermission=true", channelId);

            await client.EnsureAuthenticatedAsync(cancelToken);
            await client.PostAsync(
                cancelToken,
                apiUrl,
                comment);
        }
    }
}
