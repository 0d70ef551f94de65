using System;

namespace Obnevio.Connection
{
    /// <summary>
    /// Splits backslash-separated entry paths into a parent path and a name. Null or empty input is
    /// returned unchanged.
    /// </summary>
    static public class EntryUtils
    {
        static public string GetPath(string value)
        {
            if (String.IsNullOrEmpty(value))
                return value;

            // For example, "\A\B" gives the path "\A"; "\A" gives "\"; and "A" gives an empty
            // string.
            int lastSlashPos = value.LastIndexOf('\\');
            //There is no backslash, entry is the root
            if (lastSlashPos == -1)
                return String.Empty;
            //There is a single backslash at the start, entry's path is the root
            else if (lastSlashPos == 0)
                return "\\";
            else
                return value.Substring(0, lastSlashPos);
        }

        static public string GetName(string value)
        {
            if (String.IsNullOrEmpty(value))
                return value;

            // For example, "\A\B" gives "B" and "\" gives "\". A value with no backslash gives an
            // empty string, not the value itself.
            int lastSlashPos = value.LastIndexOf('\\');
            //There is no backslash, entry is the root
            if (lastSlashPos == -1)
                return String.Empty;
            //There is a single backslash and nothing else, entry is the root
            else if (lastSlashPos == 0 && value.Length == 1)
                return value;
            else
                return value.Substring(lastSlashPos + 1);
        }

    }
}
