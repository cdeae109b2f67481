/*
 * Wraps the user-related REST calls of a remote content service in a thin manager over a shared
 * client. Most operations come in three forms: an async method without a token, a blocking
 * wrapper, and an async method taking a CancellationToken that does the work, to which the others
 * delegate. That working method usually raises a progress message, awaits
 * EnsureAuthenticatedAsync, builds a relative URL with any query values, and calls the client's
 * GetAsync, PostAsync, PutAsync or DeleteAsync. Where v3 endpoints are used, it converts between
 * User and UserV3. SamlLogin and the authentication-method lookup skip authentication, and
 * ReplicateUsersAsync posts through its own HttpClient.
 */
namespace SellaLor.Manager
{
    using SellaLor.Model.User;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using SellaLor.Model.Resource;

    /// <summary>
    /// Holds no per-call state: every request goes through the shared client, plus one static
    /// header dictionary, so thread behaviour depends on that client.
    /// </summary>
    public class UsersManager
    {
        /// <summary>
        /// A header dictionary with a dummy value as required.
        /// </summary>
        private static readonly Dictionary<string, string> MelletraAuthenticationHeader = new Dictionary<string, string> { { "X-MELLETRA-Authentication", "aValue" } };

        /// <summary>
        /// Set once by the constructor and used for progress events, authentication and all HTTP
        /// calls except the replication request.
        /// </summary>
        private MelletraClient client;

        /// <summary>
        /// Internal, so instances are only created inside this assembly and always share an
        /// existing client.
        /// </summary>
        internal UsersManager(MelletraClient client)
        {
            // No null check here, so a null client only fails on the first call that uses it.
            this.client = client;
        }

        public async Task<SellaLor.Model.User.User> GetCurrentUserAsync()
        {
            // Delegates with CancellationToken.None, so the request cannot be cancelled; the other
            // token-less async methods follow the same pattern.
            return await GetCurrentUserAsync(CancellationToken.None);
        }

        public SellaLor.Model.User.User GetCurrentUser()
        {
            // Blocks the calling thread until the request finishes. A failure arrives wrapped in
            // an AggregateException rather than as the original exception; the same holds for
            // every .Result and .Wait() wrapper below.
            return this.GetCurrentUserAsync().Result;
        }

        public async Task<SellaLor.Model.User.User> GetCurrentUserAsync(CancellationToken cancelToken)
        {
            client.RaiseRequestProgress("Requesting current user detail.");

            // Authentication is awaited before the GET so the request goes out on an authenticated
            // client. Every authenticated method below keeps this order.
            await client.EnsureAuthenticatedAsync(cancelToken);

            // The v2 "me" endpoint identifies the user from the current authentication, so no id
            // is sent.
            return await client.GetAsync<SellaLor.Model.User.User>(
                cancelToken,
                "/api/content/v2/users/me");
        }

        public async Task<UserEnvironment> GetCurrentUserEnvironmentAsync()
        {
            return await GetCurrentUserEnvironmentAsync(CancellationToken.None);
        }

        public UserEnvironment GetCurrentUserEnvironment()
        {
            return this.GetCurrentUserEnvironmentAsync().Result;
        }

        public async Task<UserEnvironment> GetCurrentUserEnvironmentAsync(CancellationToken cancelToken)
        {
            client.RaiseRequestProgress("Requesting current user environment detail.");

            await client.EnsureAuthenticatedAsync(cancelToken);

            return await client.GetAsync<UserEnvironment>(
                cancelToken,
                "/api/content/v1/mobile/environment");
        }

        public async Task<List<SellaLor.Model.User.User>> GetUsersAsync()
        {
            return await GetUsersAsync(CancellationToken.None);
        }

        public List<SellaLor.Model.User.User> GetUsers()
        {
            return this.GetUsersAsync().Result;
        }

        public async Task<List<SellaLor.Model.User.User>> GetUsersAsync(CancellationToken cancelToken)
        {
            client.RaiseRequestProgress("Requesting all Melletra user details.");

            await client.EnsureAuthenticatedAsync(cancelToken);

            // Asks for the whole list in one request; no paging or filter parameters are sent.
            return await client.GetAsync<List<SellaLor.Model.User.User>>(
                cancelToken,
                "/api/content/v2/users");
        }

        public async Task<SellaLor.Model.User.User> GetUserAsync(long userId)
        {
            return await GetUserAsync(CancellationToken.None, userId);
        }

        public SellaLor.Model.User.User GetUser(long userId)
        {
            // Calls the token overload directly rather than going through GetUserAsync(long).
            return this.GetUserAsync(CancellationToken.None, userId).Result;
        }

