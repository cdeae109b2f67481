namespace SellaLor.Auth
{
    /// <summary>
    /// Interface for client authentication logic
    /// </summary>
    public interface IMelletraAuth
    {
        /// <summary>
        /// Check authentication state and perform authentication if necessary
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task EnsureAuthenticatedAsync(MelletraClient client, System.Threading.CancellationToken cancelToken);
    }
}
