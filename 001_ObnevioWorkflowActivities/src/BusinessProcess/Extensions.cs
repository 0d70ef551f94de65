/*
 * Extension helpers: a server version check on a connection, and two string transforms that strip
 * certain HTML tag patterns and turn line breaks into br tags.
 */
using System;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;


namespace Obnevio.Workflow.Activities.BusinessProcess
{
    internal static class Extensions
    {
        public static bool IsUnsupportedServer(this LFConnection connection)
        {
            LFServerInformation si = connection.CachedServerInformation;
            Version version = si.Version;
            // Versions below 8.4 count as unsupported: 7.9 and 8.3 return true, while 8.4 and 9.0
            // return false.
            if (version.Major <= 8)
            {
                if (version.Major < 8 || version.Minor < 4)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Patterns for script tags, tags with script-scheme attribute values, tags with
        /// on-prefixed attributes, and input tags; FilterHTML applies them case-insensitively.
        /// </summary>
        private static string[] illegalPatternsDefault = new string[]  {
            @"<script.*?>",
            @"<\w+\s+.*?(j|java|vb|ecma)script:.*?>",
            @"<\w+(\s+|\s+.*?\s+)on\w+\s*=.+?>",
            @"</?input.*?>"
        };

        /// <summary>
        /// Filtering <c>source</c> by removing defined illegal tag patterns.
        /// </summary>
        /// <param name="source">A sting for filtering.</param>
        public static string FilterHTML(this string source)
        {
            if (string.IsNullOrEmpty(source)
                || illegalPatternsDefault.Length == 0)
            {
                return source;
            }

            string sourceFiltered = source;
            // Patterns apply in order, each to the output of the one before, and every match is
            // removed entirely.
            foreach (string pattern in illegalPatternsDefault)
            {
                // Singleline lets the dot match line breaks, so tags spread over several lines
                // still match.
                System.Text.RegularExpressions.Regex regex =
                    new System.Text.RegularExpressions.Regex(pattern,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase
                        | System.Text.RegularExpressions.RegexOptions.Singleline);
                sourceFiltered = regex.Replace(sourceFiltered, string.Empty);
            }
            return sourceFiltered;
        }

        /// <summary>
        /// Processing <c>source</c> by replacing NewLine Syntax with &lt;Br&gt;.
        /// </summary>
        /// <param name="source">A string for processing.</param>
        public static string ProcessNewLines(this string source)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return source;
            }

            // The CRLF and LFCR pairs are replaced first so each becomes one br; doing the single
            // characters first would turn "a\r\nb" into two breaks.
            source = source.Replace("\r\n", "<br>");
            source = source.Replace("\n\r", "<br>");
            source = source.Replace("\r", "<br>");
            source = source.Replace("\n", "<br>");
            return source;
        }
    }
}
