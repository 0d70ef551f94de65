using System.Text;
using System.Collections.Generic;
using Obnevio.RepositoryAccess;

namespace Obnevio.Connection.Lfso
{
    /// <summary>
    /// Escapes text for use as string literals or column names in the repository's query language.
    /// </summary>
    public static class LfqlHelper
    {
        /// <summary>
        /// This makes sure the name is escaped correctly so wildcards/invalid
        /// characters can be parsed correcty from LF DB format.<br />
        /// This is useful when inputting strings into functions like 
        /// LFDatabase.FindPath, where "*'$1" and "*/$2" are correctly escaped as
        /// "'*''$1'" and "'*/$2'"
        /// 
        /// you need to enclose with single quotes yourself, if you are not using this as the 
        /// LfqlString (e.g. using this as the table or column name) or if you are not <br />
        /// escaping it as  literal.<br />
        /// 
        /// You need to call this if you are using this as LfqlString.
        /// e.g. for stringblock string on EntrySetConditions
        /// entrySetCon.AddStringKeyvalue(us1, pathName, 1, LFReadMode.FullText);
        /// should be:
        /// entrySetCon.AddStringKeyvalue(us1, LfqlString.EscapeLfqlString(pathName), 1, LFReadMode.FullText);
        /// </summary>
        /// <param name="value">the value to escape</param>
        /// <returns>escaped value</returns>
        public static string EscapeLfqlString(string value)
        {
            return EscapeLfqlString(value, true, true);
        }

        /// <summary>
        /// 	Escape an ordinary string as an LfqlString, without checking token.
        ///  
        /// If you need to check token, you can call
        /// <see cref="Obnevio.Connection.Lfso.LfqlHelper.EscapeLfqlString(string,bool,bool,bool,bool)"/>
        /// with checkForTokens set to true.
        /// </summary>
        /// <param name="value">the value to escape</param>
        /// <param name="escapeAsString">
        ///     the value to escape. If true, the string will be enclosed in single quotes, which it also <br />
        /// 	means that the escapeStar will be taken into effect.<br />
        /// This is useful for having special chars in the value (e.g. single quotes) escaped
        /// in a literal for LFQL. You should set this to false if the value is a column name.
        /// </param>
        /// <returns>The escaped LfqlString</returns>
        public static string EscapeLfqlString(string value, bool escapeAsString)
        {
            return EscapeLfqlString(value, escapeAsString, true, false, true);
        }

        /// <summary>
        /// 	Escape an ordinary string as an LfqlString, without checking token.
        ///  
        /// If you need to check token, you can call
        /// <see cref="Obnevio.Connection.Lfso.LfqlHelper.EscapeLfqlString(string,bool,bool,bool,bool)"/>
        /// with checkForTokens set to true.
        /// </summary>
        /// <param name="value">the value to escape</param>
        /// <param name="escapeAsString">
        ///     the value to escape. If true, the string will be enclosed in single quotes, which it also <br />
        /// 	means that the escapeStar will be taken into effect.<br />
        /// This is useful for having special chars in the value (e.g. single quotes) escaped
        /// in a literal for LFQL. You should set this to false if the value is a column name.
        /// </param>
        /// <param name="escapeStar">
        /// whether to escape '*' to '%', it needs to be escapedAsString for
        /// this to be true.
        /// This is useful for shared paths, with '*'s representing the
        /// department name such as "*-DeptInfo". You should set this to
        /// false if you need to use as LFQL functions like count/visible
        /// etc or if you have specified the value includes wildcards.
        /// </param>
        /// <remarks>
        /// Note: you need to put "%" around (like querying paths) if you need
        /// the result to actually BE a literal expression, that is, find all
        /// sample by searching strings that contains the wildcards.
        /// e.g. find all the path that contains a sample path string like "*/Folder"
        /// repository.SampleSearch("/hello/Templates/"+"%'*/Folder'"+"%")
        /// would return /hello/Templates/Sample Searches/*/Folder saved samples
        /// However, if you call: the path is "/hello/Docs/2005/Resumes"
        /// LFDatabase.FindPath(LfqlString.EscapedLfqlStr(fullPath, true) +
        ///     ".includepath", "/hello/*")
        /// The * will be treated as wild cards by the system, not values
        /// So: LFDatabase.FindPath(LfqlString.EscapedLfqlStr(fullPath, true) +
        ///     ".includepath", "%"+"'/hello/*'"+"%") is what you need for
        /// the proper escaped str to actually BE a literal expression.
        /// 
        /// </remarks>
        /// <returns>The escaped LfqlString</returns>
        public static string EscapeLfqlString(string value, bool escapeAsString, bool escapeStar)
        {
            return EscapeLfqlString(value, escapeAsString, escapeStar, false, true);
        }

