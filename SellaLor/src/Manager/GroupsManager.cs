/*
 * Reads and changes groups and group membership through the shared client. Each method raises a
 * progress message, then awaits the client's authentication so the credential header is in place.
 * Only then does it send the request, built from a URL template and the given ids.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SellaLor.Model.Group;

namespace SellaLor.Manager
{
    /// <summary>
    /// Groups and their members (/api/content/v2/groups).
    /// </summary>
    public class GroupsManager
    {
        private readonly MelletraClient _client;

        internal GroupsManager(MelletraClient client)
        {
            _client = client;
        }

        public async Task<List<Group>> GetAllGroupsAsync(CancellationToken cancelToken)
        {
            _client.RaiseRequestProgress("Requesting all groups.");
            // This must finish before the request is sent; otherwise the request would go out
            // without the current credentials.
            await _client.EnsureAuthenticatedAsync(cancelToken);

            return await _client.GetAsync<List<Group>>(cancelToken, InternalConstants.GroupCollectionUrl);
        }

        public async Task<Group> GetGroupAsync(CancellationToken cancelToken, long groupId)
        {
            _client.RaiseRequestProgress("Requesting group {0}.", groupId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // The id fills the URL template; for example, group 42 puts 42 in the template's {0}
            // slot.
            return await _client.GetAsync<Group>(cancelToken, string.Format(InternalConstants.GroupUrl, groupId));
        }

        /// <summary>
        /// Returns the created group with its new Id.
        /// </summary>
        public async Task<Group> CreateGroupAsync(CancellationToken cancelToken, Group group)
        {
            // group.Name is read here, so a null group throws before any request is sent.
            _client.RaiseRequestProgress("Creating group '{0}'.", group.Name);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            return await _client.PostAsync<Group>(cancelToken, InternalConstants.GroupCollectionUrl, group);
        }

        public async Task AddGroupUserAsync(CancellationToken cancelToken, long groupId, long userId)
        {
            _client.RaiseRequestProgress("Adding user {0} to group {1}.", userId, groupId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Both ids go in the URL, and the request carries no body.
            await _client.PutAsync(cancelToken, string.Format(InternalConstants.GroupUserUrl, groupId, userId), null);
        }

        /// <summary>
        /// Takes the user out of the group; the user itself stays.
        /// </summary>
        public async Task DeleteGroupUserAsync(CancellationToken cancelToken, long groupId, long userId)
        {
            _client.RaiseRequestProgress("Removing user {0} from group {1}.", userId, groupId);
            await _client.EnsureAuthenticatedAsync(cancelToken);

            // Removal has its own URL template and, like adding, is a PUT with no body.
            await _client.PutAsync(cancelToken, string.Format(InternalConstants.GroupDeleteUserUrl, groupId, userId), null);
        }
    }
}
