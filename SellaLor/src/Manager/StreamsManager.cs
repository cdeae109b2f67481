namespace SellaLor.Manager
{
    /// <summary>
    /// Streams (/api/data/v1/streams). Nothing calls a stream method yet.
    /// </summary>
    public class StreamsManager
    {
        private readonly MelletraClient _client;

        internal StreamsManager(MelletraClient client)
        {
            _client = client;
        }
    }
}
