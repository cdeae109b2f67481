/*
 * Lazily fetches data from one Melletra instance through a single MitaLorClient and keeps it in
 * memory, so most lookups go to the service only the first time they are asked. GetClient builds
 * the client on first use from the saved connection for the instance name, and each request passes
 * the shared cancellation token. Whole collections are guarded by fetched flags, and per-id
 * lookups use dictionaries keyed by id. Derived views, such as the id and email user maps, the
 * page hierarchy and cards grouped by page, are built from the cached lists the first time they
 * are requested. Nothing here clears a cache, so data stays as first fetched for the life of the
 * object.
 */
using SellaLor.Model.Data;
using SellaLor.Model.DataFlow;
using SellaLor.Model.PublicationGroups;
using SellaLor.Model.Resource;
using SellaLor.Model.User;
using SellaLor.Model.Group;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Connections.Account;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;

namespace SylaTra.Utilities
{
    public class MelletraDataCache
    {
        #region Private Properties

        /// <summary>
        /// Shared cancellation source; its token is passed to each client call.
        /// </summary>
        readonly CancellationTokenSource _token;
        readonly string _melletraInstance;

        private MitaLorClient _melletraClient;
        /// <summary>
        /// The fetched flags are set only after a fetch completes. A call that throws leaves its
        /// flag false, so the next call tries again.
        /// </summary>
        private bool _usersFetched;
        private List<SellaLor.Model.User.User> _users;
        private bool _userCacheFetched;
        /// <summary>
        /// Built by FetchUserCache from the user list; _userCacheByEmailAddress is keyed by the
        /// lower-cased, trimmed email address.
        /// </summary>
        private Dictionary<long, SellaLor.Model.User.User> _userCache;
        private Dictionary<string, SellaLor.Model.User.User> _userCacheByEmailAddress;

        private SellaLor.Model.User.User _currentUser;

        private bool _groupsFetched;
        private Dictionary<long, SellaLor.Model.Group.Group> _groupsCache;
        /// <summary>
        /// Ids already sent to the single-group endpoint, including ones that came back null, so
        /// the same id is never requested twice.
        /// </summary>
        private HashSet<long> _groupLookedUp;

        private List<SellaLor.Model.Data.Datasource> _dataSets;
        private bool _dataSetsFetched;

        private List<CardSummary> _cardsCache;
        private bool _cardsFetched;

        /// <summary>
        /// Cards grouped under the id of the last page in each card's hierarchy, with -1 for cards
        /// that have none.
        /// </summary>
        private Dictionary<long, List<CardSummary>> _cardsOnPageCache;
        private bool _cardsOnPageFetched;

        private List<PageSummary> _pagesCache;
        private bool _pagesFetched;

        /// <summary>
        /// Maps a parent page id to its direct child pages.
        /// </summary>
        private Dictionary<long, List<PageSummary>> _pageHierarchy;
        private bool _pageHierarchyFetched;

        /// <summary>
        /// Full cards per page id, filled one page at a time by GetCardsOnPage(long).
        /// </summary>
        private Dictionary<long, List<Card>> _cardCache;
        /// <summary>
        /// Data source per card id. Null entries are stored too, so a lookup that failed or found
        /// nothing is not repeated.
        /// </summary>
        private Dictionary<long, CardDataSource> _cardDataSetCache;

        /// <summary>
        /// Card types for which GetCardDataSource returns null without calling the service.
        /// </summary>
        private readonly List<string> _invalidCardTypes;

        /// <summary>
        /// Access details per page id; a null reply is cached like any other.
        /// </summary>
        private Dictionary<long, ResourceAccess> _pageAccessCache;

        private DataFlowCollection _dataFlowCollection;
        private bool _dataFlowCollectionFetched;

        private List<PubGroup> _pubGroupsCache;
        /// <summary>
        /// Publication groups by their int id, filled one id at a time.
        /// </summary>
        private Dictionary<int, PublicationGroup> _publicationGroupsCache;

        #endregion

