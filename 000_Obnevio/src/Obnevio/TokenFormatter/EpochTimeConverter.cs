/*
 * Turns a count of milliseconds since the Unix epoch into a UTC DateTime; negative counts give
 * times before 1970.
 */
using System;

namespace Obnevio.TokenFormatter
{
    /// <summary>
    /// Unix epoch time: milliseconds since 1970-01-01 00:00:00 UTC.
    /// </summary>
    public static class EpochTimeConverter
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime EpochToDateTimeUtc(long milliseconds)
        {
            return Epoch.AddMilliseconds(milliseconds);
        }
    }
}
