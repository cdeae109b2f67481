/*
 * Tests the SDK client's calls on a running service: password sign-in, users, groups, page
 * nesting, card copying, PDP policies and publication groups. Login builds a client from a
 * connection that holds only a domain, a username and a password. Unique appends eight random hex
 * characters to a prefix, and the dataset tests use both helpers too. Each test creates its own
 * uniquely named objects, so the tests don't depend on one another or on earlier runs. A few tests
 * read fixtures the service already holds, such as the Sales dataset and the Revenue by Region
 * card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Newtonsoft.Json.Linq;
using SellaLor.Model.Data;
using SellaLor.Model.PublicationGroups;
using SellaLor.Model.Resource.cardkpi;
using SellaLor.Model.User;
using Xunit;
using Group = SellaLor.Model.Group.Group;
using PubGroupRecipients = SellaLor.Model.PublicationGroups.Group;
using Filter = SellaLor.Model.PublicationGroups.Filter;

namespace Connections.Tests
{
    /// <summary>
    /// The SDK's calls against the running stand-in at https://localhost:8443 (scripts/start.sh
    /// --servers-only). Every test makes its own uniquely named objects, so the tests run in any
    /// order and again against the same instance.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Default sign-in account for Login. Its role is reported as Admin.
        /// </summary>
        private const string Admin = "admin@sylatra.example";
        /// <summary>
        /// Non-admin account used as a group member and as a publication group recipient.
        /// </summary>
        private const string Member = "pat.lee@sylatra.example";

        /// <summary>
        /// Only builds the client. A wrong password shows up later, when EnsureAuthenticated
        /// returns null.
        /// </summary>
        internal static MitaLorClient Login(string username = Admin, string password = "Passw0rd!", string domain = "localhost:8443") =>
            new ClientProvider(MitaLorAuthProvider.Instance).CreateClient(
                new MelletraConnection { Domain = domain, Username = username, Password = password });

        /// <summary>
        /// The N format gives 32 hex digits with no dashes, and the first eight follow a space. For
        /// example, "group" becomes "group " plus eight hex characters.
        /// </summary>
        internal static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// First throws if the service holds no dataset named Sales, which fails the calling test.
        /// </summary>
        private static async Task<string> SalesDatasetId(MitaLorClient client) =>
            (await client.GetDatasetsAsync()).First(d => d.Name == "Sales").Id;

        [Fact]
        public async Task SignsInWithPasswordAndRefusesAWrongOne()
        {
            using (var client = Login())
            {
                // With prompting off, the call returns the signed-in user, or null, instead of
                // asking for credentials.
                var user = await client.EnsureAuthenticated(promptForAuthentication: false);
                Assert.Equal(Admin, user.EmailAddress);
                Assert.Equal("Admin", user.Role);
                // A successful sign-in leaves a session id on the client.
                Assert.False(string.IsNullOrEmpty(client.GetSid()));
            }
            using (var client = Login(password: "wrong"))
            {
                Assert.Null(await client.EnsureAuthenticated(promptForAuthentication: false));
            }
        }

        [Fact]
        public async Task CreatesListsAndDeletesAUser()
        {
            using (var client = Login())
            {
                // The space from Unique becomes a dot so that the result forms an email address.
                var email = Unique("user").Replace(" ", ".") + "@sylatra.example";
                var request = new UserRequest { DisplayName = "Test User", Role = "Editor", Detail = new SimpleUserDetail { Email = email } };
                var created = await client.CreateUserAsync(request, false);

                var users = await client.GetUsersAsync();
                Assert.Contains(users, u => u.EmailAddress == Admin);
                // The listed user with the new email must be the one just created.
                Assert.Equal(created.Id, users.Single(u => u.EmailAddress == email).Id);
                Assert.Equal("Editor", (await client.GetUserAsync(created.Id)).Role);
                // A refused call throws with the service's own message in the reason phrase.
                var duplicate = await Assert.ThrowsAsync<HttpRequestException>(() => client.CreateUserAsync(request, false));
                Assert.Contains("already exists", duplicate.Message);

                // DeleteUserAsync takes the created user object, and the listing afterwards must
                // not contain its id.
                await client.DeleteUserAsync(created);
                Assert.DoesNotContain(await client.GetUsersAsync(), u => u.Id == created.Id);
            }
        }

        [Fact]
        public async Task CreatesAGroupAndAddsAndRemovesAMember()
        {
            using (var client = Login())
            {
                var member = (await client.GetUsersAsync()).Single(u => u.EmailAddress == Member);
                var name = Unique("group");
                var group = await client.CreateGroupAsync(new Group { Name = name });

                await client.AddGroupUserAsync(group.Id.Value, member.Id);
                Assert.Contains(member.Id, (await client.GetGroupAsync(group.Id.Value)).UserIds);
                // The listing of all groups must show the new group under its unique name.
                Assert.Contains(await client.GetAllGroupsAsync(), g => g.Id == group.Id && g.Name == name);

                await client.DeleteGroupUserAsync(group.Id.Value, member.Id);
                // A group with no members may report UserIds as null, so null is treated as an
                // empty list.
                Assert.DoesNotContain(member.Id, (await client.GetGroupAsync(group.Id.Value)).UserIds ?? new List<long>());
            }
        }

        [Fact]
        public async Task DemotesAPageUnderAnotherAndPromotesItBack()
        {
            using (var client = Login())
            {
                // Page ids come back as strings and are parsed to long for the page calls.
                long parentId = long.Parse((await client.CreatePageAsync(Unique("parent"))).Id);
                long childId = long.Parse((await client.CreatePageAsync(Unique("child"))).Id);
                // One page of 100,000 summaries from offset 0 is expected to cover every page. A
                // top-level page has a null parent.
                async Task<long?> ParentOf(long pageId) =>
                    (await client.GetPageAdminSummary(100000, 0)).PageAdminSummaries.Single(p => p.PageId == pageId).ParentPageId;

                // Demoting returns the id of the page that was moved.
                Assert.Equal(childId, await client.DemotePageAsync(childId, parentId));
                Assert.Equal(parentId, await ParentOf(childId));
                // A page cannot go under its own sub-page.
                await Assert.ThrowsAsync<HttpRequestException>(() => client.DemotePageAsync(parentId, childId));
                // The refused move leaves the parent page at the top level.
                Assert.Null(await ParentOf(parentId));

                Assert.Equal(childId, await client.PromotePageAsync(childId));
                Assert.Null(await ParentOf(childId));
            }
        }

        [Fact]
        public async Task CreatesACardFromAnotherCardsKpiDefinition()
        {
            using (var client = Login())
            {
                // The Revenue by Region card must already exist. Its edit definition serves as the
                // template.
                var sourceId = (await client.GetCardAdminSummary(100000, 0)).CardAdminSummaries.First(c => c.CardTitle == "Revenue by Region").CardId;
                var source = await client.GetEditCardAsync(sourceId.ToString(), null);
                long pageId = long.Parse((await client.CreatePageAsync(Unique("cards"))).Id);
                var title = Unique("copy");

                // The copy keeps the source definition but takes a new title and goes onto a new
                // page, which must then hold exactly this one card.
                var created = await client.CreateCardAsync(new UpdateCardKpiDefinition(source.Definition) { Title = title }, null, pageId);

                Assert.Equal(created.Id, Assert.Single(await client.GetCardsOnPageAsync(pageId)).CardId);
                var stored = await client.GetEditCardAsync(created.Id.ToString(), null);
                Assert.Equal(title, stored.Definition.Title);
                Assert.Equal(source.Definition.Subscriptions["main"].DataSourceId, stored.Definition.Subscriptions["main"].DataSourceId);
                // Formulas are compared after sorting, so only which formulas are present matters,
                // not their order.
                Assert.Equal(source.Definition.Formulas.Select(f => f.Formula).OrderBy(f => f), stored.Definition.Formulas.Select(f => f.Formula).OrderBy(f => f));
            }
        }

        [Fact]
        public async Task CreatesUpdatesAndDeletesAPdpPolicy()
        {
            using (var client = Login())
            {
                var datasetId = await SalesDatasetId(client);
                var name = Unique("policy");
                var parameter = new Parameter { Name = "Region", Type = "COLUMN", Operator = "EQUALS", Values = new List<string> { "West" } };
                // User ids are sent as integers, and the listing returns them as strings.
                await client.CreatePdpPolicyAsync(datasetId, new PdpPolicy { Name = name, Type = "user", UserIds = new List<int> { 1002 }, Parameters = new List<Parameter> { parameter } });

                var policy = (await client.GetPdpPoliciesAsync(datasetId)).Single(p => p.Name == name);
                Assert.Equal(new[] { "1002" }, policy.Resources.UserIds);
                // Creating a user policy must not leave an open policy on the dataset, and the
                // default policy keeps the name All Rows.
                Assert.DoesNotContain(await client.GetPdpPoliciesAsync(datasetId), p => p.Type == "open");
                Assert.Equal("All Rows", (await client.GetDefaultPdpPolicyAsync(datasetId)).Name);

                policy.Name = name + " east";
                policy.Parameters[0].Values = new List<string> { "East" };
                // The fetched policy is edited in place and sent back under its own id.
                await client.UpdatePdpPolicyAsync(datasetId, policy.PdpPolicyId, policy);
                var updated = (await client.GetPdpPoliciesAsync(datasetId)).Single(p => p.PdpPolicyId == policy.PdpPolicyId);
                Assert.Equal(name + " east", updated.Name);
                Assert.Equal(new[] { "East" }, updated.Parameters.Single().Values);

                // Delete takes the policy id as a string.
                await client.DeletePdpPolicyAsync(datasetId, policy.PdpPolicyId.ToString());
                Assert.DoesNotContain(await client.GetPdpPoliciesAsync(datasetId, true), p => p.PdpPolicyId == policy.PdpPolicyId);
            }
        }

        [Fact]
        public async Task ReadsAndDeletesAPublicationGroup()
        {
            using (var client = Login())
            {
                var datasetId = await SalesDatasetId(client);
                long pageId = long.Parse((await client.CreatePageAsync(Unique("published"))).Id);
                var title = Unique("pubgroup");
                // Recipient variables are raw JSON under the key vars: the Region variable with
                // the single value West and wildcard off.
                var vars = new Dictionary<string, JToken> { ["vars"] = JObject.Parse("{\"Region\":{\"values\":[\"West\"],\"wildcard\":false}}") };
                // The landing page is cast to int while PageIds keeps the long id. The filter and
                // the source both point at the Sales dataset.
                await client.CreatePublicationGroupAsync(new CreatePublicationGroup
                {
                    Title = title, LandingPage = (int)pageId, PageIds = new List<long> { pageId },
                    Filters = new List<Filter> { new Filter { Name = "Region", Column = "Region", DataSourceId = datasetId } },
                    Groups = new List<PubGroupRecipients> { new PubGroupRecipients { Name = "West", Emails = new List<string> { Member }, RawVars = vars } },
                    _Sources = new List<CreatePublicationGroup.Sources> { new CreatePublicationGroup.Sources { DS = new DataSourceInfo { DataSourceId = datasetId } } },
                });

                // The new group's id is found in the listing by its unique title.
                var id = (await client.GetPublicationGroupsAsync()).Single(g => g.Title == title).Id;
                var read = await client.GetPublicationGroupAsync(id);
                Assert.Equal(new[] { pageId }, read.SpecDetails.PageIds);
                Assert.Equal("Region", read.SpecDetails.Filters.Single().Column);
                // The parsed variables must give back exactly the Region values that were sent.
                var variable = read.SpecDetails.Groups.Single().Vars.Variables.Single();
                Assert.Equal(new[] { "West" }, variable.Values);
                // The source name is resolved from the dataset id given at creation.
                Assert.Equal("Sales", read.DataSourceInfo.Single().DataSourceName);

                await client.DeletePublicationGroupAsync(id);
                Assert.DoesNotContain(await client.GetPublicationGroupsAsync(), g => g.Id == id);
            }
        }
    }
}
