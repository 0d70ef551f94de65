/*
 * Reads registry values as nullable dates or longs. A value that is missing or cannot be parsed
 * comes back as null rather than as an exception.
 */
using System;
using Microsoft.Win32;
using System.Globalization;

namespace Obnevio.Workflow.Subscriber
{
    /// <summary>
    /// Useful at reading date values
    /// </summary>
    internal static class RegistryUtility
    {
        /// <summary>
        /// The stored value is converted to text and parsed with the current culture and
        /// RoundtripKind, so an offset or UTC marker written in the text is preserved.
        /// </summary>
        public static DateTimeOffset? GetDateTimeOffsetKey(RegistryKey key, string name)
        {
            object obj = key.GetValue(name);
            DateTimeOffset date;

            if (obj == null || !DateTimeOffset.TryParse(Convert.ToString(obj), null,
                DateTimeStyles.RoundtripKind, out date))
            {
                return null;
            }
            else
            {
                return date;
            }
        }

        /// <summary>
        /// Works for both string and DWORD values because it parses ToString(): a DWORD holding 42
        /// gives "42", which becomes 42L, while text such as "abc" gives null.
        /// </summary>
        public static long? GetLongRegistryKey(RegistryKey key, string name)
        {
            object obj = key.GetValue(name);
            long longValue;
            if(obj == null || !long.TryParse(obj.ToString(), out longValue))
            {
                return null;
            }
            return longValue;
        }
    }
}
