/*
 * Each test signs in with Login, works through one area of the client (agents and their jobs, the
 * push channel, Buzz messages, data access keys, user replication) step by step, and reads back
 * after each write. Later steps in a test depend on the earlier ones. Most tests create their own
 * agent or user and delete it at the end, while the Buzz and data access tests use records the
 * service already holds: its first Buzz channel, the dataset constant and fixed user ids. Service
 * errors reach the test as HttpRequestException, and the message carries the service's text, which
 * several asserts check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Client;
using Newtonsoft.Json.Linq;
using SellaLor.Auth;
using SellaLor.Manager;
using SellaLor.Model.Agent;
using SellaLor.Model.Buzz;
using SellaLor.Model.Pusher;
using SellaLor.Model.Resource;
using SellaLor.Model.User;
using Xunit;
using static Connections.Tests.ServiceTests;

namespace Connections.Tests
{
    /// <summary>
    /// The library's agent calls (agents and jobs, push channel, Buzz, data access keys and user
    /// replication) through the SDK's managers against the running stand-in, as a caller runs them.
    /// </summary>
    public class AgentJobTests
    {
        /// <summary>
        /// Shorthand so every manager call reads (None, ...); no test here cancels.
        /// </summary>
        private static readonly CancellationToken None = CancellationToken.None;
        /// <summary>
        /// A dataset the service must already hold; DataAccessKeysJob grants and revokes keys on it
        /// but never creates it.
        /// </summary>
        private const string SalesDatasetId = "3f2a1c40-0a11-4b6e-9c01-5a1e00000001";

        [Fact]
        public async Task AgentsAndJobsJob()
        {
            using (var client = Login())
            {
                var agents = client.Agents;
                var agent = await agents.CreateAsync(None, Unique("agent"), "Workbench");
                // Renaming before the lookup by name checks that UpdateAsync stored the new name,
                // because the agent is found only under it.
                agent.Name = Unique("renamed agent");
                await agents.UpdateAsync(None, agent);
                Assert.Equal(agent.Id, (await agents.GetAsync(None, agent.Name, "Workbench")).Single().Id);
                Assert.True(await agents.ShouldAutoUpdate(None, new[] { agent.Id }));

                // The config goes in as a JObject and is reported back with ConfigType
                // application/json; AnXmlJobConfigComesBackAsText covers the text case.
                var created = await agents.CreateAgentJobAsync(None, agent.Id, new AgentJob { Name = "nightly" }, JObject.Parse("{\"rows\":5}"));
                var job = await agents.GetJobByNameAsync(None, agent.Id, "nightly");
                Assert.Equal(created.Id, job.Id);
                // The job record holds no config; GetAgentJob reads it from the config endpoint.
                job = await agents.GetAgentJobAsync(None, agent.Id, job.Id);
                Assert.Equal("application/json", job.ConfigType);
                Assert.Equal(5, (int)JObject.Parse(job.JobConfig)["rows"]);
                // After the rename, looking up both names shows the update replaced the name
                // rather than adding a job: weekly carries the new cron schedule and nightly gives
                // null.
                job.Name = "weekly";
                await agents.UpdateAgentJobAsync(None, job);
                await agents.UpdateAgentJobScheduleAsync(None, agent.Id, job.Id, new AgentJobSchedule { Type = AgentJobSchedule.AgentJobScheduleType.Cron, Value = "0 2 * * 1" });
                Assert.Equal("0 2 * * 1", (await agents.GetJobByNameAsync(None, agent.Id, "weekly")).Schedule);
                Assert.Null(await agents.GetJobByNameAsync(None, agent.Id, "nightly"));
                // Deleting the schedule keeps the job, now with a null Schedule.
                await agents.DeleteAgentJobScheduleAsync(None, agent.Id, job.Id);
                Assert.Null((await agents.GetAgentJobAsync(None, agent.Id, job.Id)).Schedule);

                agent.DSNs = new List<string> { "WarehouseDSN" };
                // StartAsync gets the agent with its DSN list set and returns the agent's jobs,
                // here just the one; the next GetAsync shows the DSNs were stored.
                Assert.Equal(job.Id, (await agents.StartAsync(None, agent)).Single().Id);
                Assert.Equal(new[] { "WarehouseDSN" }, (await agents.GetAsync(None, agent.Id)).DSNs);

                // Two runs are reported in order: a success at StartTime 1000 with 120 rows, then
                // this failure at 2000.
                var failed = new AgentExecution { StartTime = 2000, RowCount = 0 };
                failed.SetErrorMessage("source unreachable");
                await agents.SendExecutionStatusAsync(None, agent.Id, job.Id, new AgentExecution { StartTime = 1000, RowCount = 120, Successful = true });
                await agents.SendExecutionStatusAsync(None, agent.Id, job.Id, failed);
                // The history is asked for with 1. Single() then finds only the failed run while
                // TotalResults still counts 2, so the newest run comes first.
                var history = await agents.GetJobExecutionHistoryAsync(None, agent.Id, job.Id, 1);
                Assert.Equal(2, history.MeataData.TotalResults);
                Assert.False(history.Executions.Single().Successful);
                // LastRun is 2000 from the failure and LastSuccessfulRun stays 1000, so a failed
                // run does not move the successful mark.
                job = await agents.GetAgentJobAsync(None, agent.Id, job.Id);
                Assert.Equal(new long?[] { 2000, 1000 }, new[] { job.LastRun, job.LastSuccessfulRun });

                // Recipients are user ids given as strings. The service knows 1001 and 1002, while
                // 77 below is unknown and makes the call fail with that id in the message.
                var recipients = new List<string> { "1001", "1002" };
                var notification = new AgentExecutionNotification();
                notification.AddErrorMessage("source unreachable");
                await agents.SendJobsDisabledNotificationAsync(None, recipients, new AgentJobsDisabledNotification());
                await agents.SendJobErrorNotification(None, recipients, notification);
                await agents.SendJobSuccessNotification(None, recipients, new AgentExecutionNotification(), true);
                var unknown = await Assert.ThrowsAsync<HttpRequestException>(() => agents.SendJobErrorNotification(None, new List<string> { "77" }, notification));
                Assert.Contains("Recipient 77 not found", unknown.Message);

                // Deleting the only job empties the agent's job list. Deleting the agent then
                // makes GetAsync by id fail with the service's not-found text.
                await agents.DeleteJobAsync(None, agent.Id, job.Id);
                Assert.Empty(await agents.GetAgentJobsAsync(None, agent.Id));
                await agents.DeleteAsync(None, agent.Id);
                var gone = await Assert.ThrowsAsync<HttpRequestException>(() => agents.GetAsync(None, agent.Id));
                Assert.Contains($"Agent {agent.Id} not found", gone.Message);
            }
        }

        [Fact]
        public async Task AnXmlJobConfigComesBackAsText()
        {
            using (var client = Login())
            {
                var agent = await client.Agents.CreateAsync(None, Unique("agent"), "Workbench");
                // A string config holding XML is stored as text/xml and returned unchanged.
                var created = await client.Agents.CreateAgentJobAsync(None, agent.Id, new AgentJob { Name = "xml" }, "<job><query>select 1</query></job>");
                var job = await client.Agents.GetAgentJobAsync(None, agent.Id, created.Id);
                Assert.Equal("text/xml", job.ConfigType);
                Assert.Equal("<job><query>select 1</query></job>", job.JobConfig);
                await client.Agents.DeleteAsync(None, agent.Id);
            }
        }

        [Fact]
        public async Task PushChannelJob()
        {
            using (var client = Login())
            {
                var agent = await client.Agents.CreateAsync(None, Unique("agent"), "Workbench");
                // TrySetResult is used on both sources, so progress messages or events after the
                // first are ignored instead of throwing.
                var connected = new TaskCompletionSource<bool>();
                var received = new TaskCompletionSource<PusherBindEventArgs>();
                // The connection is detected only from the text of a progress message.
                client.RequestProgress += (message, items) =>
                {
                    if (message.StartsWith("Pusher successfully connected")) connected.TrySetResult(true);
                };
                client.Pusher.OnPusherEvent += (sender, e) => received.TrySetResult(e);
                // The channel is opened for the agent's id, and the preview event is bound after
                // Connect returns.
                await client.Pusher.Connect(None, agent.Id);
                client.Pusher.Bind(PusherManager.PusherPreviewEventName);
                // WhenAny with a 15-second Delay works as a timeout: if the delay wins,
                // Assert.Same fails instead of the test hanging.
                Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(15000)));

                // The client sends the event itself and expects it back through OnPusherEvent; the
                // anonymous object arrives as a JObject.
                await client.Pusher.SendEvent(PusherManager.PusherPreviewEventName, new { text = "hello" }, false);
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(15000)));
                Assert.Equal(PusherManager.PusherPreviewEventName, received.Task.Result.EventName);
                Assert.Equal("hello", (string)((JObject)received.Task.Result.Data)["text"]);
                await client.Agents.DeleteAsync(None, agent.Id);
            }
        }

        [Fact]
        public async Task BuzzJob()
        {
            using (var client = Login())
            {
                // The reply count is read before and after posting, so the check holds however
                // many messages earlier runs left on the channel.
                var channel = (await client.Buzz.GetChannelsAsync(None)).channels.First();
                await client.Buzz.CreateBuzzMessageAsync(None, channel.Id, new BuzzComment(Unique("message")));
                var after = (await client.Buzz.GetChannelsAsync(None)).channels.Single(c => c.Id == channel.Id);
                Assert.Equal(channel.ReplyCount + 1, after.ReplyCount);
                // LastUpdated only has to not go backwards.
                Assert.True(after.LastUpdated >= channel.LastUpdated);
            }
        }

        [Fact]
        public async Task DataAccessKeysJob()
        {
            using (var client = Login())
            {
                // Users 1002 and 1003 each get a key whose salt ends in their id, so the salt
                // shows which grant survived. The signed-in user shows up as CreatedByUserId 1001.
                foreach (var user in new long[] { 1002, 1003 })
                    await client.Users.CreateUserDataAccessAsync(None, new UserDataKey(user, SalesDatasetId, "salt" + user, "iv", null, null, "AES", null));
                // Revoking 1002 alone must leave 1003's key. The final revoke removes 1003 too, so
                // these grants do not stay on the dataset.
                await client.Users.RevokeUserDataAccessAsync(None, SalesDatasetId, new List<long> { 1002 });
                var keys = await client.Users.GetUserDataAccessAsync(None, SalesDatasetId);
                Assert.DoesNotContain(keys, k => k.OwnerId == 1002);
                Assert.Equal("salt1003", keys.Single(k => k.OwnerId == 1003).Salt);
                Assert.Equal(1001, keys.Single(k => k.OwnerId == 1003).CreatedByUserId);
                await client.Users.RevokeUserDataAccessAsync(None, SalesDatasetId, new List<long> { 1003 });
            }
        }

        [Fact]
        public async Task ReplicateUsersJob()
        {
            // Spaces in the Unique result become dots so the text can serve as the address's local
            // part.
            var email = Unique("replicated").Replace(" ", ".") + "@sylatra.example";
            using (var origin = Login())
            using (var destination = Login(domain: "localhost:8444"))
            {
                var user = await origin.CreateUserAsync(new UserRequest { DisplayName = "Replicated User", Role = "Editor", Detail = new SimpleUserDetail { Email = email } }, false);
                var sources = new List<ReplicateUserRequest.UserDetails> { new ReplicateUserRequest.UserDetails { SourceUserEmail = email } };
                // Only a client signed in with an API token can hand its token to the replication service.
                await Assert.ThrowsAsync<ArgumentException>(() => origin.Users.ReplicateUsersAsync(None, "localhost:8444", "token", sources));

                // A token is made on each side. The origin's token signs in the client below, and
                // the destination's token is passed to the replication call.
                var originToken = await origin.Users.CreateApiTokenAsync(None, "replication");
                var destinationToken = await destination.Users.CreateApiTokenAsync(None, "replication");
                // This client reuses origin's connection but signs in with the API token, which
                // the earlier failing call lacked.
                using (var tokenClient = new ClientProvider(Melletra.DotNetCore.Connections.Auth.MitaLorAuthProvider.Instance)
                           .CreateClient(origin.Connection, new SellaLorTokenAuth(originToken.Token)))
                {
                    // One source entry gives one copied user. Its email and the Editor role set at
                    // creation are checked on the destination, and then the copy is deleted.
                    var copied = (await tokenClient.ReplicateUsersAsync("localhost:8444", destinationToken.Token, sources)).Single();
                    Assert.Equal(email, copied.EmailAddress);
                    Assert.Equal("Editor", (await destination.GetUserAsync(copied.Id)).Role);
                    await destination.DeleteUserAsync(copied);
                }
                await origin.DeleteUserAsync(user);
            }
        }
    }
}
