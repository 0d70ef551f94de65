using System;
using System.Collections.Generic;
using System.Resources;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// The tokens of a running workflow: activities set them and resolve the tokens written in
    /// their settings (<c>%(Name)</c>, <c>%(Activity_Name#[2]#"format")</c>).
    /// </summary>
    public interface ITokenService
    {
        /// <summary>Sets a workflow token, not qualified by an activity.</summary>
        void SetTokenValue(string tokenName, object value);

        /// <summary>Sets the activity's token, "Activity_Name".</summary>
        void SetTokenValue(Activity activity, string tokenName, object value);

        /// <summary>Sets the workflow token named by the resource.</summary>
        void SetTokenValue(ResourceManager resources, string resourceKey, object value);

        /// <summary>Sets the activity's token named by the resource.</summary>
        void SetTokenValue(ResourceManager resources, Activity activity, string resourceKey, object value);

        string ResolveTokens(string text);

        string ResolveTokens(Activity activity, string text);

        /// <summary>Resolves the text with the custom tokens besides the workflow's; with preferCustomTokens a custom token wins over a workflow token of the same name.</summary>
        string ResolveTokens(Activity activity, IDictionary<string, object> customTokens, string text, bool preferCustomTokens);

        /// <summary>Resolves the text; with keepMultipleValues the values of a multi-valued token stay apart in the results.</summary>
        ResolveTokenResults ResolveTokens(Activity activity, string text, ResolveTokenMethod method, bool keepMultipleValues);

        ResolveTokenResults ResolveTokens(ResolveTokenOptions options);

        /// <summary>The name of the activity's token, "Activity_Name", without delimiters.</summary>
        string FormatActivityToken(Activity activity, string tokenName);
    }

    /// <summary>
    /// How a text's tokens are resolved. The names are those the activities ask for; the
    /// resolver reads only the ones documented, the others resolve as <see cref="Default"/>.
    /// </summary>
    public enum ResolveTokenMethod
    {
        Default,
        None,
        Basic,
        Simple,
        Text,
        ResolveString,
        ResolveToken,
        Get,
        Context,
        Variables,
        NoStatus,
        BroadestScope,
        /// <summary>Values are written as they are, without the token's format.</summary>
        NoFormatting,
        RawValue,
        /// <summary>The value of a text that is one token is the token's value itself.</summary>
        Object,
        UseType,
        Values,
        AsSingle,
        FormatOnly,
        ParseOnly,
        /// <summary>A multi-valued token resolves to its last value.</summary>
        LastValue,
        LastToken,
        FirstAvailableValue,
        BeginOrEnd,
        PrefixMatch,
        MergeArrays,
        ResolveArray,
        ResolveTokensInGlobalArray,
        ResolveWildcards,
        Resolved,
        InvariantTranslatedString,
        MetadataIndexing,
        MetadataNames,
        TokenNames,
        WindowsPath,
        WorkflowPath,
        WithinExpression
    }

    /// <summary>A special text form in which a token value can be written.</summary>
    public enum SpecialTextFormat
    {
        None,
        SpreadsheetReportHTML
    }

    /// <summary>
    /// What to resolve and how.
    /// </summary>
    public class ResolveTokenOptions
    {
        [Flags]
        public enum SpecialOptions
        {
            None = 0,
            /// <summary>A result token is read as the output it names.</summary>
            ResolveResultsTokenAsOutput = 1,
            /// <summary>A token with one value still gives an array of it.</summary>
            ReturnSingleArrayElementAsArray = 2
        }

        public ResolveTokenOptions()
        {
            this.ReplaceWithBlanks = true;
            this.TokensToNotReplaceWithBlank = new List<string>();
        }

        public ResolveTokenOptions(string text, Activity contextActivity, bool keepMultipleValues, ResolveTokenMethod method)
            : this()
        {
            this.Text = text;
            this.ContextActivity = contextActivity;
            this.KeepMultipleValues = keepMultipleValues;
            this.ResolveMethod = method;
        }

        public string Text { get; set; }

        public Activity ContextActivity { get; set; }

        public ResolveTokenMethod ResolveMethod { get; set; }

        public bool KeepMultipleValues { get; set; }

        /// <summary>Tokens resolved besides the workflow's.</summary>
        public IDictionary<string, object> CustomTokens { get; set; }

        /// <summary>Whether a custom token wins over a workflow token of the same name.</summary>
        public bool PreferCustomTokens { get; set; }

        /// <summary>Whether a token without a value is replaced with nothing, or left as written.</summary>
        public bool ReplaceWithBlanks { get; set; }

        /// <summary>Names of tokens left as written when they have no value.</summary>
        public List<string> TokensToNotReplaceWithBlank { get; set; }

        public SpecialOptions Flags { get; set; }

        /// <summary>Rewrites a token's index text (after its tokens are resolved) before it is read as a number.</summary>
        public Func<TokenParserMatch, string, string> IndexRewriter { get; set; }

        /// <summary>Whether each token value is HTML-encoded as it goes into the text.</summary>
        public bool HtmlEncodeTokenValues { get; set; }

        /// <summary>The form a value is written in when it offers one (no value of the product does yet).</summary>
        public SpecialTextFormat ReplaceWithSpecialFormatWhenAvailable { get; set; }

        public void SetSpecialOption(SpecialOptions option, bool value)
        {
            this.Flags = value ? this.Flags | option : this.Flags & ~option;
        }

        public bool HasSpecialOption(SpecialOptions option)
        {
            return (this.Flags & option) == option;
        }
    }

    /// <summary>
    /// A resolved text: the text with its tokens replaced, and the values the tokens gave.
    /// </summary>
    public class ResolveTokenResults
    {
        private readonly List<object> values = new List<object>();
        private readonly List<string> unmatchedTokens = new List<string>();

        public string ResultText { get; set; }

        /// <summary>The value of a text that is one token, else the text.</summary>
        public object ResultValue { get; set; }

        /// <summary>The values: each value of a multi-valued token kept apart, else the text.</summary>
        public List<object> Values
        {
            get { return this.values; }
        }

        /// <summary>Names of the tokens that had no value.</summary>
        public List<string> UnmatchedTokens
        {
            get { return this.unmatchedTokens; }
        }

        /// <summary>Adds the values to the list; with skipEmpty, empty values are left out.</summary>
        public void AddResultValuesToList(List<object> list, bool skipEmpty = true)
        {
            foreach (object value in this.values)
            {
                if (skipEmpty && (value == null || (value is string && ((string)value).Length == 0)))
                    continue;
                list.Add(value);
            }
        }
    }
}
