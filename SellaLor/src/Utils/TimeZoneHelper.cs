using System;

namespace SellaLor.Utils
{
    public static class TimeZoneHelper
    {
        /// <summary>
        /// The local standard time of a Unix time in milliseconds: UTC plus the local zone's base
        /// offset, with no daylight-saving shift.
        /// </summary>
        public static DateTime ToStandardTimeZoneFromUnixTimestamp(long milliseconds)
        {
            var utc = DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(milliseconds);
            return DateTime.SpecifyKind(utc + TimeZoneInfo.Local.BaseUtcOffset, DateTimeKind.Unspecified);
        }
    }
}
