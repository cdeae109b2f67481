using System;

namespace SellaLor.Utils
{
    /// <summary>
    /// Unix time in milliseconds ("extended") to and from UTC DateTime.
    /// </summary>
    public static class DateTimeUnixTimestampHelpers
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime FromUnixTimestampExtended(long milliseconds)
        {
            return Epoch.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// A Local or Unspecified value is first taken as local time and moved to UTC.
        /// </summary>
        public static long ToUnixTimestampExtended(DateTime value)
        {
            return (long)(value.ToUniversalTime() - Epoch).TotalMilliseconds;
        }
    }
}