        public async Task<SellaLor.Model.User.User> GetUserAsync(CancellationToken cancelToken, long userId)
        {
            client.RaiseRequestProgress("Requesting Melletra user details.");

            var queryParams = new Dictionary<string, string>();
            // The only query value sent is includeDetails=true. The dictionary is built before
            // authentication but used only in the GET.
            queryParams.Add("includeDetails", "true");

            await client.EnsureAuthenticatedAsync(cancelToken);

            // The userId is formatted into the path, e.g. 42 gives "/api/content/v3/users/42". The
            // response is read in the v3 shape.
            var userV3 = await client.GetAsync<UserV3>(
                cancelToken,
                String.Format("/api/content/v3/users/{0}", userId), queryParams);

            // The User(UserV3) constructor turns the v3 shape into the same User type that the v2
            // endpoints return, so callers see one type.
            return new User(userV3);
        }

        public async Task<SellaLor.Model.User.User> CreateUserAsync(UserRequest user, bool sendInvitation = true)
        {
            return await CreateUserAsync(CancellationToken.None, user, sendInvitation);
        }

        public SellaLor.Model.User.User CreateUser(UserRequest user, bool sendInvitation = true)
        {
            return this.CreateUserAsync(CancellationToken.None, user, sendInvitation).Result;
        }

        public async Task<SellaLor.Model.User.User> CreateUserAsync(CancellationToken cancelToken, UserRequest user, bool sendInvitation = true)
        {
            client.RaiseRequestProgress("Creating Melletra user details.");

            await client.EnsureAuthenticatedAsync(cancelToken);

            // String.Format renders the bool as "True" or "False", so the default gives
            // "/api/content/v3/users?sendNotification=True".
            string urlPath = String.Format("/api/content/v3/users?sendNotification={0}", sendInvitation);

            // The UserRequest is posted as the body with the static header. The reply is read as a
            // UserV3.
            var response = await client.PostAsync<UserV3>(cancelToken, urlPath, user, MelletraAuthenticationHeader);

            // A null reply yields null instead of an exception, so callers of every CreateUser
            // form must check the result.
            if (response != null)
            {
                return new User(response);
            }

            return null;
        }

        public async Task UpdateUserAsync(SellaLor.Model.User.User user)
        {
            client.RaiseRequestProgress("Updating Melletra user details.");

            await UpdateUserAsync(CancellationToken.None, user);
        }

        public void UpdateUser(SellaLor.Model.User.User user)
        {
            client.RaiseRequestProgress("Updating Melletra user details.");

            this.UpdateUserAsync(CancellationToken.None, user).Wait();
        }

        public async Task UpdateUserAsync(CancellationToken cancelToken, SellaLor.Model.User.User user)
        {
            client.RaiseRequestProgress("Updating Melletra user details.");

            await client.EnsureAuthenticatedAsync(cancelToken);

            string urlPath = String.Format("/api/content/v3/users");

            // The caller's User is converted into the v3 shape before the PUT. The path carries no
            // user id, so only the body describes which user is meant.
            var userV3 = new UserV3(user);

            // Nothing is read back; the caller keeps its own User object unchanged.
            await client.PutAsync(cancelToken, urlPath, userV3);
        }

        public async Task DeleteUserAsync(SellaLor.Model.User.User user)
        {
            client.RaiseRequestProgress("Deleting Melletra user details.");

            await DeleteUserAsync(CancellationToken.None, user);
        }

        public void DeleteUser(SellaLor.Model.User.User user)
        {
            client.RaiseRequestProgress("Deleteing Melletra user details.");

            this.DeleteUserAsync(CancellationToken.None, user).Wait();
        }

        /// <summary>
        /// This overload raises no progress message of its own; only the two wrappers above do.
        /// </summary>
        public async Task DeleteUserAsync(CancellationToken cancelToken, SellaLor.Model.User.User user)
        {
            await client.EnsureAuthenticatedAsync(cancelToken);

            // Reads user.Id directly, so a null user throws before any request is sent, but after
            // authentication.
            string urlPath = String.Format("/domosaas/users/{0}", user.Id);

            await client.DeleteAsync(cancelToken, urlPath);
        }

        public async Task UpdateUserPasswordAsync(long userId, string newPassword)
        {
            await UpdateUserPasswordAsync(CancellationToken.None, userId, newPassword);
        }

        public void UpdateUserPassword(long userId, string newPassword)
        {
            client.RaiseRequestProgress("Updating Melletra user password.");

            this.UpdateUserPasswordAsync(CancellationToken.None, userId, newPassword).Wait();
        }

