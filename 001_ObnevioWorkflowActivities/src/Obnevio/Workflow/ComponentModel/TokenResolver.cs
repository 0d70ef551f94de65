using System.Collections.Generic;
using System.Text;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Replaces the tokens of a text by given values (by token name); a token without a value
    /// stays as written.
    /// </summary>
    public class TokenResolver
    {
        private readonly IDictionary<string, string> values;

        public TokenResolver()
            : this(new Dictionary<string, string>())
        { }

        public TokenResolver(IDictionary<string, string> values)
        {
            this.values = values;
        }

        /// <summary>Whether values put into the text have their line breaks turned into spaces.</summary>
        public bool ConvertStringNewLinesToSpaces { get; set; }

        public static bool ContainsTokens(string text)
        {
            return TokenParser.HasTokens(text);
        }

        public string ResolveTokens(string text)
        {
            List<TokenParserMatch> matches = TokenParser.RetrieveTokens(text);
            if (matches.Count == 0)
                return text;
            StringBuilder result = new StringBuilder();
            int position = 0;
            foreach (TokenParserMatch match in matches)
            {
                string value;
                if (!this.values.TryGetValue(match.TokenName, out value))
                    continue;
                if (this.ConvertStringNewLinesToSpaces && value != null)
                    value = value.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
                result.Append(text, position, match.StartIndex - position).Append(value);
                position = match.EndIndex + 1;
            }
            return result.Append(text, position, text.Length - position).ToString();
        }
    }
}
