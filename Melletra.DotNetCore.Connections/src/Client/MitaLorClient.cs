/*
 * Wraps a remote service client so that each API call can be retried once after an authorization
 * failure, and adds authentication and permission checks around those calls. Most public methods
 * hand a lambda over a manager call (Resources, DataSets, Users, Groups, PublicationGroups,
 * Access, DataFlows) to EnsureAuthCall. That wrapper runs the call, then repeats it once if the
 * ShouldRetry flag was raised meanwhile. On an error response, HandleErrorStatusCode raises the
 * static OnUnauthorizedRequest event for a 401, and its subscribers can set ShouldRetry. For any
 * other failure it enriches the reason phrase and throws. DisplayAuthWarnings is the shared switch
 * that stops that event from firing while EnsureAuthenticated or the handler itself is already
 * dealing with authentication.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Errors;
using Melletra.DotNetCore.Connections.Exceptions;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Utility;
using SellaLor;
using SellaLor.Auth;
using SellaLor.Manager;
using SellaLor.Model.DataFlow;
using SellaLor.Model.Resource.cardkpi;
using Newtonsoft.Json;
using Convert = System.Convert;
using Datasource = SellaLor.Model.Data.Datasource;
using DatasourceCollection = SellaLor.Model.Data.DatasourceCollection;
using DatasourceV3 = SellaLor.Model.Data.DatasourceV3;
using Schema = SellaLor.Model.Data.Schema;
using Task = System.Threading.Tasks.Task;
using User = SellaLor.Model.User.User;
using UserRequest = SellaLor.Model.User.UserRequest;

namespace Melletra.DotNetCore.Connections.Client
{
    /// <summary>
    /// Client bound to one MelletraConnection. It takes the domain from that connection and uses
    /// the connection's stored product list for the permission checks in CheckForPermissions.
    /// </summary>
    public class MitaLorClient : MelletraClient
    {
        /// <summary>
        /// Name of the default request header that GetSid reads.
        /// </summary>
        private const string AuthHeader = "X-MELLETRA-Authentication";
        private const string OAuthHeader = "Bearer";

        /// <summary>
        /// Backing flag for ShouldRetry. It is set by whoever handles an unauthorized request and
        /// cleared whenever ShouldRetry is read.
        /// </summary>
        private bool _shouldRetry;
        private bool _disposed;

        public virtual MelletraConnection Connection { get; protected set; }

        /// <summary>
        /// When true, a 401 seen in HandleErrorStatusCode raises OnUnauthorizedRequest.
        /// HandleErrorStatusCode and EnsureAuthenticated turn it off for the duration of their own
        /// auth handling and restore it to true in a finally block.
        /// </summary>
        public virtual bool DisplayAuthWarnings { get; set; }
        
        /// <summary>
        /// Read-once flag: the getter returns the current value and resets it to false. Reading it
        /// twice in a row therefore yields true at most once. Do not inspect it for debugging or
        /// logging without accounting for this.
        /// </summary>
        public bool ShouldRetry
        {
            get
            {
                var c = _shouldRetry;
                _shouldRetry = false;
                return c;
            }
            set => _shouldRetry = value;
        }

        /// <summary>
        /// True once Dispose has run, whether the disposing argument was true or false.
        /// </summary>
        public bool Expired => _disposed;

        /// <summary>
        /// Convenience constructor without a proxy; it delegates to the three-argument constructor
        /// with a null proxy.
        /// </summary>
        public MitaLorClient(IMelletraAuth auth, MelletraConnection connection) : this(auth, connection, null)
        {

        }

        /// <summary>
        /// The connection must not be null, because connection.Domain is evaluated before the base
        /// constructor runs. Auth warnings start enabled.
        /// </summary>
        public MitaLorClient(IMelletraAuth auth, MelletraConnection connection, ClientProxy proxy) : base(auth, connection.Domain, proxy)
        {
            this.Connection = connection;
            DisplayAuthWarnings = true;
        }

        /// <summary>
        /// The base is disposed first, and only then is the client marked as expired.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _disposed = true;
        }

        /// <summary>
        /// Runs clientCall, passing this client, and runs it a second time if ShouldRetry became
        /// true during the first run. The flag is cleared up front so a stale value from an earlier
        /// call cannot trigger a retry. There is at most one retry, and when it happens the second
        /// result replaces the first. Exceptions thrown by clientCall are not caught here.
        /// </summary>
        public async Task<T> EnsureAuthCall<T>(Func<MitaLorClient, Task<T>> clientCall)
        {
            ShouldRetry = false;
            var result = await clientCall(this);
            // Reading ShouldRetry here also resets it to false, so the retried call starts with a
            // clear flag.
            if (ShouldRetry)
            {
                result = await clientCall(this);
            }

            return result;
        }

        /// <summary>
        /// Same one-retry logic as the overload above, for callbacks that already capture the
        /// client they use.
        /// </summary>
        public async Task<T> EnsureAuthCall<T>(Func<Task<T>> clientCall)
        {
            ShouldRetry = false;
            var result = await clientCall();
            if (ShouldRetry)
            {
                result = await clientCall();
            }

            return result;
        }

        /// <summary>
        /// Variant for calls without a result: the call is awaited, then awaited once more if
        /// ShouldRetry was raised during it.
        /// </summary>
        public async Task EnsureAuthCall(Func<Task> clientCall)
        {
            ShouldRetry = false;
            await clientCall();
            if (ShouldRetry)
            {
                await clientCall();
            }
        }

        /// <summary>
        /// Fetches the publication group summary for the page, collects the numeric IDs of its
        /// cards, and then loads those cards in one batch request. Neither request goes through
        /// EnsureAuthCall, so an auth failure here is not retried. It returns null rather than an
        /// empty list when the page has no cards or no usable card IDs.
        /// </summary>
        public async Task<List<SellaLor.Model.Resource.Card>> GetCardsOnPageAsync(long pageId,
            CancellationToken token = default(CancellationToken))
        {
            List<SellaLor.Model.Resource.Card> cards = null;
            var groupSummary = await Resources.GetPublicationGroupSummaryAsync(token, pageId.ToString());
            // A null summary, a null card list or an empty card list all skip straight to
            // returning null.
            if (groupSummary?.Cards != null && groupSummary.Cards.Count > 0)
            {
                var cardIds = new List<long>(groupSummary.Cards.Count);
                foreach (var card in groupSummary.Cards)
                {
                    // Cards that are null or have an empty ID are skipped. For example, IDs "12",
                    // null and "" produce the list [12].
                    if (card != null && !string.IsNullOrEmpty(card.Id))
                    {
                        // Convert.ToInt64 throws a FormatException for a non-numeric ID and an
                        // OverflowException for one out of the long range. Either aborts the whole
                        // method.
                        cardIds.Add(Convert.ToInt64(card.Id));
                    }
                }

                // If every card was skipped, no second request is made and the result stays null.
                if (cardIds.Count > 0)
                {
                    cards = await Resources.GetCardsAsync(token, cardIds);
                }
            }

            return cards;
        }

        /// <summary>
        /// Returns the first value of the AuthHeader default header. HttpHeaders.GetValues throws
        /// InvalidOperationException when that header is absent, so this does not return null for a
        /// missing header.
        /// </summary>
        public string GetSid()
        {
            return DefaultRequestHeaders.GetValues(AuthHeader).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first value of the default header named by OAuthHeader. Like GetSid, it
        /// throws InvalidOperationException if no such header has been added.
        /// </summary>
        public string GetOAuth()
        {
            return DefaultRequestHeaders.GetValues(OAuthHeader).FirstOrDefault();
        }

        /// <summary>
        /// Only an authorization-code OAuth authentication yields a token. Any other authentication
        /// type, or none at all, returns null.
        /// </summary>
        public string GetOauthToken()
        {
            if (Authentication != null)
            {

                if (Authentication is MelletraOAuthAuthorizationCode authCode)
                {
                    return authCode.Token;
                }
            }

            return null;
        }

        /// <summary>
        /// Typical wrapper: the lambda captures the token and arguments, so a retry by
        /// EnsureAuthCall repeats exactly the same request.
        /// </summary>
        public async Task<List<SellaLor.Model.Resource.Card>> GetCardsAsync(List<long> cardIds,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetCardsAsync(token, cardIds);
            });
        }

        public async Task<SellaLor.Model.Resource.CardAdminSummary> GetCardAdminSummary(int limit, int offset, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetCardAdminSummaryAsync(token, limit, offset);
            });
        }

        public async Task<SellaLor.Model.Resource.PageAdminSummary> GetPageAdminSummary(int limit, int offset, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetPageAdminSummaryAsync(token, limit, offset);
            });
        }

        public async Task<SellaLor.Model.Resource.PublicationGroupSummary> GetPublicationGroupSummaryAsync(
            string publicationGroupId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetPublicationGroupSummaryAsync(token, publicationGroupId);
            });
        }

        public async Task<List<SellaLor.Model.Resource.PublicationGroupCard>> GetCardsFromPublicationGroupAsync(
            List<string> cardIds,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetCardsFromPublicationGroupAsync(token, cardIds);
            });
        }


        /// <summary>
        /// Overload taking an explicit pixel width and height, where the next overload takes a
        /// ResourceManager.ImageSize value.
        /// </summary>
        public async Task<SellaLor.Model.Resource.CardImage> GetChartCardFilteredImageAsync(string cardId, long width,
            long height, List<SellaLor.Model.Resource.Filter> pageFilters,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetChartCardFilteredImageAsync(token, cardId, width, height, pageFilters);
            });
        }

        public async Task<SellaLor.Model.Resource.CardImage> GetChartCardFilteredImageAsync(string cardId,
            ResourceManager.ImageSize size, List<SellaLor.Model.Resource.Filter> pageFilters,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetChartCardFilteredImageAsync(token, cardId, size, pageFilters);
            });
        }

        /// <summary>
        /// The size defaults to 1920 when the caller gives none, and the call is retried once
        /// through EnsureAuthCall like the others.
        /// </summary>
        public async Task<Bitmap> GetDocCardImageAsync(string cardId, long size = 1920L,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.GetDocCardImageAsync(token, cardId, size); });
        }

        public async Task<SellaLor.Model.Resource.BadgeDetails> GetBadgeAsync(
            string cardId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.GetBadgeAsync(token, cardId); });
        }

        /// <summary>
        /// The token comes first and has no default, because a params array must be the last
        /// parameter.
        /// </summary>
        public async Task<List<SellaLor.Model.Resource.Badge>> GetBadgesAsync(CancellationToken token,
            params string[] cardIds)
        {
            return await EnsureAuthCall(() => { return Resources.GetBadgesAsync(token, cardIds); });
        }

        public async Task<SellaLor.Model.Resource.HtmlWithSummary> GetTableCardFilteredAsHtmlAsync(string cardId,
            ResourceManager.ImageSize size, List<SellaLor.Model.Resource.Filter> pageFilters,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetTableCardFilteredAsHtmlAsync(token, cardId, size, pageFilters);
            });
        }

        public async Task<SellaLor.Model.Resource.HtmlWithSummary> GetTableCardFilteredAsHtmlAsync(string cardId,
            long width, long height, List<SellaLor.Model.Resource.Filter> pageFilters,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetTableCardFilteredAsHtmlAsync(token, cardId, width, height, pageFilters);
            });
        }

        public async Task<SellaLor.Model.Resource.Filters> GetPageFiltersAsync(long pageId,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetPageFiltersAsync(token, pageId);
            });
        }

        public async Task<List<SellaLor.Model.Resource.CardDataSources>> GetCardsDataSourcesAsync(List<long> cardIds,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return Resources.GetCardsDataSourcesAsync(token, cardIds);
            });
        }

        public async Task<List<SellaLor.Model.Resource.Page>> GetPagesAsync(
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.GetPagesAsync(token); });
        }

        public async Task<Datasource> GetDatasetAsync(string id, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return DataSets.GetAsync(token, id); });
        }

        /// <summary>
        /// Passes null for both optional arguments of DataSets.GetAsync to get a list rather than a
        /// single dataset.
        /// </summary>
        public async Task<List<Datasource>> GetDatasetsAsync(CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return DataSets.GetAsync(token, null, null); });
        }
        
        public async Task<DatasourceV3> GetDatasetV3Async(string id, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return DataSets.GetV3Async(token, id); });
        }

        /// <summary>
        /// Pages through datasets with the given limit and offset; the remaining three optional
        /// arguments are passed as null.
        /// </summary>
        public async Task<DatasourceCollection> GetDatasetCollectionAsync(int limit, int offset,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return DataSets.GetDataSetCollectionAsync(token, limit, offset, null, null, null);
            });
        }

        public async Task<Schema> GetSchemaAsync(string id, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return DataSets.GetSchemaAsync(token, id, -1L);
            });
        }

        /// <summary>
        /// Passes fixed values (false, -1) for the download options; the FileInfo comes back from
        /// the DataSets manager.
        /// </summary>
        public async Task<FileInfo> DownloadDataSetAsFileAsync(string id, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return DataSets.DownloadDataSetAsFileAsync(token, id, false, -1L);
            });
        }

        public async Task<string> CreateDatasetAsync(string datasetName, string type, string description, Schema schema,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return DataSets.CreateAsync(token, datasetName, type, description, schema);
            });
        }

        public async Task UpdateSchemaAsync(string datasetId, Schema schema,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() =>
            {
                return DataSets.UpdateSchemaAsync(token, datasetId, schema);
            });
        }

        public async Task UploadFilesAsync(string datasetId, IEnumerable<string> files, bool compressed, bool append,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() => { return DataSets.UploadFilesAsync(token, datasetId, files, compressed, append); });
        }

        public async Task<SellaLor.Model.Data.DataQueryResponse> QueryDataSetAsync(string datasetId,
            SellaLor.Model.Data.DataQueryRequest request, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return DataSets.QueryDataSetAsync(token, datasetId, request); });
        }

        public async Task<SellaLor.Model.Resource.NameValuePair> GetCustomerFiscalCalendarAsync(
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Access.GetCustomerFiscalCalendarAsync(token); });
        }

        public async Task UpdateUserAsync(User user, CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() => { return Users.UpdateUserAsync(token, user); });
        }

        public async Task<User> CreateUserAsync(UserRequest user, bool sendInvitation, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Users.CreateUserAsync(token, user, sendInvitation); });
        }
        
        /// <summary>
        /// Calls the manager directly without EnsureAuthCall, so an authorization failure during
        /// this delete is not retried.
        /// </summary>
        public async Task DeletePdpPolicyAsync(string datasetId, string pdpPolicyId, CancellationToken token = default(CancellationToken))
        {
            await DataSets.DeletePdpPolicyAsync(token, datasetId, pdpPolicyId);
        }
        
        public async Task<SellaLor.Model.Data.PdpPolicy> GetDefaultPdpPolicyAsync(string datasetId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return DataSets.GetDefaultPdpPolicyAsync(token, datasetId);
            });
        }
        
        public async Task UpdatePdpPolicyAsync(string datasetId, int pdpPolicyId, 
            SellaLor.Model.Data.PdpPolicy policy, CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() =>
            {
                return DataSets.UpdatePdpPolicyAsync(token, datasetId, pdpPolicyId, policy);
            });
        }
        
        public async Task CreatePdpPolicyAsync(string datasetId, 
            SellaLor.Model.Data.PdpPolicy policy, CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() =>
            {
                return DataSets.CreatePdpPolicyAsync(token, datasetId, policy);
            });
        }

        public async Task<List<User>> GetUsersAsync(CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Users.GetUsersAsync(token); });
        }

        /// <summary>
        /// The destination domain and token are passed through as given, and notifications are sent
        /// unless sendNotification is false.
        /// </summary>
        public async Task<List<User>> ReplicateUsersAsync(
            string destinationDomain,
            string destinationAuthToken,            
            List<SellaLor.Model.Resource.ReplicateUserRequest.UserDetails> sourceUserDetails,                        
            bool sendNotification = true,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Users.ReplicateUsersAsync(
                token,
                destinationDomain,
                destinationAuthToken,
                sourceUserDetails,
                sendNotification); });
        }
        
        public async Task<User> GetUserAsync(long userId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Users.GetUserAsync(token, userId); });
        }

        public async Task<User> GetCurrentUserAsync(CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Users.GetCurrentUserAsync(token); });
        }

        public async Task DeleteUserAsync(User user, CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() => { return Users.DeleteUserAsync(token, user); });
        }

        public async Task<List<SellaLor.Model.Group.Group>> GetAllGroupsAsync(
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Groups.GetAllGroupsAsync(token); });
        }

        public async Task<SellaLor.Model.Group.Group> GetGroupAsync(long groupId,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Groups.GetGroupAsync(token, groupId); });
        }

        public async Task<SellaLor.Model.Group.Group> CreateGroupAsync(SellaLor.Model.Group.Group newGroupRequest,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Groups.CreateGroupAsync(token, newGroupRequest); });
        }

        public async Task AddGroupUserAsync(long groupId, long userId,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() => { return Groups.AddGroupUserAsync(token, groupId, userId); });
        }

        public async Task DeleteGroupUserAsync(long groupId, long userId,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() => { return Groups.DeleteGroupUserAsync(token, groupId, userId); });
        }

        public async Task UpdateUserPasswordAsync(long userId, string password,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() => { return Users.UpdateUserPasswordAsync(token, userId, password); });
        }

        public async Task SingleSignOnListAddRemoveAsync(long userId, bool addToList,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() => { return Users.SingleSignOnListAddRemoveAsync(token, userId, addToList); });
        }

        public async Task CreatePublicationGroupAsync(
            SellaLor.Model.PublicationGroups.CreatePublicationGroup publicationGroup,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() =>
            {
                return PublicationGroups.CreatePublicationGroupAsync(token, publicationGroup);
            });
        }

        public async Task DeletePublicationGroupAsync(int publicationGroupId,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() =>
            {
                return PublicationGroups.DeletePublicationGroupAsync(token, publicationGroupId);
            });
        }

        public async Task ShareContentAsync(SellaLor.Model.Resource.ShareContent content,
            CancellationToken token = default(CancellationToken))
        {
            await EnsureAuthCall(() => { return Access.ShareContentAsync(token, content); });
        }

        public async Task<SellaLor.Model.Resource.CardWithDataset> GetCardDatasetAsync(string cardId,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.GetCardDataSetAsync(token, cardId); });
        }

        public async Task<SellaLor.Model.Resource.cardkpi.CardEditResponse> GetEditCardAsync(string cardId, string datasetId,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.GetEditCardAsync(token, cardId, datasetId); });
        }

        public async Task<SellaLor.Model.Resource.cardkpi.CardEditResponse> CreateCardAsync(UpdateCardKpiDefinition updateCard, long? parentUrn, long? pageId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.CreateCardAsync(token, updateCard, parentUrn, pageId); });
        }

        public async Task<SellaLor.Model.Resource.cardkpi.CardEditResponse> UpdateCardAsync(UpdateCardKpiDefinition updateCard, string urn, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.UpdateCardAsync(token, updateCard, urn); });
        }

        public async Task<SellaLor.Model.Resource.Page> CreatePageAsync(string title, long? parentPageId = null,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.CreatePageAsync(token, title, parentPageId); });
        }

        public async Task<long> PromotePageAsync(long pageId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.PromotePageAsync(token, pageId); });
        }

        public async Task<long> DemotePageAsync(long pageId, long parentPageId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.DemotePageAsync(token, pageId, parentPageId); });
        }

        public async Task<SellaLor.Model.Resource.ResourceAccess> GetPageAccessAsync(long pageId,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return Resources.GetPageAccessAsync(token, pageId); });
        }

        public async Task<DataFlowCollection> GetDataFlowsAsync(CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return DataFlows.GetDataFlowsAsync(token, -1, -1, null); });
        }

        public async Task<List<SellaLor.Model.PublicationGroups.PubGroup>> GetPublicationGroupsAsync(
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return PublicationGroups.GetPublicationGroupsAsync(token); });
        }

        public async Task<SellaLor.Model.PublicationGroups.PublicationGroup> GetPublicationGroupAsync(
            int publicationGroupId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() =>
            {
                return PublicationGroups.GetPublicationGroupAsync(token, publicationGroupId);
            });
        }

        public async Task<SellaLor.Model.Data.KpiDataSet> GetDataSetByKpiAsync(long kpi,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return DataSets.GetByKpiAsync(token, kpi); });
        }

        public async Task<List<SellaLor.Model.Data.PdpPolicy>> GetPdpPoliciesAsync(string dataSetId, bool includeOpenPolicy = false,
            CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return DataSets.GetPdpPoliciesAsync(token, dataSetId, includeOpenPolicy); });
        }

        /// <summary>
        /// Uses a new unauthenticated client built from the connection's domain, so it does not
        /// depend on this client's credentials and is not wrapped in EnsureAuthCall.
        /// </summary>
        public async Task<SellaLor.Model.User.ServerAuthTypeResponse> GetServerAuthTypeAsync()
        {
            return await GetUnauthenticatedClient().Users.GetServerAuthenticationMethod();
        }

        public async Task<bool> GetPdpEnabledAsync(string dataSetId, CancellationToken token = default(CancellationToken))
        {
            return await EnsureAuthCall(() => { return DataSets.GetPdpEnabledAsync(token, dataSetId); });
        }
            
        /// <summary>
        /// Called for error responses. It first gives auth subscribers a chance to react to a 401,
        /// and only then decides whether to throw. A 401 never throws from here: the response is
        /// left to the caller, and a retry can happen through ShouldRetry. Any other status is
        /// turned into an HttpRequestException with a more descriptive reason phrase.
        /// </summary>
        protected override void HandleErrorStatusCode(HttpResponseMessage response)
        {
            //i actually need the data from the response here, before it can be released.            
            if (DisplayAuthWarnings)
            {
                // Turned off while the event runs so that requests made by a subscriber, such as a
                // re-login, cannot raise the event again recursively.
                DisplayAuthWarnings = false;
                try
                {
                    // Only HttpStatusCode.Unauthorized has a case. Subscribers receive this client
                    // and the failed response.
                    MatchCase.For(response.StatusCode)
                        .Case(HttpStatusCode.Unauthorized, () =>
                        {
                            OnUnauthorizedRequest(this, response);
                            return response;
                        })
                        .Match<HttpResponseMessage>();
                }
                finally
                {
                    // Restored in finally so a throwing subscriber cannot leave warnings switched
                    // off for good.
                    DisplayAuthWarnings = true;
                }
            }

            // Unauthorized responses are not thrown here, so EnsureAuthCall can retry them instead
            // of failing.
            if (response.StatusCode != HttpStatusCode.Unauthorized)
            {

                DetailedErrorMessage error = null;

                try
                {
                    // The body is read synchronously with .Result because this override is not
                    // async.
                    var content = response.Content.ReadAsStringAsync().Result;

                    if (!string.IsNullOrEmpty(content))
                    {
                        error = JsonConvert.DeserializeObject<DetailedErrorMessage>(content);
                    }

                }
                catch (Exception)
                {
                    // A body that cannot be read or is not valid JSON falls back to the plain
                    // status, with the reason phrase left unchanged.
                    error = null;
                }

                if (error != null)
                {
                    // For example, StatusReason "Bad Request", Message "Invalid schema" and TOE
                    // "x1" give "Bad Request - Invalid schema [TOE: x1]". EnsureSuccessStatusCode
                    // puts this reason phrase into the exception message.
                    response.ReasonPhrase = $"{error.StatusReason} - {error.Message} [TOE: {error.TOE}]";
                }

                // Throws HttpRequestException for any non-success status reaching this point.
                response.EnsureSuccessStatusCode();

            }
        }

        /// <summary>
        /// Returns the current user if the session is valid. Otherwise, when
        /// promptForAuthentication is true, it raises OnUnauthorizedRequest once and, if a
        /// subscriber sets ShouldRetry, checks again without prompting. Returns null if no valid
        /// user can be obtained. Exceptions from the user lookup are swallowed and treated as not
        /// authenticated.
        /// </summary>
        public async Task<User> EnsureAuthenticated(CancellationToken token = new CancellationToken(),
            bool promptForAuthentication = true)
        {
            User user = null;
            
            // Warnings are off so that a 401 from the lookup does not raise the event inside
            // HandleErrorStatusCode. The event is raised at most once, explicitly, below.
            DisplayAuthWarnings = false;
            try
            {
                user = await Users.GetCurrentUserAsync(token);
                // A user counts as valid only if it is non-null and has a non-empty email address.
                user = UserIsValid(user) ? user : null;
            }
            catch (Exception)
            {                
                // Any failure, including the HttpRequestException that HandleErrorStatusCode
                // throws for non-401 errors, is treated as no user.
                user = null;
            }

            try
            {
                if (user == null && promptForAuthentication)
                {
                    // Passing null as the response tells subscribers that this is a proactive
                    // check rather than a failed request.
                    OnUnauthorizedRequest(this, null);
                    //ensure auth may have replaced the user or client. Don't want to use
                    //an unusable object

                    user = ShouldRetry ? await EnsureAuthenticated(token, false) : null;
                }
            }
            finally
            {
                // The recursive call also resets this to true, and this outer finally guarantees
                // it even if the retry throws.
                DisplayAuthWarnings = true;
            }

            return user;
        }
        
        /// <summary>
        /// Does nothing when product is None. If the product is missing from products, it raises
        /// OnUnpermissionedRequest with the message from an invalid-user exception; that exception
        /// is built but never thrown, so execution continues. The connection is saved only when the
        /// product list differs from the one already stored, which avoids a write on every call.
        /// </summary>
        public void CheckForPermissions(Constants.Product product, User user, List<Constants.Product> products)
        {
            if (product != Constants.Product.None)
            {
                if (!products.Contains(product))
                {
                    // The exception object is used only for its message.
                    var exception = OAuthHelper.GetOauthHelper().GetInvalidUserException(user, product, Connection.Server);
                    OnUnpermissionedRequest(exception.Message);
                }
                //store off the list of enabled products on either login or on subsequent calls for Automatic cache refresh of Products
                if (!AccountHelper.GetConnectionHelper().ProductsAreEqual(products, Connection.ProductList))
                {
                    // The new list is stored on the connection before saving, so the saved account
                    // carries the current products.
                    Connection.ProductList = products;
                    Account.MelletraAccount.Save(Connection);
                }
            }
        }

        /// <summary>
        /// A new client is created on every call and is not disposed here.
        /// </summary>
        private MelletraClient GetUnauthenticatedClient()
        {
            return new MelletraClient(new MelletraUnauthenticatedAuth(), Connection.Domain);
        }

        private bool UserIsValid(User user)
        {
            return user != null && !string.IsNullOrEmpty(user.EmailAddress);
        }

        /// <summary>
        /// Both static events start with an empty handler so they can be raised without a null
        /// check. Because they are static, subscribers receive every MitaLorClient instance's
        /// requests and must use the client argument to tell them apart.
        /// </summary>
        public static event UnauthorizedRequestHandler OnUnauthorizedRequest = (c, t) => { };
        public static event UnpermissionedRequestHandler OnUnpermissionedRequest = (c) => { };
    }

}