        public async Task UpdateUserPasswordAsync(CancellationToken cancelToken, long userId, string newPassword)
        {
            client.RaiseRequestProgress("Updating Melletra user password.");

            await client.EnsureAuthenticatedAsync(cancelToken);

            // The id and the new password are paired in one request object and sent as a PUT to
            // the identity endpoint; no result is returned.
            var request = new UserIdAndPassword(userId, newPassword);

            await client.PutAsync(cancelToken, "/api/identity/v1/password", request);
        }

        public async Task<LoginResponse> SamlLogin(
            CancellationToken cancelToken,
            SamlLoginRequest request)
        {
            // Posts the SAML request directly, without EnsureAuthenticatedAsync or a progress
            // message, and returns the service's LoginResponse.
            return await client.PostAsync<LoginResponse>(
                cancelToken,
                "/api/content/v2/authentication",
                request);
        }

        public async Task<LoginResponse> SamlLogin(
            SamlLoginRequest request)
        {
            return await SamlLogin(CancellationToken.None, request);
        }

        /// <summary>
        /// Toggle the SSO Status of the user.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="addToList"></param>
        /// <returns></returns>
        public async Task SingleSignOnListAddRemoveAsync(
            long userId,
            bool addToList)
        {
            await SingleSignOnListAddRemoveAsync(CancellationToken.None, userId, addToList);
        }

        /// <summary>
        /// Toggle the SSO Status of the user.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="addToList"></param>
        /// <returns></returns>
        public void SingleSignOnListAddRemove(
            long userId,
            bool addToList)
        {
            SingleSignOnListAddRemoveAsync(CancellationToken.None, userId, addToList).Wait();
        }

        /// <summary>
        /// Toggle the SSO Status of the user.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="addToList"></param>
        /// <returns></returns>
        public async Task SingleSignOnListAddRemoveAsync(
            CancellationToken cancelToken,
            long userId,
            bool addToList)
        {
            // Wraps the single id in a list of capacity one, so the list overload is the only code
            // path that talks to the service.
            List<long> userIds = new List<long>(1);
            userIds.Add(userId);

            await SingleSignOnListAddRemoveAsync(cancelToken, userIds, addToList);
        }

        /// <summary>
        /// Toggle the SSO Status of the users.
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="addToList"></param>
        /// <returns></returns>
        public async Task SingleSignOnListAddRemoveAsync(
            List<long> userIds,
            bool addToList)
        {
            await SingleSignOnListAddRemoveAsync(CancellationToken.None, userIds, addToList);
        }

        /// <summary>
        /// Toggle the SSO Status of the users.
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="addToList"></param>
        /// <returns></returns>
        public void SingleSignOnListAddRemove(
            List<long> userIds,
            bool addToList)
        {
            SingleSignOnListAddRemoveAsync(CancellationToken.None, userIds, addToList).Wait();
        }

        /// <summary>
        /// Toggle the SSO Status of the users.
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="addToList"></param>
        /// <returns></returns>
        public async Task SingleSignOnListAddRemoveAsync(
            CancellationToken cancelToken,
            List<long> userIds,
            bool addToList)
        {
            // The flag only chooses the progress text here; it reaches the service through the
            // query string below.
            if (addToList)
            {
                client.RaiseRequestProgress("Adding Melletra user to single sign on list.");
            }
            else
            {
                client.RaiseRequestProgress("Removing Melletra user from single sign on list.");
            }

            await client.EnsureAuthenticatedAsync(cancelToken);

            // Adding and removing share one endpoint and differ only in the query value, e.g.
            // addToList false gives "/api/content/v3/users/directSignOn?value=False".
            string urlPath = String.Format(
                "/api/content/v3/users/directSignOn?value={0}",
                addToList);

            // The id list is posted as the body. An empty list is still sent, and nothing is
            // returned.
            await client.PostAsync(cancelToken, urlPath, userIds);
        }

        /// <summary>
        /// Gets the user data key list for the Melletra user.
        /// Get all user data access for a given Data Set. 
        /// This returns all users who have access to the data at the row level, and what that access is.
        /// </summary>
        /// <param name="datasetId"></param>
        /// <returns></returns>
        public async Task<List<SellaLor.Model.User.UserDataKey>> GetUserDataAccessAsync(string datasetId)
        {
            return await GetUserDataAccessAsync(CancellationToken.None, datasetId);
        }

        /// <summary>
        /// Gets the user data key list for the Melletra user.
        /// Get all user data access for a given Data Set. 
        /// This returns all users who have access to the data at the row level, and what that access is.
        /// </summary>
        /// <param name="datasetId"></param>
        /// <returns></returns>
        public List<SellaLor.Model.User.UserDataKey> GetUserDataAccess(string datasetId)
        {
            return this.GetUserDataAccessAsync(CancellationToken.None, datasetId).Result;
        }

