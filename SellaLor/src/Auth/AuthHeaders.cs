namespace SellaLor.Auth
{
    /// <summary>
    /// Names of the credential headers the service reads, and a way to set one on a client.
    /// </summary>
    internal static class AuthHeaders
    {
        internal const string Session = "X-MELLETRA-Authentication";
        internal const string DeveloperToken = "X-MELLETRA-Developer-Token";

        /// <summary>
        /// Replaces the header on every later request of the client.
        /// </summary>
        internal static void Set(MelletraClient client, string name, string value)
        {
            var headers = client.HttpClient.DefaultRequestHeaders;
            headers.Remove(name);
            headers.TryAddWithoutValidation(name, value);
        }
    }
}
