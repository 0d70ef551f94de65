using System;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Reads a guid from its text in any of the forms Guid writes.
    /// </summary>
    public static class GuidConverter
    {
        /// <summary>False, with Guid.Empty, for null, blank or malformed text.</summary>
        public static bool TryParseGuid(string value, out Guid result)
        {
            return Guid.TryParse((value ?? string.Empty).Trim(), out result);
        }
    }
}