        /// <summary>
        /// _users, _dataSets, _cardsCache and _pagesCache start null and are assigned on their
        /// first fetch; the dictionaries and the pub-group list start empty.
        /// </summary>
        public MelletraDataCache(string instance, CancellationTokenSource token)
        {
            _melletraInstance = instance;
            _token = token;

            _melletraClient = null;
            _usersFetched = false;
            _userCache = new Dictionary<long, SellaLor.Model.User.User>();
            _userCacheFetched = false;
            _userCacheByEmailAddress = new Dictionary<string, SellaLor.Model.User.User>();

            _currentUser = null;

            _groupsCache = new Dictionary<long, SellaLor.Model.Group.Group>();
            _groupsFetched = false;
            _groupLookedUp = new HashSet<long>();

            _dataSetsFetched = false;

            _cardsOnPageCache = new Dictionary<long, List<CardSummary>>();
            _cardsFetched = false;
            _cardsOnPageFetched = false;

            _pageHierarchy = new Dictionary<long, List<PageSummary>>();
            _pagesFetched = false;
            _pageHierarchyFetched = false;

            _cardCache = new Dictionary<long, List<Card>>();
            _cardDataSetCache = new Dictionary<long, CardDataSource>();

            _invalidCardTypes = new List<string>(9);

            _pageAccessCache = new Dictionary<long, ResourceAccess>();

            _dataFlowCollection = null;
            _dataFlowCollectionFetched = false;

            _pubGroupsCache = new List<PubGroup>();
            _publicationGroupsCache = new Dictionary<int, PublicationGroup>();

            // Stored in lower case, because GetCardDataSource lower-cases the card type before
            // checking this list.
            _invalidCardTypes.Add("domoapp");
            _invalidCardTypes.Add("image");
            _invalidCardTypes.Add("document");
            _invalidCardTypes.Add("text");
            _invalidCardTypes.Add("poll");
            _invalidCardTypes.Add("mason");
            _invalidCardTypes.Add("custom");
            _invalidCardTypes.Add("table");
            _invalidCardTypes.Add("supertable");
        }

        #region Public Methods

        /// <summary>
        /// Returns the MitaLorClient for this admin's instance
        /// </summary>
        /// <returns></returns>
        public async Task<MitaLorClient> GetClient()
        {
            // Builds the client once. A missing saved connection throws InvalidOperationException
            // each time, because the field stays null and the next call tries again.
            if (_melletraClient == null)
            {
                var melletraConnection = MelletraAccount.Load(_melletraInstance);

                if (melletraConnection == null)
                {
                    throw new InvalidOperationException(string.Format("A connection to instance '{0}' could not be found.  Please add one and try again.", _melletraInstance));
                }

                // The field is assigned only after the connection helper returns, so a failed
                // connect also leaves it null and the next call retries.
                _melletraClient = _melletraClient ?? await AccountHelper.GetConnectionHelper().GetMelletraClient(melletraConnection);
            }

            return _melletraClient;
        }

        /// <summary>
        /// Checks to ensure the client is authenticated
        /// </summary>
        /// <returns></returns>
        public async Task<bool> EnsureAuthenticated()
        {
            var client = await this.GetClient();

            // Success means the client's EnsureAuthenticated returned a non-null value. Exceptions
            // from GetClient or the client call propagate to the caller.
            return (await client.EnsureAuthenticated(_token.Token, true)) != null;
        }

        /// <summary>
        /// Returns all users
        /// </summary>
        /// <returns></returns>
        public async Task<List<SellaLor.Model.User.User>> GetUsers()
        {
            if (!_usersFetched)
            {
                var client = await this.GetClient();
                // A null reply becomes an empty list, so FetchUserCache and callers can iterate
                // without null checks. The flag then stops refetching even when that list is
                // empty.
                _users = _users ?? await client.GetUsersAsync(_token.Token);
                _users = this.EnsureListExists<SellaLor.Model.User.User>(_users);
                _usersFetched = true;
            }

            return _users;
        }

