using System;
using System.Collections.Generic;

namespace Melletra.DotNetCore.Utility
{
    /// <summary>
    /// Cache whose entries are stamped with the time they were added and are treated as expired
    /// once they are older than the configured number of minutes.
    /// </summary>
    public class TimestampCache<TK, TV>
    {
        #region substructures
        public class TimestampedValue
        {
            public TV Value { get; private set; }
            public DateTime Timestamp { get; private set; }

            private readonly int _cacheTimeoutMinutes;

            internal TimestampedValue(TV value, int cacheTimeoutMinutes)
            {
                Value = value;
                Timestamp = DateTime.Now;
                _cacheTimeoutMinutes = cacheTimeoutMinutes;
            }

            /// <summary>
            /// Stored at 10:00 with a 15-minute timeout, an entry turns stale just after 10:15.
            /// Exactly at 10:15 it is not yet older.
            /// </summary>
            public bool NeedsRefresh()
            {
                return IsOlderThan(_cacheTimeoutMinutes);
            }

            /// <summary>
            /// Checks if the timestamped value is older than the passed in minutes
            /// </summary>
            /// <param name="minutes">The number of minutes passed in. This function always subtracts the minutes, so negative numbers may be passed in</param>
            /// <returns></returns>
            public bool IsOlderThan(int minutes)
            {
                if (minutes == 0)
                {
                    // If the passed in number of minutes is zero, we want to return true, because by definition all timestamps are earlier than now.
                    return true;
                }
                if (minutes > 0)
                {
                    // We must produce a negative number here because we are subtracting the minutes
                    minutes = -minutes;
                }

                var minutesAgo = DateTime.Now.AddMinutes(minutes); // subtract the provided number of minutes, See above
                var needsRefresh = Timestamp < minutesAgo;

                return needsRefresh;
            }
        }
        #endregion

        #region properties, constructors
        private readonly Dictionary<TK, TimestampedValue> _cache;
        /// <summary>
        /// None of the methods below take this lock. LockObject is exposed so callers sharing the
        /// cache across threads can lock around their calls.
        /// </summary>
        private readonly object _lock;
        /// <summary>
        /// Count and ContainsKey include expired entries, which stay until replaced, removed or
        /// cleared.
        /// </summary>
        public int Count { get { return _cache.Count; } }
        public object LockObject { get { return _lock; } }

        private readonly int _cacheTimeoutMinutes;
        /// <summary>
        /// A timeout of 0 makes every entry expired at once, because IsOlderThan(0) is always true.
        /// A negative timeout acts like its positive value.
        /// </summary>
        public TimestampCache(int cacheTimeoutMinutes = 15)
        {
            _cache = new Dictionary<TK, TimestampedValue>();
            _lock = new object();
            _cacheTimeoutMinutes = cacheTimeoutMinutes;
        }
        #endregion

        #region manage cache
        public void Clear()
        {
            _cache.Clear();
        }

        public bool TryGetValue(TK key, out TimestampedValue value)
        {
            // Expired entries are reported as missing but are not removed.
            if (_cache.TryGetValue(key, out value) && !value.NeedsRefresh())
            {
                return true;
            }
            value = null;
            return false;
        }

        public bool TryGetPlainValue(TK key, out TV value)
        {
            if (TryGetValue(key, out var earlyValue))
            {
                value = earlyValue.Value;
                return true;
            }
            value = default;
            return false;
        }

        /// <summary>
        /// Returns entries regardless of age.
        /// </summary>
        public bool TryGetValueWithoutExpiry(TK key, out TimestampedValue value)
        {
            return _cache.TryGetValue(key, out value);
        }

        public bool TryGetPlainValueWithoutExpiry(TK key, out TV value)
        {
            if (_cache.TryGetValue(key, out var earlyValue))
            {
                value = earlyValue.Value;
                return true;
            }
            value = default;
            return false;
        }

        public bool ContainsKey(TK key)
        {
            return _cache.ContainsKey(key);
        }

        /// <summary>
        /// Replacing restamps the entry, so updating a key restarts its expiry.
        /// </summary>
        public void AddOrUpdate(TK key, TV value)
        {
            if (_cache.ContainsKey(key))
            {
                _cache[key] = new TimestampedValue(value, _cacheTimeoutMinutes);
            }
            else
            {
                _cache.Add(key, new TimestampedValue(value, _cacheTimeoutMinutes));
            }
        }

        /// <summary>
        /// Dictionary.Remove on a missing key just returns false. The catch only absorbs the
        /// ArgumentNullException for a null key.
        /// </summary>
        public void Remove(TK key)
        {
            try
            {
                _cache.Remove(key);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
