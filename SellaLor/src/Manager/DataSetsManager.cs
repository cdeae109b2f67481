using SellaLor.Exceptions;
using SellaLor.Model.Data;
using SellaLor.Utils;
using LumenWorks.Framework.IO.Csv;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SellaLor.Manager
{
    /// <summary>
    /// Provides access to Melletra Data access methods. DataSets are datasets in Melletra's
    /// parlance. This class provides methods to create, modify and publish data to Melletra
    /// DataSets. It also provides convenience methods to retrieve DataSet definitions,
    /// account information, data upload history, and meta-data.
    /// </summary>
    public class DataSetsManager
    {
        /// <summary>
        /// The MelletraClient instance that the manager will call into to use services
        /// in order to fulfill the manager's task.
        /// </summary>
        private MelletraClient client;

        /// <summary>
        /// The currently configured maximum retries that the client will attempt to
        /// re-upload an uploaded data part in the event that the initial attempt was
        /// not successful.
        /// </summary>
        public int MaximumRetries { get; set; }

        /// <summary>
        /// The currently configured maximum number of simultaneous part data upload
        /// requests that the client will internally enqueue.
        /// </summary>
        public int MaximumSimultaneousUploads { get; set; }

        /// <summary>
        /// The indexing event handler.
        /// </summary>
        private IndexingEventHandler onIndexing;

        /// <summary>
        /// The indexing event.
        /// </summary>
        public event IndexingEventHandler Indexing
        {
            add { onIndexing += value; }
            remove { onIndexing -= value; }
        }

        /// <summary>
        /// The indexed event handler.
        /// </summary>
        private IndexedEventHandler onIndexed;

        /// <summary>
        /// The indexed event.
        /// </summary>
        public event IndexedEventHandler Indexed
        {
            add { onIndexed += value; }
            remove { onIndexed -= value; }
        }

        /// <summary>
        /// The partUploaded event handler.
        /// </summary>
        private PartUploadedEventHandler onPartUploaded;

        /// <summary>
        /// The part upload event.
        /// </summary>
        public event PartUploadedEventHandler PartUploaded
        {
            add { onPartUploaded += value; }
            remove { onPartUploaded -= value; }
        }

        /// <summary>
        /// The uploading event handler.
        /// </summary>
        private UploadingEventHandler onUploading;

        /// <summary>
        /// The uploading event.
        /// </summary>
        public event UploadingEventHandler Uploading
        {
            add { onUploading += value; }
            remove { onUploading -= value; }
        }

        /// <summary>
        /// The uploaded event handler.
        /// </summary>
        private UploadedEventHandler onUploaded;

        /// <summary>
        /// Get or set indicator if user wants to wait for MelletraClient to index
        /// uploaded data files in Melletra's DataSet. If set to 'true', after the all files
        /// are successfully uploaded, the call to CompleteMultiPartUpload method (which
        /// indicates to Melletra the upload is finished) will block/wait until Melletra has
        /// finished indexing/analyzing all uploaded data.
        /// </summary>
        public bool WaitForIndexing { get; set; }

        /// <summary>
        /// The uploaded event.
        /// </summary>
        public event UploadedEventHandler Uploaded
        {
            add { onUploaded += value; }
            remove { onUploaded -= value; }
        }

        /// <summary>
        /// Create a DataSetsManager instance that uses the given MelletraClient to make
        /// calls to Melletra web services.
        /// </summary>
        /// <param name="client">The MelletraClient that will be used by this manager for communication 
        /// with Melletra.</param>
        internal DataSetsManager(MelletraClient client)
        {
            this.client = client;
            // The defaults are 10 upload attempts per part, 20 parts in flight at once, and
            // waiting for indexing after the commit.
            this.MaximumRetries = 10;
            this.MaximumSimultaneousUploads = 20;
            this.WaitForIndexing = true;
        }

        /// <summary>
        /// Create a new Melletra Data Set. This creates the Melletra Data Set definition and schema
        /// but will not actually move any data to Melletra.
        /// </summary>
        public async Task<string> CreateAsync(string name, string type, string description, Schema schema)
        {
            return await CreateAsync(new CancellationToken(), name, type, description, schema);
        }

        /// <summary>
        /// Create a new Melletra Data Set. This creates the Melletra Data Set definition and schema
        /// but will not actually move any data to Melletra.
        /// </summary>
        /// <param name="name">The name of the dataset.</param>
        /// <param name="type">A type descriptor that further defines the type of data content.</param>
        /// <param name="description">A description of the dataset.</param>
        /// <param name="schema">A Schema instance that defines the column names and data types.</param>
        /// <returns>The ID assigned by Melletra for the DataSet.</returns>
        public string Create(string name, string type, string description, Schema schema)
        {
            // .Result blocks the calling thread, and any failure surfaces wrapped in an
            // AggregateException.
            return CreateAsync(new CancellationToken(), name, type, description, schema).Result;
        }

        /// <summary>
        /// Create a new Melletra Data Set. This creates the Melletra Data Set definition and schema
        /// but will not actually move any data to Melletra.
        /// </summary>
        public async Task<string> CreateAsync(CancellationToken cancelToken, string name, string type, string description, Schema schema)
        {
            // Only name is checked. schema must be non-null, because DecorateSchema is called on
            // it before the request is sent.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            client.RaiseRequestProgress("Creating Melletra DataSet '{0}' of type '{1}'.", name, type);

            // define the DataSet creation request.
            await client.EnsureAuthenticatedAsync(cancelToken);
            // The schema is decorated before it is sent in the request body, and UpdateSchemaAsync
            // does the same before posting.
            schema.DecorateSchema();
            DatasourceCreateResponse response = await client.PostAsync<DatasourceCreateResponse>(cancelToken, "/api/data/v2/datasources", new DatasourceCreateRequest() { Name = name, Type = type, Description = description, Schema = schema }, null, false);

            // return the created DataSet identifier
            return response.Datasource.Id;
        }

        /// <summary>
        /// Delete an existing Melletra DataSet. This will completely remove the DataSet,
        /// including its data and all DataSet Views.
        /// </summary>
        public async Task DeleteAsync(string dataSetId)
        {
            await DeleteAsync(new CancellationToken(), dataSetId);
        }

        /// <summary>
        /// Delete an existing Melletra DataSet. This will completely remove the DataSet,
        /// including its data and all DataSet Views.
        /// </summary>
        public void Delete(string dataSetId)
        {
            // Wait() blocks the calling thread, and any failure surfaces wrapped in an
            // AggregateException.
            DeleteAsync(new CancellationToken(), dataSetId).Wait();
        }

        /// <summary>
        /// Delete an existing Melletra DataSet. This will completely remove the DataSet,
        /// including its data and all DataSet Views.
        /// </summary>
        public async Task DeleteAsync(CancellationToken cancelToken, string dataSetId)
        {
            if (string.IsNullOrEmpty(dataSetId)) throw new ArgumentNullException("dataSetId");

            client.RaiseRequestProgress("Deleting Melletra DataSet '{0}'.", dataSetId);
            // HARD is sent as the delete method for every call, and no other method is offered
            // here.
            IDictionary<string, string> parameters = new Dictionary<string, string>
                    {
                        {"deleteMethod", "HARD"}
                    };
            // so the delete request to Melletra and wait for the response.
            await client.EnsureAuthenticatedAsync(cancelToken);
            await client.DeleteAsync(
                cancelToken,
                string.Format("/api/data/v3/datasources/{0}", dataSetId),
                parameters,
                false
            );
        }

        /// <summary>
        /// Update an existing Melletra DataSet properties. This will update the DataSet name and description.
        /// </summary>
        public async Task UpdateDataSetDefinitionAsync(string dataSetId, DataSetUpdateProperties updatedProperties)
        {
            await UpdateDataSetDefinitionAsync(new CancellationToken(), dataSetId, updatedProperties);
        }

        /// <summary>
        /// Update an existing Melletra DataSet properties. This will update the DataSet name and description.
        /// </summary>
        public void UpdateDataSetDefinition(string dataSetId, DataSetUpdateProperties updatedProperties)
        {
            UpdateDataSetDefinitionAsync(new CancellationToken(), dataSetId, updatedProperties).Wait();
        }

        /// <summary>
        /// Update an existing Melletra DataSet properties. This will update the DataSet name and description.
        /// </summary>
        public async Task UpdateDataSetDefinitionAsync(CancellationToken cancellationToken, string dataSetId, DataSetUpdateProperties updatedProperties)
        {
            if (string.IsNullOrEmpty(dataSetId)) throw new ArgumentNullException("dataSetId cannot be null");

            await client.EnsureAuthenticatedAsync(cancellationToken);
            await client.PutAsync(cancellationToken, string.Format("/api/data/v3/datasources/{0}/properties", dataSetId), updatedProperties, false);
        }

        /// <summary>
        /// Returns a list of all DataSets. This method does not return DataSet
        /// schema Details and is a bit faster than fetching the complete DataSet
        /// Details.
        /// </summary>
        public async Task<List<Datasource>> GetAsync(string ownerId = null, string nameLike = null)
        {
            return await GetAsync(new CancellationToken(), ownerId, nameLike);
        }

        /// <summary>
        /// Returns a list of all DataSets. This method does not return DataSet
        /// schema Details and is a bit faster than fetching the complete DataSet
        /// Details.
        /// </summary>
        public List<Datasource> Get(string ownerId = null, string nameLike = null)
        {
            return GetAsync(new CancellationToken(), ownerId, nameLike).Result;
        }

        /// <summary>
        /// Returns a list of all DataSets. This method does not return DataSet
        /// schema Details and is a bit faster than fetching the complete DataSet
        /// Details.
        /// </summary>
        public async Task<List<Datasource>> GetAsync(CancellationToken cancelToken, string ownerId = null, string nameLike = null)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSets collection.");
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            // The page size is fixed at 50. A page with fewer than 50 items ends the loop.
            parameters.Add("limit", InternalConstants.DatasourcesEndpointBatchSize.ToString());
            if (!string.IsNullOrEmpty(ownerId)) parameters.Add("ownerId", ownerId);
            if (!string.IsNullOrEmpty(nameLike)) parameters.Add("nameLike", nameLike);

            await client.EnsureAuthenticatedAsync(cancelToken);
            long offset = 0;
            List<Datasource> resultList = new List<Datasource>();
            long returned;
            do
            {
                // The same dictionary is reused for every page, so only the offset changes between
                // requests.
                parameters["offset"] = offset.ToString();
                DatasourceCollection response = await client.GetAsync<DatasourceCollection>(cancelToken, "/api/data/v3/datasources", parameters, false);
                resultList.AddRange(response.DataSources);

                // ensure that there aren't any duplicates
                foreach (Datasource ds in response.DataSources)
                {
                    if (!resultList.Contains(ds))
                    {
                        resultList.Add(ds);
                    }
                }

                returned = response.DataSources.Count;
                // The offset advances by the number of items actually returned. For example, 120
                // datasets take pages of 50, 50 and 20, which is three requests. Exactly 100
                // datasets take a third request that returns 0 items.
                offset = offset + returned;

                // Cancellation is checked between pages, so a request already in progress finishes
                // first.
                cancelToken.ThrowIfCancellationRequested();
            }
            while (returned >= InternalConstants.DatasourcesEndpointBatchSize);

            return resultList;
        }

        /// <summary>
        /// Returns a list of all DataSets. This method does not return DataSet
        /// schema Details and is a bit faster than fetching the complete DataSet
        /// Details.
        /// </summary>
        public async Task<DatasourceCollection> GetDataSetCollectionAsync(long limit, long offset, string dataSetType = null, string ownerId = null, string nameLike = null)
        {
            return await GetDataSetCollectionAsync(new CancellationToken(), limit, offset, dataSetType, ownerId, nameLike);
        }

        /// <summary>
        /// Returns a list of all DataSets. This method does not return DataSet
        /// schema Details and is a bit faster than fetching the complete DataSet
        /// Details.
        /// </summary>
        public DatasourceCollection GetDataSetCollection(long limit, long offset, string dataSetType = null, string ownerId = null, string nameLike = null)
        {
            return GetDataSetCollectionAsync(new CancellationToken(), limit, offset, dataSetType, ownerId, nameLike).Result;
        }

        /// <summary>
        /// Returns a list of all DataSets. This method does not return DataSet
        /// schema Details and is a bit faster than fetching the complete DataSet
        /// Details.
        /// </summary>
        public async Task<DatasourceCollection> GetDataSetCollectionAsync(CancellationToken cancelToken, long limit, long offset, string dataSetType = null, string ownerId = null, string nameLike = null)
        {
            // The limit is capped at 50, so 200 becomes 50. Values of 50 or less pass through
            // unchanged.
            limit = limit > InternalConstants.DatasourcesEndpointBatchSize ? InternalConstants.DatasourcesEndpointBatchSize : limit;

            client.RaiseRequestProgress("Requesting Melletra DataSet collection, Limit: {0}, Offset: {1}.", limit, offset);
            IDictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("limit", limit.ToString());
            parameters.Add("offset", offset.ToString());
            parameters.Add("displayType", dataSetType);
            parameters.Add("ownerId", ownerId);
            parameters.Add("nameLike", nameLike);
            // Results are always ordered by name, so consecutive offsets page through a stable
            // order.
            parameters.Add("orderBy", "name");

            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.GetAsync<DatasourceCollection>(cancelToken, "/api/data/v3/datasources", parameters, false);
        }

        /// <summary>
        /// Get a Datasource (Description object) that has details about a DataSet in Melletra.
        /// This is used by the new Jupiter UI.
        /// </summary>
        public async Task<Datasource> GetAsync(string dataSetId)
        {
            return await GetAsync(new CancellationToken(), dataSetId);
        }

        /// <summary>
        /// Get a Datasource (Description object) that has details about a DataSet in Melletra.
        /// This is used by the new Jupiter UI.
        /// </summary>
        public Datasource Get(string dataSetId)
        {
            return GetAsync(new CancellationToken(), dataSetId).Result;
        }

        /// <summary>
        /// Get a Datasource (Description object) that has details about a DataSet in Melletra.
        /// This is used by the new Jupiter UI.
        /// </summary>
        public async Task<Datasource> GetAsync(CancellationToken cancelToken, string dataSetId)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet.");
            await client.EnsureAuthenticatedAsync(cancelToken);

            DatasourceGetResponse dataSetDetails = await client.GetAsync<DatasourceGetResponse>(cancelToken, string.Format("/api/data/v2/datasources/{0}", dataSetId), null, false);

            // wrap the data source get response data points up into a new
            // datasource instance that will be returned.
            return new Datasource()
            {
                Id = dataSetDetails.Datasource.Id,
                Name = dataSetDetails.Datasource.Name,
                DisplayType = dataSetDetails.Datasource.DisplayType,
                Type = dataSetDetails.Datasource.Type,
                Description = dataSetDetails.Datasource.Description,
                Owner = new Datasource.OwnerDetail() { Id = dataSetDetails.Datasource.OwnerId },
                RowCount = string.IsNullOrEmpty(dataSetDetails.MetaData.dataSourceStatus.rowCount) ? 0L : long.Parse(dataSetDetails.MetaData.dataSourceStatus.rowCount),
                CreatedDateTimeUtc = dataSetDetails.Datasource.CreatedDateTimeUtc,
                LastTouchedUnixTimestampExtendedUtc = dataSetDetails.Datasource.LastTouchedUnixTimestampExtendedUtc,
                LastUpdatedUnixTimestampExtendedUtc = dataSetDetails.Datasource.LastUpdatedUnixTimestampExtendedUtc,
            };
        }

        /// <summary>
        /// Get a Datasource (Description object) that has details about a DataSet in Melletra.
        /// This is used by the new Jupiter UI.
        /// </summary>
        public async Task<DatasourceV3> GetV3Async(string dataSetId)
        {
            return await GetV3Async(new CancellationToken(), dataSetId);
        }

        /// <summary>
        /// Get a Datasource (Description object) that has details about a DataSet in Melletra.
        /// This is used by the new Jupiter UI.
        /// </summary>
        public DatasourceV3 GetV3(string dataSetId)
        {
            return GetV3Async(new CancellationToken(), dataSetId).Result;
        }

        /// <summary>
        /// Get a Datasource (Description object) that has details about a DataSet in Melletra.
        /// This is used by the new Jupiter UI.
        /// </summary>
        public async Task<DatasourceV3> GetV3Async(CancellationToken cancelToken, string dataSetId)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet.");
            await client.EnsureAuthenticatedAsync(cancelToken);

            return await client.GetAsync<DatasourceV3>(cancelToken, string.Format("/api/data/v3/datasources/{0}", dataSetId), null, false);
        }

        /// <summary>
        /// Get a KpiDataSet (MetaData object, NOT Description object) that has details about
        /// a DataSet in Melletra. This is used by the new Jupiter UI.
        /// </summary>
        public async Task<KpiDataSet> GetAsync(long kpi)
        {
            return await GetByKpiAsync(new CancellationToken(), kpi);
        }

        /// <summary>
        /// Get a KpiDataSet (MetaData object, NOT Description object) that has details
        /// about a DataSet in Melletra. This is used by the new Jupiter UI.
        /// </summary>
        public KpiDataSet Get(long kpi)
        {
            return GetByKpiAsync(new CancellationToken(), kpi).Result;
        }

        /// <summary>
        /// Get a KpiDataSet (MetaData object, NOT Description object) that has details about
        /// a DataSet in Melletra. This is used by the new Jupiter UI.
        /// </summary>
        public async Task<KpiDataSet> GetByKpiAsync(CancellationToken cancelToken, long kpi)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.GetAsync<KpiDataSet>(cancelToken, string.Format("/dataaccess/loaddatasourcesummary?kpiId={0}", kpi), null, false);
        }

        /// <summary>
        /// Get an updated at set of Object Level Security Policy for a specific data Set
        /// </summary>
        public async Task<List<PdpPolicy>> GetPdpPoliciesAsync(string dataSetId, bool includeOpenPolicy = false)
        {
            return await GetPdpPoliciesAsync(new CancellationToken(), dataSetId, includeOpenPolicy);
        }

        /// <summary>
        /// Get an updated at set of Object Level Security Policy for a specific data Set
        /// </summary>
        public List<PdpPolicy> GetPdpPolicies(string dataSetId, bool includeOpenPolicy = false)
        {
            return GetPdpPoliciesAsync(new CancellationToken(), dataSetId, includeOpenPolicy).Result;
        }

        /// <summary>
        /// Get an updated at set of Object Level Security Policy for a specific data Set
        /// </summary>
        public async Task<List<PdpPolicy>> GetPdpPoliciesAsync(CancellationToken cancelToken, string dataSetId, bool includeOpenPolicy = false)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet PDP Policies.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            string query = string.Format("/api/query/v1/data-control/{0}/filter-groups?options=load_associations,load_filters", dataSetId);
            if (includeOpenPolicy)
            {
                // include_open_policy is appended with a comma to the same options value, giving
                // options=load_associations,load_filters,include_open_policy.
                query = string.Format("{0},include_open_policy", query);
            }

            return await client.GetAsync<List<PdpPolicy>>(cancelToken, query, null, false);
        }

        /// <summary>
        /// v1/data-control/{dataSourceId} returns true or false
        /// PDP has to be turned before Policies could be created
        /// </summary>
        public async Task<bool> GetPdpEnabledAsync(string dataSetId)
        {
            return await GetPdpEnabledAsync(new CancellationToken(), dataSetId);
        }

        /// <summary>
        /// v1/data-control/{dataSourceId} returns true or false
        /// PDP has to be turned before Policies could be created
        /// </summary>
        public bool GetPdpEnabled(string dataSetId)
        {
            return GetPdpEnabledAsync(new CancellationToken(), dataSetId).Result;
        }

        /// <summary>
        /// v1/data-control/{dataSourceId} returns true or false
        /// PDP has to be turned before Policies could be created
        /// </summary>
        public async Task<bool> GetPdpEnabledAsync(CancellationToken cancelToken, string dataSetId)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet PDP Policies.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            string query = string.Format("/api/query/v1/data-control/{0}", dataSetId);
            Enabled result = await client.GetAsync<Enabled>(cancelToken, query, null, false);

            // A null response is reported as PDP disabled rather than raised as an error.
            if (result == null)
            {
                return false;
            }

            return result.IsEnabled;
        }

        /// <summary>
        /// Create a PDP policy on a DataSet.
        /// </summary>
        public async Task CreatePdpPolicyAsync(string dataSetId, PdpPolicy pdp)
        {
            await CreatePdpPolicyAsync(new CancellationToken(), dataSetId, pdp);
        }

        /// <summary>
        /// Create a PDP policy on a DataSet.
        /// </summary>
        public void CreatePdpPolicy(string dataSetId, PdpPolicy pdp)
        {
            CreatePdpPolicyAsync(new CancellationToken(), dataSetId, pdp).Wait();
        }

        /// <summary>
        /// Create a PDP policy on a DataSet.
        /// </summary>
        public async Task CreatePdpPolicyAsync(CancellationToken cancelToken, string dataSetId, PdpPolicy pdp)
        {
            client.RaiseRequestProgress("Create PDP Policy.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            await client.PostAsync(cancelToken, string.Format("/api/query/v1/data-control/{0}/filter-groups", dataSetId), pdp, false);
        }

        /// <summary>
        /// Update a PDP policy on a DataSet.
        /// </summary>
        public async Task UpdatePdpPolicyAsync(string dataSetId, int policyId, PdpPolicy pdp)
        {
            await UpdatePdpPolicyAsync(new CancellationToken(), dataSetId, policyId, pdp);
        }

        /// <summary>
        /// Update a PDP policy on a DataSet.
        /// </summary>
        public void UpdatePdpPolicy(string dataSetId, int policyId, PdpPolicy pdp)
        {
            UpdatePdpPolicyAsync(new CancellationToken(), dataSetId, policyId, pdp).Wait();
        }

        /// <summary>
        /// Update a PDP policy on a DataSet.
        /// </summary>
        public async Task UpdatePdpPolicyAsync(CancellationToken cancelToken, string dataSetId, int policyId, PdpPolicy pdp)
        {
            client.RaiseRequestProgress("Update PDP Policy.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            await client.PutAsync(cancelToken, string.Format("/api/query/v1/data-control/{0}/filter-groups/{1}", dataSetId, policyId), pdp, false);
        }

        /// <summary>
        /// Get the default (open, "All Rows") PDP policy of a DataSet.
        /// </summary>
        public PdpPolicy GetDefaultPdpPolicy(string dataSetId)
        {
            return GetDefaultPdpPolicyAsync(new CancellationToken(), dataSetId).Result;
        }

        /// <summary>
        /// Get the default (open, "All Rows") PDP policy of a DataSet.
        /// </summary>
        public async Task<PdpPolicy> GetDefaultPdpPolicyAsync(CancellationToken token, string dataSetId)
        {
            client.RaiseRequestProgress("Get the default PDP Policy.");
            // The open policy is only returned by the service when include_open_policy is
            // requested, so true is passed here.
            List<PdpPolicy> policies = await GetPdpPoliciesAsync(token, dataSetId, true);
            foreach (PdpPolicy policy in policies)
            {
                // The name and the type must both match, ignoring case. A policy named "All Rows"
                // that is not of type open is skipped.
                if (policy.Name.ToLower().Equals("All Rows".ToLower()) && policy.Type.ToLower().Equals("open"))
                {
                    return policy;
                }
            }

            // No open policy found
            return null;
        }

        /// <summary>
        /// Delete a PDP policy from a Dataset. This will completely remove the PDP policy,
        /// including its groups and memberships.
        /// </summary>
        public async Task DeletePdpPolicyAsync(string dataSetId, string pdpId)
        {
            await DeletePdpPolicyAsync(new CancellationToken(), dataSetId, pdpId);
        }

        /// <summary>
        /// Delete a PDP policy from a Dataset. This will completely remove the PDP policy,
        /// including its groups and memberships.
        /// </summary>
        public void DeletePdpPolicy(string dataSetId, string pdpId)
        {
            DeletePdpPolicyAsync(new CancellationToken(), dataSetId, pdpId).Wait();
        }

        /// <summary>
        /// Delete a PDP policy from a Dataset. This will completely remove the PDP policy,
        /// including its groups and memberships.
        /// </summary>
        public async Task DeletePdpPolicyAsync(CancellationToken cancelToken, string dataSetId, string pdpId)
        {
            if (string.IsNullOrEmpty(dataSetId)) throw new ArgumentNullException("dataSetId");
            if (string.IsNullOrEmpty(pdpId)) throw new ArgumentNullException("pdpId");

            client.RaiseRequestProgress("Deleting PDP policy '{0}' on Melletra DataSet '{1}'.", pdpId, dataSetId);

            // Do the delete request to Melletra and wait for the response.
            await client.EnsureAuthenticatedAsync(cancelToken);
            await client.DeleteAsync(cancelToken, string.Format("/api/query/v1/data-control/{0}/filter-groups/{1}", dataSetId, pdpId), null, false);
        }

        /// <summary>
        /// Returns a list of the connectors (connections) that are supported by Melletra.
        /// </summary>
        public List<ConnectionProvider> GetConnectionProviders()
        {
            return GetConnectionProviders(new CancellationToken()).Result;
        }

        /// <summary>
        /// Returns a list of the connectors (connections) that are supported by Melletra.
        /// </summary>
        public async Task<List<ConnectionProvider>> GetConnectionProviders(CancellationToken cancelToken)
        {
            client.RaiseRequestProgress("Requesting Melletra Account Providers.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.GetAsync<List<ConnectionProvider>>(cancelToken, "/api/data/v2/datasources/providers", null, false);
        }

        /// <summary>
        /// Returns an alpha-sorted names list of the data set owners/responsible users.
        /// </summary>
        public async Task<List<DataSetOwner>> GetDataSetOwnersAsync()
        {
            return await GetDataSetOwnersAsync(new CancellationToken());
        }

        /// <summary>
        /// Returns an alpha-sorted names list of the data set owners/responsible users.
        /// </summary>
        public List<DataSetOwner> GetDataSetOwners()
        {
            return GetDataSetOwnersAsync(new CancellationToken()).Result;
        }

        /// <summary>
        /// Returns an alpha-sorted names list of the data set owners/responsible users.
        /// </summary>
        public async Task<List<DataSetOwner>> GetDataSetOwnersAsync(CancellationToken cancelToken)
        {
            client.RaiseRequestProgress("Requesting all Melletra DataSet Owners.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.GetAsync<List<DataSetOwner>>(cancelToken, "/api/data/v3/datasources/filters/owners", null, false);
        }

        /// <summary>
        /// Returns the name display string (a 'nice' name) for all known data set types. This
        /// method does NOT return the sub-type values.
        /// </summary>
        public async Task<List<DataSetType>> GetDataSetTypesAsync()
        {
            return await GetDataSetTypesAsync(new CancellationToken());
        }

        /// <summary>
        /// Returns the name display string (a 'nice' name) for all known data set types. This
        /// method does NOT return the sub-type values.
        /// </summary>
        public List<DataSetType> GetDataSetTypes()
        {
            return this.GetDataSetTypesAsync(new CancellationToken()).Result;
        }

        /// <summary>
        /// Returns the name display string (a 'nice' name) for all known data set types. This
        /// method does NOT return the sub-type values.
        /// </summary>
        public async Task<List<DataSetType>> GetDataSetTypesAsync(CancellationToken cancelToken)
        {
            client.RaiseRequestProgress("Requesting all Melletra DataSet Types.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.GetAsync<List<DataSetType>>(cancelToken, "/api/data/v3/datasources/filters/displaytypes", null, false);
        }

        /// <summary>
        /// Updates schema for a specific DataSet in Melletra.
        /// </summary>
        public async Task UpdateSchemaAsync(string dataSetId, Schema schema)
        {
            await UpdateSchemaAsync(new CancellationToken(), dataSetId, schema);
        }

        /// <summary>
        /// Updates schema for a specific DataSet in Melletra.
        /// </summary>
        public void UpdateSchema(string dataSetId, Schema schema)
        {
            UpdateSchemaAsync(new CancellationToken(), dataSetId, schema).Wait();
        }

        /// <summary>
        /// Updates schema for a specific DataSet in Melletra.
        /// </summary>
        public async Task UpdateSchemaAsync(CancellationToken cancelToken, string dataSetId, Schema schema)
        {
            client.RaiseRequestProgress("Updating Melletra DataSet Schema.");
            string apiUrl = string.Format("/api/data/v2/datasources/{0}/schemas", dataSetId);
            await client.EnsureAuthenticatedAsync(cancelToken);
            schema.DecorateSchema();
            await client.PostAsync(cancelToken, apiUrl, schema, false);
        }

        /// <summary>
        /// Gets schema for a specific DataSet in Melletra.
        /// </summary>
        public async Task<Schema> GetSchemaAsync(string dataSetId, long schemaVersion = -1)
        {
            return await GetSchemaAsync(new CancellationToken(), dataSetId, schemaVersion);
        }

        /// <summary>
        /// Gets schema for a specific DataSet in Melletra.
        /// </summary>
        public Schema GetSchema(string dataSetId, long schemaVersion = -1)
        {
            return GetSchemaAsync(new CancellationToken(), dataSetId, schemaVersion).Result;
        }

        /// <summary>
        /// Gets schema for a specific DataSet in Melletra.
        /// </summary>
        public async Task<Schema> GetSchemaAsync(CancellationToken cancelToken, string dataSetId, long schemaVersion = -1)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet Schema.");

            string api = string.Format("api/data/v2/datasources/{0}/schemas/{1}",
                dataSetId,
                schemaVersion == -1 ? "latest" : schemaVersion.ToString());

            await client.EnsureAuthenticatedAsync(cancelToken);
            SchemaWrapper schemaWrapper = await client.GetAsync<SchemaWrapper>(cancelToken, api, null, false);
            Schema schema = schemaWrapper.Schema;
            // InitSchema runs only on a schema that was actually returned, and a missing schema
            // comes back as null.
            if (schema != null) schema.InitSchema();

            return schema;
        }

        /// <summary>
        /// Delete all existing data from a DataSet.
        /// </summary>
        public async Task ClearDataSetAsync(string dataSetId)
        {
            await ClearDataSetAsync(new CancellationToken(), dataSetId);
        }

        /// <summary>
        /// Delete all existing data from a DataSet.
        /// </summary>
        public void ClearDataSet(string dataSetId)
        {
            ClearDataSetAsync(new CancellationToken(), dataSetId).Wait();
        }

        /// <summary>
        /// Delete all existing data from a DataSet.
        /// </summary>
        public async Task ClearDataSetAsync(CancellationToken cancelToken, string dataSetId)
        {
            client.RaiseRequestProgress("Clearing Melletra DataSet.");
            string api = string.Format("api/data/v2/datasources/{0}/dataversions?norows=true", dataSetId);
            await client.EnsureAuthenticatedAsync(cancelToken);
            await client.PostAsync(cancelToken, api, null, false);
        }

        /// <summary>
        /// Download a DataSet from Melletra as an actual file object.
        /// If the replaceNulls parameter is set to true then the downloaded file will be modified by replacing the
        /// literal representation of a "null" value which is "\N" inside the CSV and replacing all instances with
        /// a truly empty field. This is to make it easier to further process the file, since some systems/programs
        /// will interpret the "\N" value literally in subsequent operations.
        /// </summary>
        public async Task<FileInfo> DownloadDataSetAsFileAsync(string dataSetId)
        {
            return await DownloadDataSetAsFileAsync(new CancellationToken(), dataSetId, false, -1);
        }

        /// <summary>
        /// Download a DataSet from Melletra as an actual file object.
        /// If the replaceNulls parameter is set to true then the downloaded file will be modified by replacing the
        /// literal representation of a "null" value which is "\N" inside the CSV and replacing all instances with
        /// a truly empty field. This is to make it easier to further process the file, since some systems/programs
        /// will interpret the "\N" value literally in subsequent operations.
        /// </summary>
        public FileInfo DownloadDataSetAsFile(string dataSetId, bool replaceNulls = false, long dataVersion = -1)
        {
            return DownloadDataSetAsFileAsync(new CancellationToken(), dataSetId, replaceNulls, dataVersion).Result;
        }

        /// <summary>
        /// Download a DataSet from Melletra as an actual file object.
        /// If the replaceNulls parameter is set to true then the downloaded file will be modified by replacing the
        /// literal representation of a "null" value which is "\N" inside the CSV and replacing all instances with
        /// a truly empty field. This is to make it easier to further process the file, since some systems/programs
        /// will interpret the "\N" value literally in subsequent operations.
        /// </summary>
        public async Task<FileInfo> DownloadDataSetAsFileAsync(CancellationToken cancelToken, string dataSetId, bool replaceNulls = false, long dataVersion = -1)
        {
            return await DownloadDataSetAsFileAsync(cancelToken, dataSetId, null, replaceNulls, dataVersion);
        }

        /// <summary>
        /// Download a DataSet from Melletra as an actual file object.
        /// If the replaceNulls parameter is set to true then the downloaded file will be modified by replacing the
        /// literal representation of a "null" value which is "\N" inside the CSV and replacing all instances with
        /// a truly empty field. This is to make it easier to further process the file, since some systems/programs
        /// will interpret the "\N" value literally in subsequent operations.
        /// </summary>
        public async Task<FileInfo> DownloadDataSetAsFileAsync(CancellationToken cancelToken, string dataSetId, string query, bool replaceNulls = false, long dataVersion = -1)
        {
            client.RaiseRequestProgress("Downloading Melletra DataSet.");

            // determine the appropriate URL to use
            string downloadUrl = dataVersion == -1
                        ? string.Format("/api/query/v1/execute/export/{0}", dataSetId)
                        : string.Format("/api/data/v2/datasources/{0}/dataversions/{1}", dataSetId, dataVersion);

            await client.EnsureAuthenticatedAsync(cancelToken);
            FileInfo result = await client.GetFileAsync(cancelToken, downloadUrl, new MediaTypeWithQualityHeaderValue("*/*"),
                new Dictionary<string, string>() { { "accept", "text/csv" }, { "includeHeader", "true" } }, query);

            // Without replaceNulls the downloaded file is returned as it is, including "\N"
            // markers.
            if (!replaceNulls) return result;

            // read from source file (which may have replaced nulls) and write to destination temp file
            string newFilePath = Path.GetTempFileName();
            using (CsvWriter writer = new CsvWriter(newFilePath, false, Encoding.UTF8))
            using (CsvReader reader = new CsvReader(new StreamReader(result.FullName), false, ','))
            {
                // A short row has its missing trailing fields filled with null, which the writer
                // then emits as empty fields.
                reader.MissingFieldAction = MissingFieldAction.ReplaceByNull;

                // FieldCount is taken once, so every row is written with the column count of the
                // first row.
                string[] fields = new string[reader.FieldCount];
                while (reader.ReadNextRecord())
                {
                    reader.CopyCurrentRecordTo(fields);
                    for (int i = 0; i < fields.Length; i++)
                    {
                        if (fields[i] != null)
                        {
                            // Both the single and the escaped form of the null marker are cleared.
                            // Any other value, including an empty string, is kept.
                            if (fields[i].Equals(@"\N") || fields[i].Equals(@"\\N"))
                            {
                                fields[i] = null;
                            }
                        }
                    }
                    writer.WriteRecord(fields);
                }
            }

            // cleanup the old source file.
            result.Delete();

            // return the cleaned up file to the user.
            return new FileInfo(newFilePath);
        }

        /// <summary>
        /// Set the data set owner for the specific data set by ID.
        /// </summary>
        public async Task SetDataSetOwnerAsync(String dataSetId, long ownerId)
        {
            await SetDataSetOwnerAsync(new CancellationToken(), dataSetId, ownerId);
        }

        /// <summary>
        /// Set the data set owner for the specific data set by ID.
        /// </summary>
        public void SetDataSetOwner(string dataSetId, long ownerId)
        {
            SetDataSetOwnerAsync(new CancellationToken(), dataSetId, ownerId).Wait();
        }

        /// <summary>
        /// Update the ownership of multiple datasets to a specific user.
        /// </summary>
        public async Task SetDataSetOwnerAsync(List<string> dataSetIds, long ownerId)
        {
            // Owners are set one dataset at a time. A failure stops the loop, and datasets already
            // updated keep their new owner.
            foreach (String dataSetId in dataSetIds)
            {
                await SetDataSetOwnerAsync(new CancellationToken(), dataSetId, ownerId);
            }
        }

        /// <summary>
        /// Set the data set owner for the specific data set by ID.
        /// </summary>
        public async Task SetDataSetOwnerAsync(CancellationToken cancelToken, string dataSetId, long ownerId)
        {
            string apiUrl = string.Format("/api/data/v2/datasources/{0}/responsibleUsers", dataSetId);
            await client.EnsureAuthenticatedAsync(cancelToken);
            await client.PutAsync(cancelToken, apiUrl, new DataSetResponsibleUser() { ResponsibleUserId = ownerId }, false);
        }

        /// <summary>
        /// Get the data set history for a specific data set.
        /// </summary>
        public async Task<List<DatasourceVersion>> GetHistoryAsync(String dataSetId)
        {
            return await GetHistoryAsync(new CancellationToken(), dataSetId);
        }

        /// <summary>
        /// Get the data set history for a specific data set.
        /// </summary>
        public List<DatasourceVersion> GetHistory(string dataSetId)
        {
            return GetHistoryAsync(new CancellationToken(), dataSetId).Result;
        }

        /// <summary>
        /// Get the data set history for a specific data set.
        /// </summary>
        public async Task<List<DatasourceVersion>> GetHistoryAsync(CancellationToken cancelToken, string dataSetId)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet version history.");
            string api = string.Format("/api/data/v3/datasources/{0}/dataversions/details", dataSetId);
            // limitToIndexed is sent as false, so versions that have not been indexed yet are also
            // asked for.
            IDictionary<string, string> parameters = new Dictionary<string, string>() { { "limitToIndexed", "false" } };

            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.GetAsync<List<DatasourceVersion>>(cancelToken, api, parameters, false);
        }

        /// <summary>
        /// Returns status information for a specific uploaded data version.
        /// </summary>
        public async Task<DataVersionStatus> GetDataVersionStatusAsync(String dataSetId, long dataVersion)
        {
            return await GetDataVersionStatusAsync(new CancellationToken(), dataSetId, dataVersion);
        }

        /// <summary>
        /// Returns status information for a specific uploaded data version.
        /// </summary>
        public DataVersionStatus GetDataVersionStatus(String dataSetId, long dataVersion)
        {
            return GetDataVersionStatusAsync(new CancellationToken(), dataSetId, dataVersion).Result;
        }

        /// <summary>
        /// Returns status information for a specific uploaded data version.
        /// </summary>
        public async Task<DataVersionStatus> GetDataVersionStatusAsync(CancellationToken cancelToken, String dataSetId, long dataVersion)
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet version status.");
            string api = string.Format("api/data/v2/datasources/{0}/dataversionstatuses/{1}", dataSetId, dataVersion);

            await client.EnsureAuthenticatedAsync(cancelToken);
            var result = await client.GetAsync<DataVersionStatusWrapper>(cancelToken, api, null, false);
            return result.Status;
        }

        /// <summary>
        /// Returns the stats for last n days. You can determine average runtime, average data
        /// output, min-max etc.
        /// </summary>
        public async Task<DataSetHistorySummary> GetDataSetHistorySummaryAsync(String dataSetId, int days = 180, string timeZone = "America/New_York")
        {
            return await GetDataSetHistorySummaryAsync(new CancellationToken(), dataSetId, days, timeZone);
        }

        /// <summary>
        /// Returns the stats for last n days. You can determine average runtime, average data
        /// output, min-max etc.
        /// </summary>
        public DataSetHistorySummary GetDataSetHistorySummary(string dataSetId, int days = 180, string timeZone = "America/New_York")
        {
            return GetDataSetHistorySummaryAsync(new CancellationToken(), dataSetId, days, timeZone).Result;
        }

        /// <summary>
        /// Returns the stats for last n days. You can determine average runtime, average data
        /// output, min-max etc.
        /// </summary>
        public async Task<DataSetHistorySummary> GetDataSetHistorySummaryAsync(CancellationToken cancelToken, String dataSetId, int days = 180, string timeZone = "America/New_York")
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet history.");
            // days and timeZone are placed into the query string without encoding. The default
            // covers 180 days in the America/New_York zone.
            string api = string.Format("api/data/v1/onboard/imports/history/summary?dataSourceId={0}&days={1}&tz={2}", dataSetId, days, timeZone);

            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.GetAsync<DataSetHistorySummary>(cancelToken, api, null, false);
        }

        /// <summary>
        /// Returns the import history entries of a DataSet, up to the given limit.
        /// </summary>
        public async Task<List<DataSetHistory>> GetDataSetHistoryAsync(String dataSetId, int limit = 100, string timeZone = "America/New_York")
        {
            return await GetDataSetHistoryAsync(new CancellationToken(), dataSetId, limit, timeZone);
        }

        /// <summary>
        /// Returns the import history entries of a DataSet, up to the given limit.
        /// </summary>
        public List<DataSetHistory> GetDataSetHistory(String dataSetId, int limit = 100, string timeZone = "America/New_York")
        {
            return GetDataSetHistoryAsync(new CancellationToken(), dataSetId, limit, timeZone).Result;
        }

        /// <summary>
        /// Returns the import history entries of a DataSet, up to the given limit.
        /// </summary>
        public async Task<List<DataSetHistory>> GetDataSetHistoryAsync(CancellationToken cancelToken, String dataSetId, int limit = 100, string timeZone = "America/New_York")
        {
            client.RaiseRequestProgress("Requesting Melletra DataSet history.");
            string api = string.Format("api/data/v2/onboard/imports/history?dataSourceId={0}&limit={1}&tz={2}", dataSetId, limit, timeZone);

            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.GetAsync<List<DataSetHistory>>(cancelToken, api, null, false);
        }

        /// <summary>
        /// Executes a SQL query against a Melletra DataSet.
        /// </summary>
        public async Task<DataQueryResponse> QueryDataSetAsync(String dataSetId, DataQueryRequest queryRequest)
        {
            return await QueryDataSetAsync(new CancellationToken(), dataSetId, queryRequest);
        }

        /// <summary>
        /// Executes a SQL query against a Melletra DataSet.
        /// </summary>
        public DataQueryResponse QueryDataSet(String dataSetId, DataQueryRequest queryRequest)
        {
            return QueryDataSetAsync(new CancellationToken(), dataSetId, queryRequest).Result;
        }

        /// <summary>
        /// Executes a SQL query against a Melletra DataSet.
        /// </summary>
        public async Task<DataQueryResponse> QueryDataSetAsync(CancellationToken cancelToken, String dataSetId, DataQueryRequest queryRequest)
        {
            client.RaiseRequestProgress("Querying Melletra DataSet.");

            // The query is serialized to a JSON string and carried inside the wrapper as a string
            // field, not as a nested object.
            string serializedQueryRequest = JsonConvert.SerializeObject(queryRequest);

            var queryWrapper = new DataQueryRequestWrapper(queryRequest.Calendar)
            {
                DataQuery = serializedQueryRequest,
                formulas = new DataQueryRequestWrapper.formulaWrapper(queryRequest.formulas)
            };
            string api = string.Format("api/data/v2/datasources/{0}/data", dataSetId);

            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.PostAsync<DataQueryResponse>(cancelToken, api, queryWrapper, null, false);
        }

        /// <summary>
        /// Executes a SQL query against a Melletra DataSet via a sumo card cardid.
        /// </summary>
        public async Task<DataQueryResponse> QuerySumoTableAsync(String cardId, DataQueryRequest queryRequest)
        {
            return await QuerySumoTableAsync(new CancellationToken(), cardId, queryRequest);
        }

        /// <summary>
        /// Executes a SQL query against a Melletra DataSet via a sumo card cardid.
        /// </summary>
        public DataQueryResponse QuerySumoTable(String cardId, DataQueryRequest queryRequest)
        {
            return QuerySumoTableAsync(new CancellationToken(), cardId, queryRequest).Result;
        }

        /// <summary>
        /// Executes a SQL query against a Melletra DataSet via a sumo card cardid.
        /// </summary>
        public async Task<DataQueryResponse> QuerySumoTableAsync(CancellationToken cancelToken, String cardId, DataQueryRequest queryRequest)
        {
            client.RaiseRequestProgress("Querying Melletra sumo table.");

            string serializedQueryRequest = JsonConvert.SerializeObject(queryRequest);

            // Unlike QueryDataSetAsync, this wrapper carries no formulas.
            var queryWrapper = new DataQueryRequestWrapper(queryRequest.Calendar)
            {
                DataQuery = serializedQueryRequest
            };

            string api = string.Format("/api/content/v1/cards/{0}/data/sumo", cardId);

            await client.EnsureAuthenticatedAsync(cancelToken);
            return await client.PostAsync<DataQueryResponse>(cancelToken, api, queryWrapper, null, false);
        }

        /// <summary>
        /// Start a DataSet data upload. Both compressed & uncompressed uploads are supported.
        /// If the append option is used, the initiated upload will append the uploaded data
        /// to existing data in the dataset. It is important to note that it is the responsibility
        /// of the user to ensure schema compatibility if using the append option.
        /// </summary>
        internal async Task<Upload> StartMultipartUploadAsync(CancellationToken cancelToken, String dataSetId, bool append = false)
        {
            client.RaiseRequestProgress("Initiating Melletra data upload.");
            await client.EnsureAuthenticatedAsync(cancelToken);

            // "latest" appends to the newest data version and "none" starts fresh. The same flag
            // later picks APPEND or REPLACE at commit.
            InitUploadRequest initRequest = new InitUploadRequest() { AppendId = append ? "latest" : "none" };
            InitUploadResponse response = await client.PostAsync<InitUploadResponse>(cancelToken, string.Format("/api/data/v3/datasources/{0}/uploads", dataSetId), initRequest, null, false);

            // before returning the response, let people know we've instantiated new upload request
            RaiseUploading();

            return new Upload()
            {
                Id = response.UploadId,
                DatasourceId = dataSetId,
                Append = append
            };
        }

        /// <summary>
        /// Complete a multi-part upload of data files to Melletra. If the upload process is aborted, it
        /// is very important that the caller set the sucessful parameter to false so that the upload
        /// is aborted in Melletra. Otherwise, the background processing will fail on the Melletra web servers
        /// which will cause a failure return on future upload calls.
        /// </summary>
        internal async Task CompleteMultipartUploadAsync(CancellationToken cancelToken, Upload upload, bool successful = true)
        {
            client.RaiseRequestProgress("Finalizing Melletra data upload for upload ID '{0}'.", upload.Id);

            await client.EnsureAuthenticatedAsync(cancelToken);
            if (successful)
            {
                // finalize the UploadDataPartRequest before we call the complete command.
                var finalizeRequest = new FinalizeUploadRequest { Action = upload.Append ? "APPEND" : "REPLACE" };
                FinalizeUploadResponse response = await client.PutAsync<FinalizeUploadResponse>(cancelToken, string.Format("/api/data/v3/datasources/{0}/uploads/{1}/commit", upload.DatasourceId, upload.Id), finalizeRequest, true);
                // WaitForIndexingAsync builds its status URL from this key, so indexing can only
                // be awaited after a successful commit.
                upload.IndexingKey = response.Indexing.RequestKey;
                RaiseUploaded();
            }
            else
            {
                // This is the abort path, taken when successful is false. Nothing is committed,
                // and no Uploaded event is raised.
                await client.PutAsync(cancelToken, string.Format("/api/data/v3/datasources/{0}/uploads/{1}/abort", upload.DatasourceId, upload.Id), new AbortUploadRequest(), false);
            }
        }

        /// <summary>
        /// Wait for Melletra to complete indexing of the uploaded data. This model is used when one
        /// wants to upload data to Melletra in multiple chunks, otherwise use the synchronous
        /// alternative.
        /// </summary>
        internal async Task WaitForIndexingAsync(CancellationToken cancelToken, Upload upload)
        {
            // signal that Melletra's indexing has started
            RaiseIndexing();

            // poll Melletra for indexing progress every 5 seconds until indexing is complete.
            IndexStatusResponse status;
            do
            {
                // The first status check happens only after the delay, so waiting always takes at
                // least 5 seconds.
                await Task.Delay(5000);
                string apiUrl = string.Format("/api/data/v3/datasources/{0}/indexes/{1}/statuses", upload.DatasourceId, upload.IndexingKey);
                status = await client.GetAsync<IndexStatusResponse>(cancelToken, apiUrl, null, true);

                if (status != null)
                {
                    client.RaiseRequestProgress("Preparing DataSet. {0}% complete.", status.Progress.Progress);
                }
            }
            // A null response is treated as not finished yet. Any status other than PENDING,
            // PROCESSING or COORDINATING ends the polling.
            while (status == null || string.Equals(status.Progress.Status, "PENDING")
                                || string.Equals(status.Progress.Status, "PROCESSING")
                                || string.Equals(status.Progress.Status, "COORDINATING"));

            // ERROR is the only final status that throws. Any other final status is reported and
            // raises Indexed.
            if (string.Equals(status.Progress.Status, "ERROR"))
            {
                // there was a problem indexing the files on the Melletra servers, so we'll
                // throw an exception informing the user accordingly.
                string error = string.Format("The Melletra server reported an error while performing analysis: '{0}'.", status.Progress.Message);
                client.RaiseRequestProgress(error);
                throw new IndexingFailedException(error);
            }

            // The format {0:##,###} groups thousands, so 1234567 prints as 1,234,567.
            client.RaiseRequestProgress("Finished processing {0:##,###} rows with {1} columns with status '{2}'.",
                            status.Detail.RowCount, status.Detail.ColumnCount, status.Progress.Status);

            // let the world know it's finished.
            RaiseIndexed(status);
        }

        /// <summary>
        /// Upload one or more file system files to a Melletra dataset. This method encapsulates
        /// all steps required to complete an upload (both compressed and uncompressed files
        /// are supported). It will call Start(), UploadParts() and Complete() internally.
        /// </summary>
        public async Task UploadFilesAsync(string dataSetId, IEnumerable<string> files, bool compressed = false, bool append = false)
        {
            await UploadFilesAsync(new CancellationToken(), dataSetId, files, compressed, append);
        }

        /// <summary>
        /// Upload one or more file system files to a Melletra dataset. This method encapsulates
        /// all steps required to complete an upload (both compressed and uncompressed files
        /// are supported). It will call Start(), UploadParts() and Complete() internally.
        /// </summary>
        public void UploadFiles(string dataSetId, IEnumerable<string> files, bool compressed = false, bool append = false)
        {
            UploadFilesAsync(new CancellationToken(), dataSetId, files, compressed, append).Wait();
        }

        /// <summary>
        /// Upload one or more file system files to a Melletra dataset. This method encapsulates
        /// all steps required to complete an upload (both compressed and uncompressed files
        /// are supported). It will call Start(), UploadParts() and Complete() internally.
        /// </summary>
        public async Task UploadFilesAsync(CancellationToken cancelToken, string dataSetId, IEnumerable<string> files, bool compressed = false, bool append = false)
        {
            // The order is fixed: start and send the parts, commit, then wait for indexing. The
            // commit sets upload.IndexingKey, which the indexing poll needs.
            Upload upload = await InitiateUploadFilesAsync(cancelToken, dataSetId, files, compressed, append);
            await CompleteUploadFilesAsync(cancelToken, upload);
            await IndexUploadFilesAsync(cancelToken, upload);
        }

        /// <summary>
        /// Initiate a file upload. This is step 1 of 3 in the upload process.
        /// </summary>
        public async Task<Upload> InitiateUploadFilesAsync(string dataSetId, IEnumerable<string> files, bool compressed = false, bool append = false)
        {
            return await InitiateUploadFilesAsync(new CancellationToken(), dataSetId, files, compressed, append);
        }

        /// <summary>
        /// Initiate a file upload. This is step 1 of 3 in the upload process.
        /// </summary>
        public Upload InitiateUploadFiles(string dataSetId, IEnumerable<string> files, bool compressed = false, bool append = false)
        {
            return InitiateUploadFilesAsync(new CancellationToken(), dataSetId, files, compressed, append).Result;
        }

        /// <summary>
        /// Initiate a file upload. This is step 1 of 3 in the upload process.
        /// </summary>
        public async Task<Upload> InitiateUploadFilesAsync(CancellationToken cancelToken, string dataSetId, IEnumerable<string> files, bool compressed = false, bool append = false)
        {
            // files is enumerated here and again in the loop below, so a lazy sequence must yield
            // the same items both times.
            client.RaiseRequestProgress("Beginning upload of {0} data parts.", files.Count());
            await client.EnsureAuthenticatedAsync(cancelToken);

            Upload upload = await StartMultipartUploadAsync(cancelToken, dataSetId, append);

            // spawn a task for each file that will be uploaded, enabling the use of the async
            // functionality to allow the OS to maximize network bandwidth (e.g. by inserting
            // tasks/files into the outgoing stream) and the remote processing of the entire process
            // in general.
            List<Task> uploadTasks = new List<Task>();
            // Parts are numbered 1, 2, 3 and so on in the order the files enumerate, and that
            // number becomes the last segment of the part URL.
            int filePart = 1; // part 0 is reserved, so the index should start at 1
            // The semaphore caps how many part uploads run at once. With the default of 20, a
            // 50-file upload has at most 20 parts in flight, and the rest wait in WaitAsync.
            SemaphoreSlim uploadSemaphore =
                new SemaphoreSlim(MaximumSimultaneousUploads, MaximumSimultaneousUploads);
            foreach (var uploadFile in files)
            {
                // capture the current part number and increment for the next part
                Task uploadTask = CreateFileUploadTask(cancelToken, uploadSemaphore, dataSetId,
                        compressed, uploadFile, upload, filePart++);
                uploadTasks.Add(uploadTask);
            }

            // as the file upload tasks complete, continue to notify the main thread that the
            // files are uploading as planned and how many are completed yet. Cease notifying
            // the calling thread once all of the tasks have faulted or completed. This will allow
            // the calling thread to continue processing and send the complete status to Melletra for
            // final post-processing.
            double totalPercentComplete = 0;
            // A faulted task counts as completed, so the loop ends once every part has either
            // succeeded or failed. It also stops when cancellation is requested.
            while (uploadTasks.Count(task => task.IsCompleted) < uploadTasks.Count
                && cancelToken.IsCancellationRequested == false)
            {
                // Only parts that succeeded count towards the percentage. For example, 3
                // successful parts out of 8 gives 37.5.
                double currentPercentComplete =
                    (double)uploadTasks.Count(task => task.IsCompleted && !task.IsFaulted) / uploadTasks.Count * 100;

                // to reduce the amount of chatter, only send notifications when the progress increases.
                if (currentPercentComplete > totalPercentComplete)
                {
                    totalPercentComplete = currentPercentComplete;
                    client.RaiseRequestProgress(
                        "Sending data to Melletra. {0}% complete.",
                        totalPercentComplete.ToString("#.##"));
                }

                // just for good measure, allow this thread to snooze a little between checks
                // this eases the CPU impact of this (primarily useless) polling. we're
                // only checking once per second which should keep the vast majority of the
                // sleep cycles alive for other stuff to do.
                await Task.Delay(1000, cancelToken);
            }

            // if there's any task that faulted, tell Melletra to abort the upload
            int errorCount = uploadTasks.Count(task => task.IsFaulted);
            // A faulted part aborts the whole upload on the server before the exception is raised,
            // so no half-filled upload is left to be committed.
            if (errorCount > 0)
            {
                await CompleteMultipartUploadAsync(cancelToken, upload, false);
                throw new InvalidDataException(string.Format("Error sending data to Melletra. {0} data file(s) failed during " +
                    "upload.", errorCount));
            }

            // The returned Upload has not been committed yet. It still has to go through
            // CompleteUploadFilesAsync before indexing can be waited on.
            return upload;
        }

        /// <summary>
        /// Complete an upload. This is step 2 of 3 in the upload process.
        /// </summary>
        public async Task CompleteUploadFilesAsync(Upload upload)
        {
            await CompleteUploadFilesAsync(new CancellationToken(), upload);
        }

        /// <summary>
        /// Complete an upload. This is step 2 of 3 in the upload process.
        /// </summary>
        public void CompleteUploadFiles(Upload upload)
        {
            CompleteUploadFilesAsync(new CancellationToken(), upload).Wait();
        }

        /// <summary>
        /// Complete an upload. This is step 2 of 3 in the upload process.
        /// </summary>
        public async Task CompleteUploadFilesAsync(CancellationToken cancelToken, Upload upload)
        {
            await CompleteMultipartUploadAsync(cancelToken, upload);
        }

        /// <summary>
        /// Complete an upload. This is step 3 of 3 in the upload process.
        /// This step (indexing) can be skipped by not calling it, or by setting WaitForIndexing to false.
        /// </summary>
        public async Task IndexUploadFilesAsync(Upload upload, bool forceIndex = false)
        {
            await IndexUploadFilesAsync(new CancellationToken(), upload, forceIndex);
        }

        /// <summary>
        /// Complete an upload. This is step 3 of 3 in the upload process.
        /// This step (indexing) can be skipped by not calling it, or by setting WaitForIndexing to false.
        /// </summary>
        public void IndexUploadFiles(Upload upload, bool forceIndex = false)
        {
            IndexUploadFilesAsync(new CancellationToken(), upload, forceIndex).Wait();
        }

        /// <summary>
        /// Complete an upload. This is step 3 of 3 in the upload process.
        /// This step (indexing) can be skipped by not calling it, or by setting WaitForIndexing to false.
        /// </summary>
        public async Task IndexUploadFilesAsync(CancellationToken cancelToken, Upload upload, bool forceIndex = false)
        {
            // wait for the indexing to complete.
            if (WaitForIndexing || forceIndex)
            {
                await WaitForIndexingAsync(cancelToken, upload);
            }
        }

        /// <summary>
        /// Create a task that will handle the uploading of the data for the specified file.
        /// </summary>
        /// <param name="uploadFile">the file that data is being uploaded from.</param>
        /// <param name="upload">the Upload instance we're uploading parts for.</param>
        /// <param name="filePartIn">the upload part we're uploading for the specified file.</param>
        private async Task CreateFileUploadTask(CancellationToken cancelToken, SemaphoreSlim uploadSemaphore, string dataSetId, bool compressed, string uploadFile, Upload upload, int filePartIn)
        {
            try
            {
                await uploadSemaphore.WaitAsync(cancelToken);

                long bytesCompressed = 0;
                long bytesUncompressed = 0;

                bool uploadSuccess = false;
                int uploadAttempt = 0;
                // MaximumRetries is the total number of attempts, including the first. With 10 a
                // part is tried at most 10 times, and with 0 or less it is never tried and the
                // part fails at once.
                while (!uploadSuccess && uploadAttempt < MaximumRetries)
                {
                    // we want the file stream to be disposed even if an exception happens
                    // causing file stream disposal to occur before the next loop occurs
                    using (Stream fileStream = new FileStream(uploadFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        bytesUncompressed = fileStream.Length;
                        try
                        {
                            // NOTE: This is a bit inefficient in the sense that any compression (if needed) will take whatever
                            // time it takes, then the upload to Melletra will take whatever time it takes. This could have been 
                            // streamlined to do the compression while streaming the upload.
                            using (Stream uploadStream = CreateUploadStream(compressed, fileStream))
                            {
                                // This is the number of bytes actually sent. For a pass-through
                                // upload it equals the file length.
                                bytesCompressed = uploadStream.Length;
                                // The header always claims gzip encoding, so a file passed with
                                // compressed true must already be gzip data.
                                await client.PutStreamAsync(
                                    cancelToken,
                                    string.Format("/api/data/v3/datasources/{0}/uploads/{1}/parts/{2}", dataSetId, upload.Id, filePartIn),
                                    uploadStream,
                                    new Dictionary<string, string>() { { "Content-Encoding", "gzip" } },
                                    false);
                            }
                            // This is set only after the PUT returns without throwing, so any
                            // exception leaves the part marked as not uploaded.
                            uploadSuccess = true;
                        }
                        catch (HttpRequestException hre)
                        {
                            // Every failed attempt blocks the thread for 10 seconds before the
                            // next one, including after the last attempt.
                            client.RaiseRequestProgress("Server reported error: '{0}' uploading data part {1}. Retrying in 10 seconds.", hre.Message, filePartIn);
                            Thread.Sleep(10000);
                        }
                        catch (Exception ex)
                        {
                            client.RaiseRequestProgress("An error occurred during upload: '{0}' uploading data part {1}. Retrying in 10 seconds.", ex.Message, filePartIn);
                            Thread.Sleep(10000);
                        }
                    }

                    uploadAttempt++;
                }

                if (!uploadSuccess)
                {
                    // if we are unable to successfully upload the data part into Melletra, the entire process will fail.
                    // this faults the task, which the caller counts as a failed part.
                    throw new ArgumentException(string.Format("Unable to upload data part {0} from file '{1}'.", filePartIn, uploadFile));
                }
                // This is raised once per part, and only after a successful attempt, using the
                // sizes from that attempt.
                RaisePartUploaded(bytesCompressed, bytesUncompressed);
            }
            finally
            {
                // The slot is returned on every exit path, so a failing part does not block the
                // parts queued behind it.
                uploadSemaphore.Release();
            }
        }

        /// <summary>
        /// Create a gzip-compressed temporary file stream from an existing uncompressed stream, or just a
        /// pass-through of the stream if the stream is already compressed.
        /// </summary>
        /// <param name="compressed">indicates if the fileStream is already compressed or not.</param>
        /// <param name="fileStream">the stream to compress (or not) before uploading.</param>
        /// <returns>a stream of compressed bits (was the 'fileStream', or 'fileStream' converted to 
        /// a gzip stream). It will not verify that the stream actually is compressed
        /// if the user says it is.</returns>
        private Stream CreateUploadStream(bool compressed, Stream fileStream)
        {
            // reset the stream pointer to the beginning so that all content is
            // packaged up into the compressed stream.
            fileStream.Seek(0, SeekOrigin.Begin);

            // if the file is already compressed (as reported by the caller) then
            // simply stream the file bits up to Melletra without compressing.
            if (compressed) return fileStream;

            // create the compressed data in a temporary file that is deleted on close.
            FileStream uploadStream = new FileStream(Path.GetTempFileName(),
                FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 4096,
                FileOptions.DeleteOnClose);
            // leaveOpen true lets disposing the GZipStream flush the gzip footer while the temp
            // file stays open for reading.
            using (GZipStream zip = new GZipStream(uploadStream, CompressionLevel.Fastest, true))
            {
                fileStream.CopyTo(zip);
            }

            // reset the local position indicator so that we can read from the
            // beginning to uploadthe compressed stream.
            uploadStream.Position = 0;
            return uploadStream;
        }

        /// <summary>
        /// Inform Melletra that the source reports that the data has not changed.
        /// </summary>
        public async Task SendDataUnchangedStatusAsync(string dataSetId)
        {
            await SendDataUnchangedStatusAsync(new CancellationToken(), dataSetId);
        }

        /// <summary>
        /// Inform Melletra that the source reports that the data has not changed.
        /// </summary>
        public void SendDataUnchangedStatus(string dataSetId)
        {
            SendDataUnchangedStatusAsync(new CancellationToken(), dataSetId).Wait();
        }

        /// <summary>
        /// Inform Melletra that the source reports that the data has not changed.
        /// </summary>
        public async Task SendDataUnchangedStatusAsync(CancellationToken cancelToken, string dataSetId)
        {
            client.RaiseRequestProgress("Sending data unchanged status for DataSet.");
            await client.EnsureAuthenticatedAsync(cancelToken);
            string api = string.Format("api/data/v2/datasources/{0}/dataversions?dataunchanged=true", dataSetId);
            await client.PostAsync(cancelToken, api, null, false);
        }

        /// <summary>
        /// Read in a stream (e.g. a file stream or a cloud based stream) and convert the
        /// data into 'chunks' that can be uploaded to Melletra. This method expects that the input
        /// stream contain text/csv content that follows the conventional CSV rules. This
        /// is the easiest to use utility to use when uploading data to Melletra as it will take
        /// a basic stream of data and handle the data chunking for as the data is streamed
        /// in from the provided stream. To provide a CancellationToken to the method, please
        /// use the override of the method that allows for one to be passed in.
        /// </summary>
        public async Task PartitionAndUploadStreamAsync(
                string dataSetId,
                Stream stream,
                bool hasHeaders,
                bool append = false,
                bool chunkOnRows = true,
                int chunkAt = 0)
        {
            await PartitionAndUploadStreamAsync(new CancellationToken(), dataSetId, stream, hasHeaders, append, chunkOnRows, chunkAt);
        }

        /// <summary>
        /// Read in a stream (e.g. a file stream or a cloud based stream) and convert the
        /// data into 'chunks' that can be uploaded to Melletra. This method expects that the input
        /// stream contain text/csv content that follows the conventional CSV rules. This
        /// is the easiest to use utility to use when uploading data to Melletra as it will take
        /// a basic stream of data and handle the data chunking for as the data is streamed
        /// in from the provided stream. To provide a CancellationToken to the method, please
        /// use the override of the method that allows for one to be passed in.
        /// </summary>
        public void PartitionAndUploadStream(string dataSetId, Stream stream, bool hasHeaders, bool append = false, bool chunkOnRows = true, int chunkAt = 0)
        {
            PartitionAndUploadStreamAsync(new CancellationToken(), dataSetId, stream, hasHeaders, append, chunkOnRows, chunkAt).Wait();
        }

        /// <summary>
        /// Read in a stream (e.g. a file stream or a cloud based stream) and convert the data
        /// into 'chunks' that can be uploaded to Melletra. This method expects that the input
        /// stream contain text/csv content that follows the conventional CSV rules. This
        /// is the easist to use utility to use when uploading data to Melletra as it will take
        /// a basic stream of data and handle the data chunking for as the data is streamed
        /// in from the provided stream.
        /// </summary>
        public async Task PartitionAndUploadStreamAsync(
                CancellationToken cancelToken,
                string dataSetId,
                Stream stream,
                bool hasHeaders,
                bool append = false,
                bool chunkOnRows = true,
                int chunkAt = 100000)
        {
            // chunkAt values under 10000 fall back to 100000, not to 10000. For example, 0 or 5000
            // becomes 100000, while 20000 is kept.
            chunkAt = chunkAt < 10000 ? 100000 : chunkAt; // min chunk size.

            // use a temp file list because using can't use async methods and we definitely
            // want to ensure that the files are properly cleaned up when we are no longer
            // using them.
            HashSet<string> tempFileList = new HashSet<string>();

            // avoid writing the headers since we're appending this info to Melletra.
            long currentRow = 1;
            try
            {
                // Disposing the StreamReader also disposes the caller's stream, so the stream
                // cannot be reused after this call.
                using (var reader = new StreamReader(stream))
                using (var csv = new CsvReader(reader, hasHeaders))
                {
                    // Quoted fields may span lines, so one CSV record can cover several physical
                    // lines of the stream.
                    csv.SupportsMultiline = true;
                    csv.SkipEmptyLines = true;

                    // The buffer is sized once from FieldCount, and every record is copied into
                    // the same array before it is written.
                    string[] line = new string[csv.FieldCount];

                    // create a new temp file for the first process writer
                    string tempFile = Path.GetTempFileName();
                    tempFileList.Add(tempFile);
                    FileStream fs = File.OpenWrite(tempFile);
                    // leaveOpen is true so that fs stays under this method's control and can be
                    // closed explicitly after the writer.
                    CsvWriter writer = new CsvWriter(new GZipStream(fs, CompressionLevel.Fastest, true));
                    while (csv.ReadNextRecord())
                    {
                        csv.CopyCurrentRecordTo(line);
                        writer.WriteRecord(line);

                        // currentRow starts at 1 and is post-incremented, so the record just
                        // written is number currentRow. With chunkAt 100000, records 1 to 100000
                        // go to the first file and writing record 100000 starts the second. Every
                        // file except the last therefore holds exactly chunkAt records.
                        if (currentRow++ % chunkAt == 0)
                        {
                            // close the incoming streams.
                            writer.Close();
                            // The GZipStream was created with leaveOpen true, so closing the
                            // writer leaves this FileStream open and it has to be closed
                            // separately.
                            fs.Close();

                            // setup the next process writer and file stream
                            tempFile = Path.GetTempFileName();
                            tempFileList.Add(tempFile);
                            fs = File.OpenWrite(tempFile);
                            writer = new CsvWriter(new GZipStream(fs, CompressionLevel.Fastest, true));
                        }
                    }

                    // be sure that we close out the incoming streams after iteration completes.
                    writer.Close();
                    fs.Close();
                }

                // once we have the data all in files, upload the file
                await UploadFilesAsync(cancelToken, dataSetId, tempFileList, true, append);
            }
            catch (Exception ex)
            {
                Console.Out.WriteLine(ex.StackTrace);
                // A bare throw rethrows the original exception with its stack trace intact, after
                // it has been written to the console.
                throw;
            }
            finally
            {
                // always delete all of the temporary files we created
                // while processing the physical input file in case of normal or abnormal
                // exit includes cancellation.
                foreach (string fileName in tempFileList)
                {
                    // This runs after the upload, whether it succeeded, failed or was cancelled,
                    // so every temp file created above is removed. It includes files that were
                    // only partly written.
                    File.Delete(fileName);
                }
            }
        }

        /// <summary>
        /// Raise the Indexed event.
        /// </summary>
        /// <param name="indexStatusResponse">the index status response instance that lets
        /// us tail the logs to see when indexing is complete.</param>
        private void RaiseIndexed(IndexStatusResponse indexStatusResponse)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a NullReferenceException.
            IndexedEventHandler evt = onIndexed;
            if (evt != null)
            {
                // The event reports the column and row counts from the final status of the poll.
                evt(this, new IndexedEventArgs(indexStatusResponse.Detail.ColumnCount, indexStatusResponse.Detail.RowCount));
            }
        }

        /// <summary>
        /// Raise the Indexing event.
        /// </summary>
        private void RaiseIndexing()
        {
            IndexingEventHandler evt = onIndexing;
            if (evt != null)
            {
                evt(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raise the PartUploaded event.
        /// </summary>
        /// <param name="compressedBytes">the number of bytes uploaded (compressed size).</param>
        /// <param name="uncompressedBytes">the number of bytes read from the source file (uncompressed).</param>
        private void RaisePartUploaded(long compressedBytes, long uncompressedBytes)
        {
            PartUploadedEventHandler evt = onPartUploaded;
            if (evt != null)
            {
                evt(this, new PartUploadedEventArgs(compressedBytes, uncompressedBytes));
            }
        }

        /// <summary>
        /// Raise the Uploaded event.
        /// </summary>
        private void RaiseUploaded()
        {
            UploadedEventHandler evt = onUploaded;
            if (evt != null)
            {
                evt(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raise the Uploading event.
        /// </summary>
        private void RaiseUploading()
        {
            UploadingEventHandler evt = onUploading;
            if (evt != null)
            {
                evt(this, EventArgs.Empty);
            }
        }
    }
}