        /// <summary>
        /// Gets the user data key list for the Melletra user.
        /// Get all user data access for a given Data Set. 
        /// This returns all users who have access to the data at the row level, and what that access is.
        /// </summary>
        /// <param name="datasetId"></param>
        /// <returns></returns>
        public async Task<List<SellaLor.Model.User.UserDataKey>> GetUserDataAccessAsync(CancellationToken cancelToken, string datasetId)
        {
            // The datasetId is substituted into the progress text through the format arguments.
            client.RaiseRequestProgress("Requesting user DataSet access for '{0}'.", datasetId);

            await client.EnsureAuthenticatedAsync(cancelToken);

            // The datasetId goes into the path as given, e.g. "ds1" gives
            // "api/data/v2/onboard/agents/datakey/ds1/useraccess".
            string url = String.Format("api/data/v2/onboard/agents/datakey/{0}/useraccess", datasetId);

            return await client.GetAsync<List<SellaLor.Model.User.UserDataKey>>(cancelToken, url);
        }

        /// <summary>
        /// Grant a user access to a data key.
        /// </summary>
        /// <param name="userDataKey"></param>
        /// <returns></returns>
        public async Task CreateUserDataAccessAsync(UserDataKey userDataKey)
        {
            await CreateUserDataAccessAsync(CancellationToken.None, userDataKey);
        }

        /// <summary>
        /// Grant a user access to a data key.
        /// </summary>
        /// <param name="userDataKey"></param>
        /// <returns></returns>
        public void CreateUserDataAccess(UserDataKey userDataKey)
        {
            this.CreateUserDataAccessAsync(CancellationToken.None, userDataKey).Wait();
        }

        /// <summary>
        /// Grant a user access to a data key.
        /// </summary>
        /// <param name="userDataKey"></param>
        /// <returns></returns>
        public async Task CreateUserDataAccessAsync(CancellationToken cancelToken, UserDataKey userDataKey)
        {
            // Reads userDataKey.DataSourceId for the message, so a null userDataKey throws before
            // authentication or any request.
            client.RaiseRequestProgress("Creating user protected data access for '{0}'.", userDataKey.DataSourceId);

            await client.EnsureAuthenticatedAsync(cancelToken);

            string url = "api/data/v2/onboard/agents/datakey";
            // The whole UserDataKey is posted as the body to the collection path; nothing is
            // returned.
            await client.PostAsync(cancelToken, url, userDataKey);
        }

        /// <summary>
        /// Revoke access to a data key for a user.
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="userIdList"></param>
        /// <returns></returns>
        public async Task RevokeUserDataAccessAsync(string datasetId, List<long> userIdList)
        {
            await RevokeUserDataAccessAsync(CancellationToken.None, datasetId, userIdList);
        }

        /// <summary>
        /// Revoke access to a data key for a user.
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="userIdList"></param>
        /// <returns></returns>
        public void RevokeUserDataAccess(string datasetId, List<long> userIdList)
        {
            this.RevokeUserDataAccessAsync(CancellationToken.None, datasetId, userIdList).Wait();
        }

        /// <summary>
        /// Revoke access to a data key for a user.
        /// </summary>
        /// <param name="datasetId"></param>
        /// <param name="userIdList"></param>
        /// <returns></returns>
        public async Task RevokeUserDataAccessAsync(CancellationToken cancelToken, string datasetId, List<long> userIdList)
        {
            client.RaiseRequestProgress("Revoking user protected data access for '{0}'.", datasetId);

            await client.EnsureAuthenticatedAsync(cancelToken);

            // Joins the ids with commas and no spaces, e.g. [5, 9] gives "5,9".
            string userIdsString = String.Join(",", userIdList);

            // Continuing the example, datasetId "ds1" gives
            // "api/data/v2/onboard/agents/datakey/ds1?users=5,9". An empty list leaves "users="
            // with no value.
            string url = String.Format("api/data/v2/onboard/agents/datakey/{0}?users={1}", datasetId, userIdsString);

            // The revocation is a DELETE with everything in the URL and no body.
            await client.DeleteAsync(cancelToken, url);
        }

        /// <summary>
        /// Gets the server authentication type.
        /// </summary>
        /// <returns></returns>
        public async Task<ServerAuthentication> GetServerAuthenticationType()
        {
            // Fetches the full method response and returns only its Type field.
            return (await GetServerAuthenticationMethod()).Type;
        }

