using System.Threading;
using System.Threading.Tasks;

namespace SellaLor.Auth
{
    /// <summary>
    /// For calls that need no credentials; sends none.
    /// </summary>
    public class MelletraUnauthenticatedAuth : IMelletraAuth
    {
        public Task EnsureAuthenticatedAsync(MelletraClient client, CancellationToken cancelToken)
        {
            return Task.FromResult(0);
        }
    }
}
