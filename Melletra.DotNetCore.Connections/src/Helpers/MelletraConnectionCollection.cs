/*
 * Tracks connections in two thread-safe sets, one for connections that worked and one for those
 * that failed. Each set is a ConcurrentDictionary whose keys are the connections and whose byte
 * values are never read. Adds ignore null and duplicate entries, and the combined list and count
 * merge both sets.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Melletra.DotNetCore.Connections.Auth;

namespace Melletra.DotNetCore.Connections.Helpers
{
    public class MelletraConnectionCollection
    {
        private const byte ByteValue = 0xC9;
        private readonly ConcurrentDictionary<MelletraConnection, byte> _validConnections;
        private readonly ConcurrentDictionary<MelletraConnection, byte> _errorConnections;

        public MelletraConnectionCollection()
        {
            _validConnections = new ConcurrentDictionary<MelletraConnection, byte>();
            _errorConnections = new ConcurrentDictionary<MelletraConnection, byte>();
        }

        private List<MelletraConnection> ValidConnections => _validConnections.Keys.ToList();
        private List<MelletraConnection> ErrorConnections => _errorConnections.Keys.ToList();

        public List<MelletraConnection> Connections
        {
            get
            {
                // The capacity is a snapshot of the count. Adds that happen between the count and
                // the copies only make the list grow past it.
                var toReturn = new List<MelletraConnection>(ConnectionCount);
                toReturn.AddRange(_validConnections.Keys.ToList());
                toReturn.AddRange(_errorConnections.Keys.ToList());
                // Sort relies on MelletraConnection being comparable, otherwise List.Sort throws;
                // a connection present in both sets appears twice.
                toReturn.Sort();
                return toReturn;
            }
        }

        private bool HasValidConnections => _validConnections.Count > 0;
        private bool HasErrorConnections => _errorConnections.Count > 0;

        public bool HasConnections => HasValidConnections || HasErrorConnections;

        private int ValidConnectionCount => _validConnections.Count;
        private int ErrorConnectionCount => _errorConnections.Count;
        /// <summary>
        /// A connection added to both sets is counted twice, matching its two entries in
        /// Connections.
        /// </summary>
        public int ConnectionCount => _errorConnections.Count + _validConnections.Count;

        public void AddValidConnection(MelletraConnection connection)
        {
            if (connection != null)
            {
                // TryAdd returns false for a connection already present, so adding it again
                // silently does nothing. Equality follows MelletraConnection's own Equals and
                // GetHashCode.
                _validConnections.TryAdd(connection, ByteValue);
            }
        }

        public void AddErrorConnection(MelletraConnection connection)
        {
            if (connection != null)
            {
                _errorConnections.TryAdd(connection, ByteValue);
            }
        }

        public bool ContainsValidConnection(string domain)
        {
            // Only the valid set is searched, using a current-culture, case-insensitive match on
            // Domain. An empty or null domain returns false without scanning.
            if (!string.IsNullOrEmpty(domain) && HasValidConnections)
            {
                foreach (var key in _validConnections.Keys)
                {
                    if (key.Domain.Equals(domain, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