        /// <summary>
        /// Returns a dictionary of all users where the user id is the key
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<long, SellaLor.Model.User.User>> GetUserCache()
        {
            await FetchUserCache();

            return _userCache;
        }

        /// <summary>
        /// Get the user associated with the current oauth client
        /// </summary>
        /// <returns></returns>
        public async Task<SellaLor.Model.User.User> GetCurrentUser()
        {
            // The null field itself is the not-yet-fetched marker, so a null reply from the
            // service is requested again on the next call.
            if (_currentUser == null)
            {
                var client = await this.GetClient();
                _currentUser = _currentUser ?? await client.GetCurrentUserAsync(_token.Token);
            }

            return _currentUser;
        }

        /// <summary>
        /// Attempts to find a user associated with the provided email address
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public async Task<SellaLor.Model.User.User> GetUserByEmail(string emailAddress)
        {
            if (String.IsNullOrEmpty(emailAddress))
            {
                return null;
            }

            await FetchUserCache();

            SellaLor.Model.User.User user;

            // The key is normalised the same way FetchUserCache stores it, so addresses that
            // differ only in case or in surrounding spaces find the same user.
            if (_userCacheByEmailAddress.TryGetValue(emailAddress.ToLower().Trim(), out user))
            {
                return user;
            }

            return null;
        }

        /// <summary>
        /// Returns all groups
        /// </summary>
        /// <returns></returns>
        public async Task<List<SellaLor.Model.Group.Group>> GetGroups()
        {
            // Groups without an Id are dropped. If two groups share an Id, or a group was already
            // cached by GetGroup, the fetched group replaces the earlier entry.
            if (!_groupsFetched)
            {
                var client = await this.GetClient();
                var groups = this.EnsureListExists<SellaLor.Model.Group.Group>(await client.GetAllGroupsAsync(_token.Token));
                foreach (var group in groups)
                {
                    if (group.Id.HasValue)
                    {
                        _groupsCache[group.Id.Value] = group;
                    }
                }

                _groupsFetched = true;
            }

            // ToList returns a new list on each call. It also includes any groups added earlier by
            // GetGroup.
            return _groupsCache.Values.ToList<SellaLor.Model.Group.Group>();
        }

        /// <summary>
        /// Retrieves a group by the provided Id.  
        /// This function will fall back to the Melletra GET endpoint if the group isn't found in the local cache
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public async Task<SellaLor.Model.Group.Group> GetGroup(long? groupId)
        {
            if (!groupId.HasValue)
            {
                return null;
            }

            // The check uses the looked-up set, not the cache, so a group already loaded by
            // GetGroups is still fetched once here and its cached copy is replaced.
            if (!_groupLookedUp.Contains(groupId.Value))
            {
                // We haven't attempted to look this group up before -- hit the GET endpoint
                var client = await this.GetClient();
                var groupFromEndpoint = await client.GetGroupAsync(groupId.Value, _token.Token);
                if (groupFromEndpoint != null)
                {
                    if (groupFromEndpoint.Id.HasValue)
                    {
                        // The group is stored under the Id it returned with, and the lookup below
                        // uses the requested id.
                        _groupsCache[groupFromEndpoint.Id.Value] = groupFromEndpoint;
                    }
                }

                // The id is marked even when the endpoint returned null. Later calls then answer
                // from the cache alone, which gives null unless GetGroups has filled that id.
                _groupLookedUp.Add(groupId.Value);
            }

            SellaLor.Model.Group.Group cachedGroup;
            _groupsCache.TryGetValue(groupId.Value, out cachedGroup);
            return cachedGroup;
        }

        /// <summary>
        /// Returns the groups in a dictionary format -- key is group id
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<long, SellaLor.Model.Group.Group>> GetGroupCache()
        {
            // Makes sure the full group list is loaded, then returns the cache dictionary itself
            // rather than a copy.
            await GetGroups();

            return _groupsCache;
        }