        /// <summary>
        /// 	Escape an ordinary string as an LfqlString, with the option to keep the token.
        /// </summary>
        /// <param name="value">the value to escape</param>
        /// <param name="escapeAsString">
        ///     @see Obnevio.Connection.Lfso.LfqlHelper.EscapeLfqlString(string value, bool escapeAsString, bool escapeStar)
        /// </param>
        /// <param name="escapeStar">
        ///     @see Obnevio.Connection.Lfso.LfqlHelper.EscapeLfqlString(string value, bool escapeAsString, bool escapeStar)
        /// </param>
        /// <param name="checkForTokens">
        /// Whether the string contains tokens and tokens have to be preserved
        /// </param>
        /// <param name="encloseInQuotes">
        /// Whether to enclose the escape string in quotes, if separated, e,g,
        /// you want to insert a node with a name inside a template named CaseINI($Volume)$ with 
        /// inserted tokens.
        /// </param>
        /// <returns>The escaped Lfql string</returns>
        public static string EscapeLfqlString(string value, bool escapeAsString, bool escapeStar, bool checkForTokens, bool encloseInQuotes)
        {
            // A null or empty value returned unchanged only when not escaping as a string; as a
            // string, an empty value becomes two quotes "''".
            if (string.IsNullOrEmpty(value) && !escapeAsString)
            {
                return value;
            }
            // Without tokens every apostrophe is doubled, e.g. O'Neil becomes 'O''Neil' when
            // enclosed.
            if (!checkForTokens)
            {
                StringBuilder toReturn = new StringBuilder(value);
                toReturn.Replace("'", "''");
                if (escapeAsString)
                {
                    // found the apostrophe, surround enclose the string with 
                    // single quotes, replace '*' with '%'
                    if (encloseInQuotes)
                    {
                        toReturn.Insert(0, '\'');
                        toReturn.Append('\'');
                    }
                }
                if (escapeStar && escapeAsString)
                {
                    // This replacement only runs when escapeAsString is true, as the
                    // parameter text says it needs escapeAsString.
                    toReturn.Replace("*", "%");
                }
                return toReturn.ToString();
            }

            string processedValue = value;

            List<TokenParserMatch> tokenMatches = TokenParser.RetrieveTokens(processedValue);
            StringBuilder sb = new StringBuilder();

            int tokenMatchesIndex = 0;
            TokenParserMatch curMatch = null;
            if (tokenMatches.Count > 0)
            {
                curMatch = tokenMatches[0];
            }

            // One less than the length, so a '*' followed by '(' as the last character is not
            // detected and still becomes '%'.
            int processedLength = processedValue.Length - 1;
            for (int i = 0; i < processedValue.Length; i++)
            {
                char ch = processedValue[i];

                bool noMatchFound = curMatch == null;
                bool hitStartMatch = curMatch != null && i < curMatch.StartIndex;

                if (noMatchFound || hitStartMatch)
                {
                    // In non-string mode, text that looks like a string restarts the whole escape
                    // in string mode with quotes and token checks on, discarding output built so
                    // far.
                    if (!escapeAsString)
                    {
                        // unescaped as string, since we have to run the text through `TokenParser.Untokenize`, we
                        // want to bail as
                        // soon as we come across something that looks like a string,
                        // (e.g. a letter, whitepace, apostrophe or start)
                        if (
                            char.IsLetter(ch)
                            || char.IsWhiteSpace(ch)
                            || ch == '\''
                            || ch == '*')
                        {
                            return EscapeLfqlString(value, true, escapeStar, true, true);
                        }
                    }

                    if (escapeAsString)
                    {
                        if (ch == '*')
                        {
                            if (escapeStar)
                            {
                                // A '*' directly followed by '(' is kept, so it is read as a
                                // function call rather than a wildcard.
                                bool toBracket = true;
                                int nextIndex = i + 1;
                                if (nextIndex < processedLength)
                                {
                                    if (processedValue[nextIndex] == '(')
                                    {
                                        toBracket = false;
                                    }
                                }
                                if (toBracket)
                                {
                                    ch = '%';
                                }
                            }
                        }
                    }

                    sb.Append(ch);
                    if (escapeAsString)
                    {
                        // Apostrophes in plain text are doubled in string mode, e.g. a'b becomes
                        // a''b.
                        if (ch == '\'')
                        {
                            sb.Append(ch);
                        }
                    }
                    continue;
                }

                // A token is not escaped here; an EscapeSQL function is attached so the value is
                // escaped when the token is later resolved.
                if (i == curMatch.StartIndex)
                {
                    // An existing EscapeSQL function is kept as is, so the token is not escaped
                    // twice.
                    if (!curMatch.HasTokenFunction(TokenFunction.EscapeSQL))
                    {
                        TokenFunctionMatch sqlEscapeTokenMatch = new TokenFunctionMatch(TokenFunction.EscapeSQL, TokenFunction.EscapeSQL.ToString());
                        sqlEscapeTokenMatch.Arguments.Add(new TokenFunctionParameter(escapeAsString.ToString()));

                        curMatch.TokenFunctions.Add(sqlEscapeTokenMatch);
                        string tokenFunctions = TokenParser.JoinTokenFunctions(curMatch.TokenFunctions.ToArray());

                        string tokenText = TokenParser.CreateToken(curMatch.TokenName, curMatch.RegExpText, curMatch.IndexText, curMatch.FormatText, curMatch.BindingText, true /* escapeDashes */, null, true /* escapeTokenDelimiter */, tokenFunctions, true /* escapeFunctionSeparator */);
                        
                        sb.Append(tokenText);
                    }
                    else
                    {
                        sb.Append(curMatch.DelimitedFullTokenName);
                    }

                    // Skips the token's text; the loop's increment then moves past EndIndex.
                    i = curMatch.EndIndex;
                    
                    if (tokenMatchesIndex < tokenMatches.Count - 1)
                    {
                        tokenMatchesIndex++;
                        curMatch = tokenMatches[tokenMatchesIndex];
                    }
                    else
                    {
                        curMatch = null;
                    }
                }
            }
            if (encloseInQuotes)
            {
                if (escapeAsString)
                {
                    sb.Insert(0, '\'');
                    sb.Append('\'');
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 	escape a string as column name to be used with LFQL API e.g.
        ///  
        /// The first character should be a letter; the other characters should be alphanumeric characters (A-Z, a-z, 0-9) or an underscore (_). 
        /// Any special characters or spaces should be enclosed in double quotes
        /// name. Double quotes inside the name should be escaped with another double quotes <br />
        /// e.g. the name "*Folder is Name GETS in (A, B, 'C,'hello'')"
        /// is to be escaped as "\"*Folder is Name GETS in (A, B, 'C,'hello'')\"",
        /// </summary>
        /// <param name="value">the unescaped value</param>
        /// <returns>the escaped column statement</returns>
        public static string EscapeLfqlColumnName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder sb = new StringBuilder(value);

            sb.Replace("\"", "\"\"");
            sb.Insert(0, '\"');
            sb.Append('\"');
            return sb.ToString();
        }
    }
}
