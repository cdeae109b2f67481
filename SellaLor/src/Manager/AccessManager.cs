/*
 * Shares content and reads access data through the shared client passed to the constructor, which
 * is the only state kept. Each operation has blocking or default-token wrappers that forward to an
 * async overload taking a CancellationToken. That overload authenticates, then makes one GET or
 * POST to a fixed path. The three per-user lookups all call the same user-access endpoint: two
 * return only part of the reply, and one returns all of it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Model.Auth;
using SellaLor.Model.Auth.Request;
using SellaLor.Model.User;
using SellaLor.Model.Resource;

namespace SellaLor.Manager
{
    public class AccessManager
    {
        /// <summary>
        /// Chooses the path segment for access-list lookups; GetAccessListAsync tests only for
        /// Page, so every other value goes to the badge path.
        /// </summary>
        public enum ResourceType {
            Page,
            Badge
        };

        private MelletraClient _client;
        internal AccessManager(MelletraClient client)
        {
            _client = client;
        }

        public async Task ShareContent(ShareContent request)
        {
            // new CancellationToken() is the default token, which never signals cancellation, so
            // this call cannot be cancelled.
            await ShareContentAsync(new CancellationToken(), request); 
        }

        public async Task ShareContentAsync(CancellationToken cancelToken, ShareContent request)
        {
            _client.RaiseRequestProgress("Sharing content.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The request object is sent as the body and sendEmail=false is fixed in the query
            // string; the reply body is not read, so the task completes with no result once the
            // post finishes.
            await _client.PostAsync(
                cancelToken,
                "/api/content/v1/share?sendEmail=false",
                request);

            return;
        }

        public async Task<AccessList> GetAccessListAsync(ResourceType type, string resourceId)
        {
            return await GetAccessListAsync(new CancellationToken(), type, resourceId);
        }
        public AccessList GetAccessList(ResourceType type, string resourceId)
        {
            // .Result blocks until the async call ends and wraps any failure in an
            // AggregateException, unlike the user-access wrappers below, which use
            // GetAwaiter().GetResult() and rethrow the original exception.
            return GetAccessListAsync(new CancellationToken(), type, resourceId).Result;
        }
        public async Task<AccessList> GetAccessListAsync(CancellationToken cancelToken, ResourceType type, string resourceId)
        {
            _client.RaiseRequestProgress("Requesting access list detail.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            if (type == ResourceType.Page)
            {
                return await _client.GetAsync<AccessList>(
                    cancelToken,
                    string.Format("/api/content/v1/share/accesslist/page/{0}?expandUsers=false", resourceId));
            }

            // Reached for Badge and for any other enum value; resourceId is inserted into the path
            // as given, without escaping, and expandUsers=false is fixed on both paths.
            return await _client.GetAsync<AccessList>(
                    cancelToken,
                    string.Format("/api/content/v1/share/accesslist/badge/{0}?expandUsers=false", resourceId));
        }

        public NameValuePair GetCustomerFiscalCalendar()
        {
            return GetCustomerFiscalCalendarAsync(new CancellationToken()).Result;
        }

        public async Task<NameValuePair> GetCustomerFiscalCalendarAsync()
        {
            return await GetCustomerFiscalCalendarAsync(new CancellationToken());
        }

        public async Task<NameValuePair> GetCustomerFiscalCalendarAsync(CancellationToken cancelToken)
        {
            // Unlike most calls in this class, no progress message is raised before
            // authenticating.
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Reads a single name/value pair stored under the fixed key at the end of the path.
            var result = await _client.GetAsync<NameValuePair>(
                cancelToken,
                "/api/content/v1/customer-states/melletra.calendar.tablename");

            return result;
        }

        public Dictionary<string, Page> GetPageAccessByUser(long userid)
        {
            return GetPageAccessByUserAsync(userid).GetAwaiter().GetResult();
        }
        public async Task<Dictionary<string, Page>> GetPageAccessByUserAsync(long userid)
        {
            return await GetPageAccessByUserAsync(userid, new CancellationToken());
        }
        public async Task<Dictionary<string, Page>> GetPageAccessByUserAsync(long userid, CancellationToken cancelToken)
        {
            await _client.EnsureAuthenticatedAsync(cancelToken);
            string api = string.Format("/api/content/v1/access/users/{0}", userid);
            // The same user-access endpoint serves GetCardAccessByUserAsync and
            // GetUserAccessAsync; this overload keeps only the Pages map from the reply.
            var result = await _client.GetAsync<UserAcessResponse>(cancelToken,api);
            
            return result.Pages;
        }

        public List<Card> GetCardAccessByUser(long userid)
        {
            return GetCardAccessByUserAsync(userid).GetAwaiter().GetResult();
        }
        public async Task<List<Card>> GetCardAccessByUserAsync(long userid)
        {
            return await GetCardAccessByUserAsync(userid, new CancellationToken());
        }
        public async Task<List<Card>> GetCardAccessByUserAsync(long userid, CancellationToken cancelToken)
        {
            await _client.EnsureAuthenticatedAsync(cancelToken);
            string api = string.Format("/api/content/v1/access/users/{0}", userid);
            var result = await _client.GetAsync<UserAcessResponse>(cancelToken, api);

            // Returns just the Cards list of the shared reply; each call makes its own request, so
            // reading pages and cards separately takes two round trips, while GetUserAccessAsync
            // gets both in one.
            return result.Cards;
        }

        public UserAcessResponse GetUserAccess(long userid)
        {
            return GetUserAccessAsync(userid).GetAwaiter().GetResult();
        }
        public async Task<UserAcessResponse> GetUserAccessAsync(long userid)
        {
            return await GetUserAccessAsync(userid, new CancellationToken());
        }
        public async Task<UserAcessResponse> GetUserAccessAsync(long userid, CancellationToken cancelToken)
        {
            await _client.EnsureAuthenticatedAsync(cancelToken);
            string api = string.Format("/api/content/v1/access/users/{0}", userid);
            var result = await _client.GetAsync<UserAcessResponse>(cancelToken, api);

            return result;
        }
    }
}
