using System.Text;
using System.Text.RegularExpressions;

namespace Obnevio.Workflow
{
    /// <summary>
    /// Text taken out of a string by a regular expression: of each match its captured groups
    /// joined (the whole match when the expression captures nothing); the first match only, or all
    /// matches joined with no separator.
    /// </summary>
    public static class RegExUtility
    {
        public static bool IsMatch(string input, string pattern, bool caseSensitive)
        {
            return Regex.IsMatch(input, pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        }

        public static string Extract(string input, string pattern, bool firstMatchOnly)
        {
            return Extract(input, new Regex(pattern), firstMatchOnly, false);
        }

        public static string ExtractAll(string input, string pattern)
        {
            return Extract(input, pattern, false);
        }

        public static string Extract(string input, Regex regex, bool firstMatchOnly, bool wholeMatch)
        {
            if (input == null)
                return null;
            StringBuilder text = new StringBuilder();
            for (Match match = regex.Match(input); match.Success; match = match.NextMatch())
            {
                text.Append(GetMatchString(match, wholeMatch));
                if (firstMatchOnly)
                    break;
            }
            return text.ToString();
        }

        public static StringBuilder GetMatchString(Match match, bool wholeMatch)
        {
            StringBuilder text = new StringBuilder();
            if (wholeMatch || match.Groups.Count == 1)
                return text.Append(match.Value);
            for (int i = 1; i < match.Groups.Count; i++)
                text.Append(match.Groups[i].Value);
            return text;
        }
    }
}
