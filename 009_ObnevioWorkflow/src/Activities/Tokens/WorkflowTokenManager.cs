using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// The values of a workflow's tokens by name (names compare without case). A running
    /// workflow keeps its map on its root activity, so that it is saved with the instance.
    /// </summary>
    [Serializable]
    public class TokenMap
    {
        private readonly Dictionary<string, object> tokenValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Dictionary<string, object> TokenValues
        {
            get { return this.tokenValues; }
        }

        public bool ContainsToken(string tokenName)
        {
            return tokenName != null && this.tokenValues.ContainsKey(tokenName);
        }
    }

    /// <summary>
    /// Sets and resolves the tokens of a workflow. A manager bound to an activity
    /// (<see cref="ForActivity"/>) works on the token map of the activity's workflow; one given
    /// its own <see cref="TokenMap"/> works on that.
    /// </summary>
    public class WorkflowTokenManager : ITokenService
    {
        /// <summary>The token map of a workflow, on its root activity.</summary>
        public static readonly DependencyProperty TokenMapProperty = DependencyProperty.RegisterAttached("TokenMap", typeof(TokenMap), typeof(WorkflowTokenManager));

        private const string ValueSeparator = ", ";

        /// <summary>The server options ProcessDoubleSlashEscapesInTokens and ProcessUriSchemeProtectionInTokens (both on by default), set by the server's token option handler.</summary>
        public static bool PerformDoubleForwardSlashEscapeProcessing { get; set; } = true;

        public static bool PerformUrlSchemeEscapeProtection { get; set; } = true;

        private Activity contextActivity;

        /// <summary>The map this manager works on when it is not bound to a workflow.</summary>
        public TokenMap TokenMap { get; set; }

        /// <summary>A manager for the tokens of the activity's workflow.</summary>
        public static WorkflowTokenManager ForActivity(Activity activity)
        {
            return new WorkflowTokenManager { contextActivity = activity };
        }

        /// <summary>The meta types of a token whose values are taken as the given type (a for-each-value loop's CurrentValue).</summary>
        public static TokenMetaTypes GetMetaTypes(Obnevio.Workflow.Activities.ForEach.PrimaryTokenType tokenType)
        {
            switch (tokenType)
            {
                case Obnevio.Workflow.Activities.ForEach.PrimaryTokenType.CaselessStringToken:
                    return TokenMetaTypes.String;
                default:
                    return TokenMetaTypes.None;
            }
        }

        /// <summary>Binds the manager to the tokens of the workflow of the root activity.</summary>
        public void SetRootActivity(Activity rootActivity)
        {
            this.contextActivity = rootActivity;
        }

        public void SetTokenValue(string tokenName, object value)
        {
            this.GetMap(this.contextActivity).TokenValues[tokenName] = value;
        }

        public void SetTokenValue(Activity activity, string tokenName, object value)
        {
            this.GetMap(activity).TokenValues[this.FormatActivityToken(activity, tokenName)] = value;
        }

        public void SetTokenValue(ResourceManager resources, string resourceKey, object value)
        {
            foreach (string name in LocalizedNames(resources, resourceKey))
                this.SetTokenValue(name, value);
        }

        public void SetTokenValue(ResourceManager resources, Activity activity, string resourceKey, object value)
        {
            foreach (string name in LocalizedNames(resources, resourceKey))
                this.SetTokenValue(activity, name, value);
        }

        public string FormatActivityToken(Activity activity, string tokenName)
        {
            return this.FormatActivityToken(activity.Name, tokenName);
        }

        public string FormatActivityToken(string activityName, string tokenName)
        {
            return CommonWorkflowSR.Tokens.CreateActivityToken(activityName, tokenName, false);
        }

        /// <summary>
        /// Puts the token named by the resource, in the current and the invariant language, into
        /// a map of custom tokens under its plain name, as the texts that the map resolves name it.
        /// </summary>
        public static void SetLocalizedTokensToCustomTokenMap(Activity activity, ResourceManager resources, string resourceKey, object value, IDictionary<string, object> customTokenMap)
        {
            foreach (string name in LocalizedNames(resources, resourceKey))
                customTokenMap[name] = value;
        }

        public string ResolveTokens(string text)
        {
            return this.ResolveTokens(this.contextActivity, text);
        }

        public string ResolveTokens(Activity activity, string text)
        {
            return this.ResolveTokens(new ResolveTokenOptions(text, activity, false, ResolveTokenMethod.Default)).ResultText;
        }

        public string ResolveTokens(Activity activity, IDictionary<string, object> customTokens, string text, bool preferCustomTokens)
        {
            ResolveTokenOptions options = new ResolveTokenOptions(text, activity, false, ResolveTokenMethod.Default);
            options.CustomTokens = customTokens;
            options.PreferCustomTokens = preferCustomTokens;
            return this.ResolveTokens(options).ResultText;
        }

        public ResolveTokenResults ResolveTokens(Activity activity, string text, ResolveTokenMethod method, bool keepMultipleValues)
        {
            return this.ResolveTokens(new ResolveTokenOptions(text, activity, keepMultipleValues, method));
        }

        /// <summary>
        /// Replaces each token of the text with its value: the value at the token's index (1 for
        /// the first) when it has one, the part its regular expression matches, formatted with its
        /// format; the values of a multi-valued token joined with ", ". A token without a value
        /// is replaced with nothing, unless the options keep it as written.
        /// </summary>
        public ResolveTokenResults ResolveTokens(ResolveTokenOptions options)
        {
            ResolveTokenResults results = new ResolveTokenResults();
            string text = options.Text ?? string.Empty;
            List<TokenParserMatch> matches = TokenParser.RetrieveTokens(text);
            StringBuilder resolved = new StringBuilder();
            int position = 0;
            object singleValue = null;
            bool singleFound = false;
            foreach (TokenParserMatch match in matches)
            {
                resolved.Append(text, position, match.StartIndex - position);
                position = match.EndIndex + 1;
                object value;
                if (!this.TryGetValue(options, match.TokenName, out value))
                {
                    results.UnmatchedTokens.Add(match.TokenName);
                    bool blank = options.ReplaceWithBlanks && !options.TokensToNotReplaceWithBlank.Contains(match.TokenName);
                    resolved.Append(blank ? string.Empty : match.DelimitedFullTokenName);
                    continue;
                }
                value = this.Select(options, match, value);
                singleValue = value;
                singleFound = true;
                string formatted = Format(options, match, value);
                resolved.Append(options.HtmlEncodeTokenValues ? System.Net.WebUtility.HtmlEncode(formatted) : formatted);
            }
            resolved.Append(text, position, text.Length - position);
            results.ResultText = resolved.ToString();

            if (matches.Count == 1 && matches[0].IsWholeString && singleFound)
            {
                results.ResultValue = singleValue;
                IEnumerable many = singleValue as IEnumerable;
                if (many != null && !(singleValue is string))
                {
                    foreach (object item in many)
                        results.Values.Add(matches[0].FormatText != null ? Format(options, matches[0], item) : item);
                }
                else
                {
                    results.Values.Add(options.ResolveMethod == ResolveTokenMethod.Object ? singleValue : results.ResultText);
                }
            }
            else
            {
                results.ResultValue = results.ResultText;
                results.Values.Add(results.ResultText);
            }
            return results;
        }

        /// <summary>Resolves the options' text into the results given, so that one results object serves several texts.</summary>
        public void ResolveToText(ResolveTokenOptions options, ResolveTokenResults results)
        {
            results.ResultText = this.ResolveTokens(options).ResultText;
        }

        /// <summary>Tracks the value of each token of the workflow under the token's name.</summary>
        public void TrackTokenManager(ActivityExecutionContext context)
        {
            this.TrackTokenManager(context.Activity, context.TrackData);
        }

        public void TrackTokenManager(Activity activity, Action<string, object> track)
        {
            foreach (KeyValuePair<string, object> token in new List<KeyValuePair<string, object>>(this.GetMap(activity).TokenValues))
                track(token.Key, FormatValue(token.Value, null));
        }

        /// <summary>
        /// Tracks the resolved text under the name; with throwIfMissing a token without a value
        /// throws instead.
        /// </summary>
        public void TrackTokenValue(ActivityExecutionContext context, string trackName, string tokenText, bool throwIfMissing)
        {
            ResolveTokenResults results = this.ResolveTokens(context.Activity, tokenText, ResolveTokenMethod.Default, false);
            if (throwIfMissing && results.UnmatchedTokens.Count > 0)
                throw new KeyNotFoundException(string.Format(CultureInfo.CurrentCulture, "The token {0} has no value.", results.UnmatchedTokens[0]));
            context.TrackData(trackName, results.ResultText);
        }

        private TokenMap GetMap(Activity activity)
        {
            if (this.TokenMap != null)
                return this.TokenMap;
            if (activity == null)
                throw WER.NewArgumentNullException("activity");
            Activity root = ActivityUtils.GetRootActivity(activity);
            TokenMap map = (TokenMap)root.GetValue(TokenMapProperty);
            if (map == null)
            {
                map = new TokenMap();
                root.SetValue(TokenMapProperty, map);
            }
            return map;
        }

        private bool TryGetValue(ResolveTokenOptions options, string name, out object value)
        {
            object customValue = null;
            bool custom = options.CustomTokens != null && options.CustomTokens.TryGetValue(name, out customValue);
            if (custom && options.PreferCustomTokens)
            {
                value = customValue;
                return true;
            }
            Activity activity = options.ContextActivity ?? this.contextActivity;
            if ((this.TokenMap != null || activity != null) && this.GetMap(activity).TokenValues.TryGetValue(name, out value))
                return true;
            if (activity != null && TryGetActivityTokenValue(activity, name, out value))
                return true;
            if (activity != null && TryGetBoundTokenValue(activity, name, out value))
                return true;
            // A parameter the instance was started with (a forms submission's ids), as its root keeps them.
            SequentialWorkflow root = activity == null ? null : ActivityUtils.GetRootActivity(activity) as SequentialWorkflow;
            if (root != null && root.WorkflowParameters != null && root.WorkflowParameters.Parameters.TryGetValue(name, out value))
                return true;
            value = customValue;
            return custom;
        }

        /// <summary>
        /// A token of an activity around the context activity that gives its own tokens (ICustomTokenActivity, a
        /// loop's current item): its value, or the property its path then names, read from the nearest activity of
        /// that name around the context activity (the loop's running copy of its body).
        /// </summary>
        private static bool TryGetActivityTokenValue(Activity context, string name, out object value)
        {
            value = null;
            // A token the workflow binds is read by its path ("Loop.CurrentEntry[FullPath]"), in a name's form ("Loop_CurrentEntry_FullPath").
            string bound = BoundPath(context, name);
            RuntimeTokenBindingPath path = new RuntimeTokenBindingPath(bound != null ? Regex.Replace(bound, @"[.\[\]]+", "_").TrimEnd('_') : name);
            TokenParserMatch match = TokenParser.RetrieveTokens(TokenParser.CreateToken(name))[0];
            for (Activity owner = context; owner != null; owner = owner.Parent)
            {
                ICustomTokenActivity custom = owner as ICustomTokenActivity;
                if (custom == null || !string.Equals(owner.Name, path.ActivityName, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (custom.TryGetTokenValue(match, out value))
                    return true;
                if (!custom.ModifyBindingPath(match, path))
                    return false;
                for (Activity holder = context; holder != null; holder = holder.Parent)
                {
                    if (!string.Equals(holder.Name, path.ActivityName, StringComparison.OrdinalIgnoreCase))
                        continue;
                    string[] parts = path.ActivityProperty.Split('.');
                    DependencyProperty property = DependencyProperty.FromName(parts[0], holder.GetType());
                    value = property != null ? holder.GetValue(property) : null;
                    for (int i = 1; i < parts.Length && value != null; i++)
                    {
                        // An entry read from a row of a listing (a loop over found entries) gives that row's columns.
                        object column;
                        Obnevio.Workflow.ComponentModel.EntryInformation82.ExtendedEntryInformation82 listed = value as Obnevio.Workflow.ComponentModel.EntryInformation82.ExtendedEntryInformation82;
                        if (listed != null && listed.Row.TryGetValue(parts[i], out column))
                        {
                            value = column;
                            continue;
                        }
                        System.Reflection.PropertyInfo part = value.GetType().GetProperty(parts[i]);
                        value = part == null ? null : part.GetValue(value, null);
                    }
                    return property != null;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// A token that the published workflow binds (the root's TokenBindingMap): the path it names, "Activity.Property.Part",
        /// read from the nearest activity of that name; a part may be a method with one text argument or none ("GetProperty(x)")
        /// or an item by its key ("CurrentItem[Name]"); "Path~Finder" gives the value the path reads to the finder of that name
        /// here (FindErrorCode). A part of nothing is nothing.
        /// </summary>
        private static bool TryGetBoundTokenValue(Activity context, string name, out object value)
        {
            value = null;
            string path = BoundPath(context, name);
            if (path == null)
                return false;
            string[] finder = path.Split('~');
            Match part = Regex.Match(finder[0], @"([^.(\[]+)(?:\(([^)]*)\)|\[([^\]]*)\])?");
            value = context.GetActivityByName(part.Groups[1].Value);
            for (part = part.NextMatch(); part.Success && value != null; part = part.NextMatch())
            {
                string member = part.Groups[1].Value, argument = part.Groups[2].Value;
                if (part.Groups[2].Success)
                {
                    System.Reflection.MethodInfo method = value.GetType().GetMethod(member, argument.Length == 0 ? Type.EmptyTypes : new[] { typeof(string) });
                    value = method == null ? null : method.Invoke(value, argument.Length == 0 ? null : new object[] { argument });
                    continue;
                }
                System.Reflection.PropertyInfo property = value.GetType().GetProperty(member);
                value = property == null ? null : property.GetValue(value, null);
                if (part.Groups[3].Success && value != null)
                {
                    System.Reflection.PropertyInfo item = value.GetType().GetProperty("Item", new[] { typeof(string) });
                    value = item == null ? null : item.GetValue(value, new object[] { part.Groups[3].Value });
                }
            }
            System.Reflection.MethodInfo find = finder.Length > 1 ? typeof(WorkflowTokenManager).GetMethod(finder[1], System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static) : null;
            value = find == null || value == null ? value : find.Invoke(null, new[] { value });
            return true;
        }

        /// <summary>The path that the published workflow binds the token to (the root's TokenBindingMap), or null.</summary>
        private static string BoundPath(Activity context, string name)
        {
            Obnevio.Workflow.ComponentModel.TokenBindingMap map = ActivityUtils.GetRootActivity(context).GetValue(Obnevio.Workflow.ComponentModel.TokenBindingMap.TokenBindingMapProperty) as Obnevio.Workflow.ComponentModel.TokenBindingMap;
            string path;
            return map != null && map.TryGetValue(name, out path) ? path : null;
        }

        /// <summary>
        /// The error code of a fault ("Fault~FindErrorCode"): that of the fault or of the first of its inner faults that has one,
        /// as an ErrorCode (the product's and the repository's errors; 0 is none) or under Data["ErrorCode"] (as WER reads it).
        /// </summary>
        private static object FindErrorCode(object value)
        {
            for (Exception fault = value as Exception; fault != null; fault = fault.InnerException)
            {
                System.Reflection.PropertyInfo code = fault.GetType().GetProperty("ErrorCode");
                if (code != null && code.PropertyType == typeof(int) && (int)code.GetValue(fault, null) != 0)
                    return code.GetValue(fault, null);
                if (fault.Data["ErrorCode"] is int)
                    return fault.Data["ErrorCode"];
            }
            return null;
        }

        /// <summary>The value at the token's index, or the last value; then the part its regular expression matches.</summary>
        private object Select(ResolveTokenOptions options, TokenParserMatch match, object value)
        {
            IList list = value as IList;
            if (match.IsIndexed)
            {
                int index;
                string indexText = this.ResolveTokens(new ResolveTokenOptions(match.IndexText, options.ContextActivity, false, ResolveTokenMethod.Default) { CustomTokens = options.CustomTokens }).ResultText;
                if (options.IndexRewriter != null)
                    indexText = options.IndexRewriter(match, indexText);
                if (!int.TryParse(indexText.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                    value = null;
                else if (list != null && !(value is string))
                    value = index >= 1 && index <= list.Count ? list[index - 1] : null;
                else if (index != 1)
                    value = null;
            }
            else if (options.ResolveMethod == ResolveTokenMethod.LastValue && list != null && !(value is string))
            {
                value = list.Count > 0 ? list[list.Count - 1] : null;
            }
            if (!string.IsNullOrEmpty(match.RegExpText))
            {
                Match found = Regex.Match(FormatValue(value, null), match.RegExpText);
                value = !found.Success ? string.Empty : found.Groups.Count > 1 ? found.Groups[1].Value : found.Value;
            }
            return value;
        }

        private static string Format(ResolveTokenOptions options, TokenParserMatch match, object value)
        {
            bool noFormat = options.ResolveMethod == ResolveTokenMethod.NoFormatting || options.ResolveMethod == ResolveTokenMethod.RawValue;
            return FormatValue(value, noFormat ? null : match.FormatText);
        }

        private static string FormatValue(object value, string format)
        {
            if (value == null)
                return string.Empty;
            if (value is string)
                return (string)value;
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
                return formattable.ToString(string.IsNullOrEmpty(format) ? null : format, CultureInfo.CurrentCulture);
            IEnumerable many = value as IEnumerable;
            if (many != null)
            {
                List<string> parts = new List<string>();
                foreach (object item in many)
                    parts.Add(FormatValue(item, format));
                return string.Join(ValueSeparator, parts.ToArray());
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>The token names of a resource: in the current and in the invariant language.</summary>
        private static IEnumerable<string> LocalizedNames(ResourceManager resources, string resourceKey)
        {
            string invariant = resources.GetString(resourceKey, CultureInfo.InvariantCulture) ?? resourceKey;
            string current = resources.GetString(resourceKey) ?? invariant;
            yield return invariant;
            if (!string.Equals(current, invariant, StringComparison.OrdinalIgnoreCase))
                yield return current;
        }
    }
}