        /// <summary>
        /// Returns all dataSets
        /// </summary>
        /// <returns></returns>
        public async Task<List<SellaLor.Model.Data.Datasource>> GetDataSets()
        {
            if (!_dataSetsFetched)
            {
                var client = await this.GetClient();
                // As with users, a null reply is stored as an empty list and the flag stops
                // further requests.
                _dataSets = _dataSets ?? await client.GetDatasetsAsync(_token.Token);
                _dataSets = this.EnsureListExists<SellaLor.Model.Data.Datasource>(_dataSets);
                _dataSetsFetched = true;
            }

            return _dataSets;
        }

        /// <summary>
        /// Returns the schema for a given dataSet
        /// </summary>
        /// <param name="dataSetId"></param>
        /// <returns></returns>
        public async Task<Schema> GetDataSetSchema(string dataSetId)
        {
            if (String.IsNullOrEmpty(dataSetId))
            {
                return null;
            }

            // GetClient runs outside the try, so a missing saved connection still throws. Only a
            // failed schema request becomes null.
            var client = await this.GetClient();
            try
            {
                return await client.GetSchemaAsync(dataSetId, _token.Token);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns all cards on the instance
        /// </summary>
        /// <returns></returns>
        public async Task<List<CardSummary>> GetCards()
        {
            if (!_cardsFetched)
            {
                var client = await this.GetClient();
                // The 50 and 0 are passed to AdminSummaryUtil as given. A null summary or a null
                // list leaves an empty cache that is not fetched again.
                var adminSummary = await AdminSummaryUtil.GetCardSummaries(client, _token.Token, 50, 0);
                if (adminSummary == null || adminSummary.CardAdminSummaries == null)
                {
                    _cardsCache = new List<CardSummary>(0);
                }
                else
                {
                    _cardsCache = this.EnsureListExists<CardSummary>(adminSummary.CardAdminSummaries);
                }
                _cardsFetched = true;
            }
            return _cardsCache;
        }

        /// <summary>
        /// Return all pages on the instance
        /// </summary>
        /// <returns></returns>
        public async Task<List<PageSummary>> GetPages()
        {
            if (!_pagesFetched)
            {
                var client = await this.GetClient();
                // Same pattern as GetCards: a missing summary becomes an empty list and the flag
                // prevents refetching.
                var pageSummary = await AdminSummaryUtil.GetPageSummaries(client, _token.Token, 50, 0);
                if (pageSummary == null || pageSummary.PageAdminSummaries == null)
                {
                    _pagesCache = new List<PageSummary>(0);
                }
                else
                {
                    _pagesCache = this.EnsureListExists<PageSummary>(pageSummary.PageAdminSummaries);
                }
                _pagesFetched = true;
            }

            return _pagesCache;
        }

        /// <summary>
        /// Returns a dictionary of parent pages -> children pages
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<long, List<PageSummary>>> GetPageHierarchy()
        {
            if (!_pageHierarchyFetched)
            {
                var allPages = await this.GetPages();

                if (allPages != null && allPages.Count > 0)
                {
                    foreach (var page in allPages)
                    {
                        if (page != null)
                        {
                            // Pages without a ParentPageId are never added as children, and a page
                            // appears as a key only when another page names it as parent. For
                            // example, page 1, page 2 with parent 1 and page 3 with parent 1 give
                            // {1: [2, 3]}.
                            if (page.ParentPageId.HasValue)
                            {
                                if (!_pageHierarchy.ContainsKey(page.ParentPageId.Value))
                                {
                                    _pageHierarchy.Add(page.ParentPageId.Value, new List<PageSummary>());
                                }

                                _pageHierarchy[page.ParentPageId.Value].Add(page);
                            }
                        }
                    }
                }

                _pageHierarchyFetched = true;
            }

            return _pageHierarchy;
        }

        /// <summary>
        /// Returns a dictionary of page -> list of cards
        /// </summary>
        /// <returns></returns>
        public async Task<Dictionary<long, List<CardSummary>>> GetCardsOnPage()
        {
            if (!_cardsOnPageFetched)
            {
                var allCards = await this.GetCards();

                if (allCards != null && allCards.Count > 0)
                {
                    foreach (var card in allCards)
                    {
                        // A card is filed under the PageId of the last entry in its PageHeirarchy;
                        // null cards and cards with no hierarchy go under -1. For example, a
                        // hierarchy of pages 10 then 25 files the card under 25.
                        var pageId = (card != null && card.PageHeirarchy != null && card.PageHeirarchy.Count > 0) ? card.PageHeirarchy[card.PageHeirarchy.Count - 1].PageId : -1;
                        if (!_cardsOnPageCache.ContainsKey(pageId))
                        {
                            _cardsOnPageCache.Add(pageId, new List<CardSummary>());
                        }

                        _cardsOnPageCache[pageId].Add(card);
                    }
                }

                _cardsOnPageFetched = true;
            }


            return _cardsOnPageCache;
        }

        /// <summary>
        /// Get the cards on a given page
        /// </summary>
        /// <param name="pageId"></param>
        /// <returns></returns>
        public async Task<List<Card>> GetCardsOnPage(long pageId)
        {
            // Non-positive ids, including the -1 bucket used by the parameterless overload, get a
            // new empty list without a service call and without being cached.
            if(pageId <= 0)
            {
                return new List<Card>(0);
            }

            if (!_cardCache.ContainsKey(pageId))
            {
                var client = await this.GetClient();
                var cards = this.EnsureListExists<Card>(await client.GetCardsOnPageAsync(pageId, _token.Token));
                // A null reply is cached as an empty list, so that page is not requested again.
                _cardCache.Add(pageId, cards);
            }

            return _cardCache[pageId];
        }

        /// <summary>
        /// Returns the data source for the given cardSummary
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public async Task<CardDataSource> GetCardDataSource(CardSummary card)
        {
            if (card == null)
            {
                return null;
            }

            // Passes the card's id and type to the private overload.
            return await this.GetCardDataSource(card.CardId, card.Type);
        }

        private async Task<CardDataSource> GetCardDataSource(long cardId, string cardType)
        {
            // A card with no type is looked up like any other.
            if (_invalidCardTypes.Contains((cardType ?? "").ToLower()))
            {
                return null;
            }

            if (!_cardDataSetCache.ContainsKey(cardId))
            {
                CardDataSource dataSource = null;
                try
                {
                    var client = await this.GetClient();
                    var datasources = await client.GetCardDatasetAsync(cardId.ToString(), _token.Token);
                    // If the reply or its Datasources is null, the resulting exception is caught,
                    // so that card's lookup also ends as null.
                    dataSource = datasources.Datasources.FirstOrDefault();
                }
                catch (Exception)
                {
                    dataSource = null;
                }

                // Both a data source and a null result are cached under the card id.
                _cardDataSetCache.Add(cardId, dataSource);

                return dataSource;
            }

            return _cardDataSetCache[cardId];
        }

        /// <summary>
        /// Returns all ul's and groups on the given page
        /// </summary>
        /// <param name="pageId"></param>
        /// <returns></returns>
        public async Task<ResourceAccess> GetPageAccess(long pageId)
        {
            // Non-positive page ids return null and are not cached.
            if (pageId <= 0)
            {
                return null;
            }

            if (!_pageAccessCache.ContainsKey(pageId))
            {
                var client = await this.GetClient();
                var access = await client.GetPageAccessAsync(pageId, _token.Token);
                // A null reply is cached too, so that page is not asked about again.
                _pageAccessCache[pageId] = access;
            }

            return _pageAccessCache[pageId];
        }

        /// <summary>
        /// Gets a collection of Dataflows on the Instance
        /// </summary>
        /// <returns></returns>
        public async Task<DataFlowCollection> GetDataFlowCollection()
        {
            if (!_dataFlowCollectionFetched)
            {
                var client = await this.GetClient();
                // The flag is set even when the service returns null, so a null collection is
                // returned from then on without another request.
                _dataFlowCollection = _dataFlowCollection ?? await client.GetDataFlowsAsync(_token.Token);
                _dataFlowCollectionFetched = true;
            }

            return _dataFlowCollection;
        }

        /// <summary>
        /// Returns the summary of all publication groups on the instance of the current client
        /// </summary>
        /// <returns></returns>
        public async Task<List<PubGroup>> GetPubGroups()
        {
            // An empty cache serves as the not-fetched marker, so an instance with no publication
            // groups is queried again on every call.
            if (this._pubGroupsCache.Count == 0)
            {
                var client = await this.GetClient();
                _pubGroupsCache = await client.GetPublicationGroupsAsync(_token.Token);
                _pubGroupsCache = this.EnsureListExists<PubGroup>(_pubGroupsCache);
            }

            return _pubGroupsCache;
        }

        /// <summary>
        /// Returns the publication group with the given ID on the instance of the current client
        /// </summary>
        /// <param name="publicationGroupId"></param>
        /// <returns></returns>
        public async Task<PublicationGroup> GetPublicationGroup(int publicationGroupId)
        {
            if (!this._publicationGroupsCache.ContainsKey(publicationGroupId))
            {
                var client = await this.GetClient();
                var publicationGroup = await client.GetPublicationGroupAsync(publicationGroupId, _token.Token);
                // A null reply is cached under the id. If the request throws, nothing is cached
                // and the exception reaches the caller.
                _publicationGroupsCache.Add(publicationGroupId, publicationGroup);
            }

            return _publicationGroupsCache[publicationGroupId];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the id and email maps from GetUsers once. For a repeated id or a repeated
        /// normalised email, the first user in the list wins, and users without an email appear
        /// only in the id map.
        /// </summary>
        private async Task FetchUserCache()
        {
            if (!_userCacheFetched)
            {
                var users = await this.GetUsers();

                foreach (var user in users)
                {
                    if (!_userCache.ContainsKey(user.Id))
                    {
                        _userCache.Add(user.Id, user);
                    }

                    if (!String.IsNullOrEmpty(user.EmailAddress))
                    {
                        var email = user.EmailAddress.ToLower().Trim(); ;
                        if (!_userCacheByEmailAddress.ContainsKey(email))
                        {
                            _userCacheByEmailAddress.Add(email, user);
                        }
                    }
                }

                _userCacheFetched = true;
            }
        }

        /// <summary>
        /// GetClient is inside the try here, so a missing connection or any request failure returns
        /// null; results are not cached.
        /// </summary>
        public async Task<KpiDataSet> GetDataSetByKpi(long kpi)
        {
            try
            {
                var client = await this.GetClient();
                return await client.GetDataSetByKpiAsync(kpi, _token.Token);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<PdpPolicy>> GetPdpPolicy(string dataSetId, bool includeOpenPolicy = false)
        {
            try
            {
                var client = await this.GetClient();
                var policies = await client.GetPdpPoliciesAsync(dataSetId, includeOpenPolicy, _token.Token);
                return this.EnsureListExists<PdpPolicy>(policies);
            }
            catch (Exception exception)
            {
                // Access denial is told apart from other errors only by the message text: a
                // message containing both "403" and "Forbidden" gives null, and any other failure
                // gives an empty list.
                if (!String.IsNullOrEmpty(exception.Message) && exception.Message.Contains("403") && exception.Message.Contains("Forbidden"))
                {
                    // We don't have access to this data, but we should fill in the fields with what we know
                    return null;
                }
                else
                {
                    return new List<PdpPolicy>(0);
                }
            }
        }

        public async Task<bool> GetPdpEnabled(string dataSetId)
        {
            try
            {
                var client = await this.GetClient();
                // Any failure, including a missing connection, reads as not enabled; the result is
                // not cached.
                return await client.GetPdpEnabledAsync(dataSetId, _token.Token);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the same instance when it is not null, otherwise a new empty list, so cached
        /// fields are never left null after a fetch.
        /// </summary>
        private List<T> EnsureListExists<T>(List<T> list)
        {
            if(list == null)
            {
                return new List<T>(0);
            }

            return list;
        }

        #endregion
    }
}
