using System.Text.RegularExpressions;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// A name filter in which '*' stands for any run of characters, for example "scan*" or
    /// "*\svc"; the comparison ignores case.
    /// </summary>
    public class StarFilter
    {
        private readonly Regex regex;

        public StarFilter(string filter)
        {
            string pattern = Regex.Escape(filter ?? string.Empty).Replace(@"\*", ".*");
            this.regex = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        }

        public bool MatchesFilter(string value)
        {
            return value != null && this.regex.IsMatch(value);
        }
    }
}
