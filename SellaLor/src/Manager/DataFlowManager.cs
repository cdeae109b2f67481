/*
 * Lists data flows with optional paging and sorting. The blocking and default-token wrappers
 * forward to the token overload, which authenticates, builds query parameters from the arguments
 * and sends one GET through the client.
 */
using SellaLor.Model.Auth;
using SellaLor.Model.DataFlow;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading;
using System.Threading.Tasks;


namespace SellaLor.Manager
{
    public class DataFlowManager
    {
        MelletraClient client;

        internal DataFlowManager(MelletraClient client)
        {
            this.client = client;
        }
        /// <summary>
        /// limit and offset default to -1, which the token overload treats as not set.
        /// </summary>
        public async Task<DataFlowCollection> GetDataFlowsAsync(int limit = -1, int offset = -1, string orderBy = null)
        {
            return await GetDataFlowsAsync(new CancellationToken(), limit, offset, orderBy);
        }

        public DataFlowCollection GetDataFlows(int limit = -1, int offset = -1, string orderBy = null)
        {
            return GetDataFlowsAsync(limit, offset, orderBy).Result;
        }

        public async Task<DataFlowCollection> GetDataFlowsAsync(CancellationToken cancelToken, int limit = -1, int offset = -1, string orderBy = null)
        {
            client.RaiseRequestProgress("Requesting DataFlows.");
            await client.EnsureAuthenticatedAsync(cancelToken);

            IDictionary<string, string> queryParams = new Dictionary<string, string>(3);

            // Only non-negative values are sent, so 0 is passed on while -1 is dropped; limit=50
            // with the other defaults sends just limit=50.
            if (limit >= 0)
            {
                queryParams.Add("limit", limit.ToString());
            }
            if (offset >= 0)
            {
                queryParams.Add("offset", offset.ToString());
            }
            if (!string.IsNullOrEmpty(orderBy))
            {
                queryParams.Add("orderBy", orderBy);
            }

            // An empty parameter set is passed as null instead of an empty dictionary.
            var result = await client.GetAsync<DataFlowCollection>(cancelToken,
                "/api/dataprocessing/v2/dataflows",
                queryParams.Count > 0 ? queryParams : null);

            return result;
        }
    }
}
