using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Obnevio
{
    /// <summary>
    /// Finds and builds tokens in text. A token is written
    /// <c>%(Name#&lt;regex&gt;#[index]#"format"#@binding#:Function(arg,arg):Function(arg))</c>, where
    /// every part after the name is optional and the parts keep that order. A backslash escapes the
    /// next character. Parentheses nest, so an index or argument may itself hold tokens. A name with a
    /// dot ("Prefix.Value") is also read as a custom token (CustomTokenName, CustomTokenValue).
    /// </summary>
    public static class TokenParser
    {
        internal const string StartDelimiter = "%(";
        internal const char EndDelimiter = ')';
        private const char PartSeparator = '#';
        private const char Escape = '\\';

        /// <summary>True when the text holds at least one token.</summary>
        public static bool HasTokens(string text)
        {
            return RetrieveTokens(text).Count > 0;
        }

        /// <summary>The tokens of the text, in order; tokens inside other tokens are not listed here.</summary>
        public static List<TokenParserMatch> RetrieveTokens(string text)
        {
            List<TokenParserMatch> matches = new List<TokenParserMatch>();
            if (string.IsNullOrEmpty(text))
                return matches;
            int position = 0;
            while (position < text.Length)
            {
                int start = text.IndexOf(StartDelimiter, position, StringComparison.Ordinal);
                if (start < 0)
                    break;
                List<int> separators;
                int end = FindEnd(text, start + StartDelimiter.Length, out separators);
                if (end < 0)
                {
                    position = start + StartDelimiter.Length;
                    continue;
                }
                matches.Add(new TokenParserMatch(text, start, end, separators));
                position = end + 1;
            }
            return matches;
        }

        public static string CreateToken(string tokenName)
        {
            return CreateToken(tokenName, true);
        }

        /// <summary>The token for the name, with or without the %( ) delimiters.</summary>
        public static string CreateToken(string tokenName, bool addDelimiter)
        {
            return CreateToken(tokenName, addDelimiter, null);
        }

        public static string CreateToken(string tokenName, bool addDelimiter, string format)
        {
            string token = CreateToken(tokenName, null, null, format, null, false, null, true, null, true);
            return addDelimiter ? token : token.Substring(StartDelimiter.Length, token.Length - StartDelimiter.Length - 1);
        }

        /// <summary>The token for the name, its token delimiters in the name escaped or not.</summary>
        public static string CreateToken(string tokenName, bool addDelimiter, bool escapeTokenDelimiter)
        {
            string token = CreateToken(tokenName, null, null, null, null, false, null, escapeTokenDelimiter, null, true);
            return addDelimiter ? token : token.Substring(StartDelimiter.Length, token.Length - StartDelimiter.Length - 1);
        }

        public static string CreateToken(string tokenName, string regExp, string index, string format, bool addDelimiter)
        {
            string token = CreateToken(tokenName, regExp, index, format, null, false, null, true, null, true);
            return addDelimiter ? token : token.Substring(StartDelimiter.Length, token.Length - StartDelimiter.Length - 1);
        }

        public static string CreateToken(string tokenName, string regExp, string index, string format, string binding, bool escapeDashes, CultureInfo culture, bool escapeTokenDelimiter)
        {
            return CreateToken(tokenName, regExp, index, format, binding, escapeDashes, culture, escapeTokenDelimiter, null, true);
        }

        /// <summary>
        /// Builds a token from its parts (null or empty parts are left out). escapeDashes escapes "-" in
        /// the name; escapeTokenDelimiter escapes the characters that end or split a token in the name;
        /// functions is written as JoinTokenFunctions made it (its separators are always escaped
        /// there). The culture is not part of the written form.
        /// </summary>
        public static string CreateToken(string tokenName, string regExp, string index, string format, string binding, bool escapeDashes, CultureInfo culture, bool escapeTokenDelimiter, string functions, bool escapeFunctionSeparator)
        {
            StringBuilder token = new StringBuilder(StartDelimiter);
            string nameSpecials = escapeTokenDelimiter ? "\\#()" : "\\";
            if (escapeDashes)
                nameSpecials += "-";
            AppendEscaped(token, tokenName, nameSpecials);
            AppendPart(token, '<', regExp, '>');
            AppendPart(token, '[', index, ']');
            AppendPart(token, '"', format, '"');
            AppendPart(token, '@', binding, null);
            if (!string.IsNullOrEmpty(functions))
            {
                token.Append(PartSeparator).Append(':').Append(functions);
            }
            token.Append(EndDelimiter);
            return token.ToString();
        }

        /// <summary>Writes functions as Name(arg,arg):Name(arg), escaping the separators inside the arguments.</summary>
        public static string JoinTokenFunctions(TokenFunctionMatch[] functions)
        {
            StringBuilder text = new StringBuilder();
            foreach (TokenFunctionMatch function in functions)
            {
                if (text.Length > 0)
                    text.Append(':');
                AppendEscaped(text, function.Name, "\\#():,");
                text.Append('(');
                for (int i = 0; i < function.Arguments.Count; i++)
                {
                    if (i > 0)
                        text.Append(',');
                    AppendEscaped(text, function.Arguments[i].ParameterString, "\\#():,");
                }
                text.Append(')');
            }
            return text.ToString();
        }

        private static void AppendPart(StringBuilder token, char open, string value, char? close)
        {
            if (string.IsNullOrEmpty(value))
                return;
            token.Append(PartSeparator).Append(open);
            AppendEscaped(token, value, close.HasValue ? "\\#()" + close.Value : "\\#()");
            if (close.HasValue)
                token.Append(close.Value);
        }

        private static void AppendEscaped(StringBuilder text, string value, string specials)
        {
            foreach (char c in value ?? string.Empty)
            {
                if (specials.IndexOf(c) >= 0)
                    text.Append(Escape);
                text.Append(c);
            }
        }

        // The index of the ')' that closes a token whose content starts at contentStart, or -1; the
        // '#' that split its parts at the top level are returned in separators.
        private static int FindEnd(string text, int contentStart, out List<int> separators)
        {
            separators = new List<int>();
            int depth = 1;
            for (int i = contentStart; i < text.Length; i++)
            {
                char c = text[i];
                if (c == Escape)
                    i++;
                else if (c == '(')
                    depth++;
                else if (c == EndDelimiter && --depth == 0)
                    return i;
                else if (c == PartSeparator && depth == 1)
                    separators.Add(i);
            }
            return -1;
        }

        /// <summary>Removes the escapes of a token part.</summary>
        internal static string Unescape(string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == Escape && i + 1 < text.Length)
                    i++;
                result.Append(text[i]);
            }
            return result.ToString();
        }

        /// <summary>Splits text at the separator where it is neither escaped nor inside parentheses.</summary>
        internal static List<string> SplitTopLevel(string text, char separator)
        {
            List<string> parts = new List<string>();
            int depth = 0;
            int partStart = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == Escape)
                    i++;
                else if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                else if (c == separator && depth == 0)
                {
                    parts.Add(text.Substring(partStart, i - partStart));
                    partStart = i + 1;
                }
            }
            parts.Add(text.Substring(partStart));
            return parts;
        }
    }

    /// <summary>The functions a token can apply to its value.</summary>
    public enum TokenFunction
    {
        /// <summary>A function name that is not known here.</summary>
        Unknown,

        /// <summary>Escapes the value for a repository search (LFQL); the argument tells whether it is a string.</summary>
        EscapeSQL,
    }

    /// <summary>One argument of a token function, as written.</summary>
    public class TokenFunctionParameter
    {
        public TokenFunctionParameter(string parameterString)
        {
            this.ParameterString = parameterString;
        }

        public string ParameterString { get; private set; }
    }

    /// <summary>A function of a token with its arguments.</summary>
    public class TokenFunctionMatch
    {
        public TokenFunctionMatch(TokenFunction function, string name)
        {
            this.Function = function;
            this.Name = name;
            this.Arguments = new List<TokenFunctionParameter>();
        }

        public TokenFunction Function { get; private set; }

        public string Name { get; private set; }

        public List<TokenFunctionParameter> Arguments { get; private set; }

        // Reads "Name(arg,arg)"; text that is not of that form is taken as a function without arguments.
        internal static TokenFunctionMatch Parse(string text)
        {
            int open = text.IndexOf('(');
            string name = TokenParser.Unescape(open < 0 ? text : text.Substring(0, open)).Trim();
            TokenFunction function;
            if (!Enum.TryParse(name, true, out function))
                function = TokenFunction.Unknown;
            TokenFunctionMatch match = new TokenFunctionMatch(function, name);
            if (open >= 0 && text.EndsWith(")", StringComparison.Ordinal))
            {
                string arguments = text.Substring(open + 1, text.Length - open - 2);
                if (arguments.Length > 0)
                {
                    foreach (string argument in TokenParser.SplitTopLevel(arguments, ','))
                        match.Arguments.Add(new TokenFunctionParameter(TokenParser.Unescape(argument)));
                }
            }
            return match;
        }
    }

    /// <summary>A token found in a text, with its parts and its place in the text.</summary>
    public class TokenParserMatch
    {
        private List<TokenParserMatch> indexTokens;

        internal TokenParserMatch(string text, int start, int end, List<int> separators)
        {
            this.StartIndex = start;
            this.EndIndex = end;
            this.IsWholeString = start == 0 && end == text.Length - 1;
            this.DelimitedFullTokenName = text.Substring(start, end - start + 1);
            this.TokenFunctions = new List<TokenFunctionMatch>();

            int contentStart = start + TokenParser.StartDelimiter.Length;
            List<string> parts = new List<string>();
            int partStart = contentStart;
            foreach (int separator in separators)
            {
                parts.Add(text.Substring(partStart, separator - partStart));
                partStart = separator + 1;
            }
            parts.Add(text.Substring(partStart, end - partStart));

            this.TokenName = TokenParser.Unescape(parts[0]);
            for (int i = 1; i < parts.Count; i++)
            {
                string part = parts[i];
                if (part.Length == 0)
                    continue;
                switch (part[0])
                {
                    case '<':
                        this.RegExpText = Body(part, '>');
                        break;
                    case '[':
                        this.IndexText = Body(part, ']');
                        break;
                    case '"':
                        this.FormatText = Body(part, '"');
                        break;
                    case '@':
                        this.BindingText = TokenParser.Unescape(part.Substring(1));
                        break;
                    case ':':
                        foreach (string function in TokenParser.SplitTopLevel(part.Substring(1), ':'))
                            this.TokenFunctions.Add(TokenFunctionMatch.Parse(function));
                        break;
                }
            }
        }

        /// <summary>The name of the token, without escapes.</summary>
        public string TokenName { get; private set; }

        /// <summary>The token exactly as written in the text, %( and ) included.</summary>
        public string DelimitedFullTokenName { get; private set; }

        /// <summary>The index in the text of the '%' that starts the token.</summary>
        public int StartIndex { get; private set; }

        /// <summary>The index in the text of the ')' that ends the token.</summary>
        public int EndIndex { get; private set; }

        /// <summary>True when the token is the whole text.</summary>
        public bool IsWholeString { get; private set; }

        public string RegExpText { get; private set; }

        public string IndexText { get; private set; }

        public string FormatText { get; private set; }

        public string BindingText { get; private set; }

        public List<TokenFunctionMatch> TokenFunctions { get; private set; }

        public bool IsIndexed
        {
            get { return !string.IsNullOrEmpty(this.IndexText); }
        }

        /// <summary>The tokens written in the index.</summary>
        public List<TokenParserMatch> IndexTokens
        {
            get
            {
                if (this.indexTokens == null)
                    this.indexTokens = TokenParser.RetrieveTokens(this.IndexText);
                return this.indexTokens;
            }
        }

        /// <summary>True for a name of the form "Prefix.Value".</summary>
        public bool IsCustomToken
        {
            get { return this.TokenName.IndexOf('.') > 0; }
        }

        /// <summary>The part of a custom token's name before the first dot.</summary>
        public string CustomTokenName
        {
            get { return this.IsCustomToken ? this.TokenName.Substring(0, this.TokenName.IndexOf('.')) : null; }
        }

        /// <summary>The part of a custom token's name after the first dot.</summary>
        public string CustomTokenValue
        {
            get { return this.IsCustomToken ? this.TokenName.Substring(this.TokenName.IndexOf('.') + 1) : null; }
        }

        public bool HasTokenFunction(TokenFunction function)
        {
            return this.TokenFunctions.Exists(f => f.Function == function);
        }

        private static string Body(string part, char close)
        {
            string body = part.Substring(1);
            int escapes = 0;
            while (escapes < body.Length - 1 && body[body.Length - 2 - escapes] == '\\')
                escapes++;
            if (body.Length > 0 && body[body.Length - 1] == close && escapes % 2 == 0)
                body = body.Substring(0, body.Length - 1);
            return TokenParser.Unescape(body);
        }
    }
}