        public async Task<ServerAuthTypeResponse> GetServerAuthenticationMethod()
        {
            // Uses neither EnsureAuthenticatedAsync nor a progress message. It passes
            // CancellationToken.None, so it cannot be cancelled.
            return await client.GetAsync<ServerAuthTypeResponse>(
                CancellationToken.None,
                "/api/identity/v1/authentication/method");
        }

        public async Task<UserApiToken> CreateApiTokenAsync(
            string description,
            long userId = -1)
        {
            return await CreateApiTokenAsync(CancellationToken.None, description, userId);
        }

        public UserApiToken CreateApiToken(
            string description,
            long userId = -1)
        {
            return this.CreateApiTokenAsync(CancellationToken.None, description, userId).Result;
        }

        public async Task<UserApiToken> CreateApiTokenAsync(
            CancellationToken cancelToken,
            string description,
            long userId = -1)
        {
            await client.EnsureAuthenticatedAsync(cancelToken);

            // -1 means "the caller's own user": the id is looked up through GetCurrentUserAsync,
            // which authenticates again and raises its own progress message.
            if (userId == -1)
            {
                userId = (await GetCurrentUserAsync(cancelToken)).Id;
            }

            // The expiry is ten years from now in UTC, in milliseconds since the Unix epoch. The
            // cast to long drops any fractional millisecond.
            long expires = (long)(DateTime.UtcNow.AddYears(10) - new DateTime(1970, 1, 1)).TotalMilliseconds;

            UserApiTokenRequest request = new UserApiTokenRequest()
            {
                Expires = expires,
                Name = description,
                OwnerId = userId
            };

            // Raised after the id is resolved, so the message shows the real owner id even when -1
            // was passed.
            client.RaiseRequestProgress("Creating API Token for '{0}'.", userId);

            return await client.PostAsync<UserApiToken>(
                cancelToken,
                "/api/data/v1/accesstokens",
                request);
        }

        /// <summary>
        /// Copy users using the provided owner api tokens.
        /// </summary>
        /// <param name="destinationAuthToken">Api token from the parent instance</param>
        /// <returns></returns>
        public async Task<List<SellaLor.Model.User.User>> ReplicateUsersAsync(
            string destinationDomain,
            string destinationAuthToken,
            List<ReplicateUserRequest.UserDetails> sourceUserDetails,
            bool sendNotification = true)
        {
            return await ReplicateUsersAsync(CancellationToken.None, destinationDomain, destinationAuthToken, sourceUserDetails, sendNotification);
        }

        /// <summary>
        /// Copy users using the provided owner api tokens.
        /// </summary>
        /// <param name="destinationAuthToken">Api token from the parent instance</param>
        /// <returns></returns>
        public async Task<List<SellaLor.Model.User.User>> ReplicateUsersAsync(
            CancellationToken cancelToken,
            string destinationDomain,
            string destinationAuthToken,
            List<ReplicateUserRequest.UserDetails> sourceUserDetails,
            bool sendNotification = true)
        {
            await client.EnsureAuthenticatedAsync(cancelToken);

            // Only token authentication is accepted. The check runs after authentication has
            // already completed, so other authentication types fail here with ArgumentException.
            if (!(client.Authentication is Auth.SellaLorTokenAuth))
            {
                throw new ArgumentException("Only ApiTokenAuth is currently supported");
            }

            // The origin side always uses this client's own token and domain, so users are copied
            // from the instance this client is signed in to.
            string originAuthToken = ((Auth.SellaLorTokenAuth)client.Authentication).ApiToken;
            string originDomain = client.Domain;

            // A separate HttpClient with a fixed base address is used, so this request does not go
            // through the client's helper methods. Both tokens travel in the body.
            HttpClient httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri("https://replication.example");

            var body = new ReplicateUserRequest()
            {
                OriginDomain = originDomain,
                OriginAuthToken = originAuthToken,
                DestinationDomain = destinationDomain,
                DestinationAuthToken = destinationAuthToken,
                SourceUsers = sourceUserDetails
            };

            // PostAsJsonAsync from System.Net.Http.Formatting serialises the request to JSON; the
            // token lets the caller cancel the POST.
            HttpResponseMessage response = await httpClient.PostAsJsonAsync("/api/v1/contentmanagement/users/replicate", body, cancelToken);

            // The status is checked with the client's helper before the body is read.
            client.EnsureSuccessStatusCode(response);

            // ReadAsAsync with a Type returns object, so the result is cast to the user list on
            // the next line.
            object userObj = await response.Content.ReadAsAsync(new List<User>().GetType(), cancelToken);

            return (List<SellaLor.Model.User.User>)userObj;
        }
    }
}
