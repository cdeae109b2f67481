/*
 * Reads, creates and deletes publication groups through admin spec endpoints on the shared client.
 * Each operation raises a progress message, authenticates, then makes one request. The list call
 * asks for spec id 0 and returns only its PublicationGroups, while the single-group call returns
 * the whole object for a given id. Create and delete have only async forms, and their methods
 * without the Async suffix still return tasks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Model;
using SellaLor.Model.Auth;
using SellaLor.Model.Auth.Request;
using SellaLor.Model.PublicationGroups;
using Newtonsoft.Json;

namespace SellaLor.Manager
{
    public class PublicationGroupsManager
    {
        private MelletraClient _client;

        internal PublicationGroupsManager(MelletraClient client)
        {
            _client = client;
        }

        public async Task<List<PubGroup>> GetPublicationGroupsAsync()
        {
            return await GetPublicationGroupsAsync(new CancellationToken());
        }

        public List<PubGroup> GetPublicationGroups()
        {
            return GetPublicationGroupsAsync().Result;
        }

        public async Task<List<PubGroup>> GetPublicationGroupsAsync(CancellationToken cancelToken)
        {
            _client.RaiseRequestProgress("Requesting publication groups.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Id 0 is always requested here, and the list held inside that spec is the result.
            var result = await _client.GetAsync<PublicationGroup>(
                    cancelToken,
                    string.Format("/api/content/v1/saasaas/admin/getSpec?id={0}", 0));

            // A missing response and a missing list both give null, not an empty list.
            if (result == null || result.PublicationGroups == null)
            {
                return null;
            }

            return result.PublicationGroups;
        }

        public async Task<PublicationGroup> GetPublicationGroupAsync(int publicationGroupId)
        {
            return await GetPublicationGroupAsync(new CancellationToken(), publicationGroupId);
        }

        public PublicationGroup GetPublicationGroup(int publicationGroupId)
        {
            return GetPublicationGroupAsync(publicationGroupId).Result;
        }

        public async Task<PublicationGroup> GetPublicationGroupAsync(CancellationToken cancelToken, int publicationGroupId)
        {
            // The progress text is the same as for the list call.
            _client.RaiseRequestProgress("Requesting publication groups.");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            var result = await _client.GetAsync<PublicationGroup>(
                    cancelToken,
                    string.Format("/api/content/v1/saasaas/admin/getSpec?id={0}", publicationGroupId));

            return result;
        }

        public async Task DeletePublicationGroup(int publicationGroupId)
        {
            await DeletePublicationGroupAsync(new CancellationToken(), publicationGroupId);
        }
        public async Task DeletePublicationGroupAsync(CancellationToken cancelToken, int publicationGroupId)
        {
            _client.RaiseRequestProgress("Deleting Publication Group");
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Deletion is requested with a GET; the reply is deserialized as object and discarded.
            await _client.GetAsync<object>(
                cancelToken,
                string.Format("/api/content/v1/saasaas/admin/deleteSpec?id={0}", publicationGroupId));
        }

        public async Task CreatePublicationGroup(CreatePublicationGroup group)
        {
            await CreatePublicationGroupAsync(new CancellationToken(), group);
        }

        public async Task CreatePublicationGroupAsync(CancellationToken cancelToken, CreatePublicationGroup group)
        {
            _client.RaiseRequestProgress("Create Publication Group.");
            await _client.EnsureAuthenticatedAsync(cancelToken);
            // Creation posts the group to the update path; no identifier or reply is returned to
            // the caller.
            await _client.PostAsync(cancelToken, "/api/content/v1/saasaas/admin/updateSpec", group);
        }
    }
}
