using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>How a token behaves: multi-valued, read only, a parameter and so on.</summary>
    [Flags]
    public enum TokenMetaFlags
    {
        None = 0,
        NoFlags = 0,
        ReadOnlyProperty = 1 << 0,
        IsMultivalued = 1 << 1,
        IsMultiValued = IsMultivalued,
        IsMultivalue = IsMultivalued,
        MultiValued = IsMultivalued,
        Multivalued = IsMultivalued,
        MultiValue = IsMultivalued,
        MVTT_Multivalued = IsMultivalued,
        Array = IsMultivalued,
        ArrayType = IsMultivalued,
        List = IsMultivalued,
        OperatesWithMultiValue = 1 << 2,
        InputParameter = 1 << 3,
        OutputParameter = 1 << 4,
        LocalVariable = 1 << 5,
        BusinessProcess = 1 << 6,
        Custom = 1 << 7,
        UserGenerated = 1 << 8,
        DisallowCustomMetaTypes = 1 << 9,
        DurableToken = 1 << 10,
        Genuine = 1 << 11,
        InternalOnly = 1 << 12,
        NoAlias = 1 << 13,
        NoInitialValue = 1 << 14,
        Settable = 1 << 15,
        ShowInFindTokenControls = 1 << 16,
        String = 1 << 17,
        SupportsAsyncMacros = 1 << 18,
    }

    /// <summary>Which part of a token a rename changed.</summary>
    public enum TokenRenamedPart
    {
        Name,
        ActivityName,
        ProxyName,
        ChangeUnnamedOutputTokenType,
    }

    /// <summary>
    /// A token that an activity offers to the steps after it: its activity, name, value type,
    /// the expression that fills it, and its meta types and flags.
    /// </summary>
    public class Token : IEquatable<Token>
    {
        /// <summary>The meta types of a token that holds an object read from the repository.</summary>
        public static readonly TokenMetaTypes ReadableObject = TokenMetaTypes.Object | TokenMetaTypes.ReadOnly;

        private readonly List<string> customMetaTypes = new List<string>();

        public Token(string activityName, string name, Type tokenType, string expression = null)
            : this(activityName, name, tokenType, expression, false)
        {
        }

        /// <summary>The token name of the resource in each culture the workflow's root is set up for, and the invariant one.</summary>
        public static IEnumerable<Obnevio.Collections.Pair<string, CultureInfo>> GetAllCustomTokenStringVersions(IActivityProxyEx proxy, System.Resources.ResourceManager resources, string resourceName)
        {
            List<CultureInfo> cultures = new List<CultureInfo>();
            SequentialWorkflowActivityProxy root = proxy == null ? null : proxy.RootActivity as SequentialWorkflowActivityProxy;
            if (root != null)
            {
                foreach (string culture in root.InstalledCultures)
                    cultures.Add(CultureInfo.GetCultureInfo(culture));
            }
            cultures.Add(CultureInfo.InvariantCulture);
            foreach (CultureInfo culture in cultures)
                yield return new Obnevio.Collections.Pair<string, CultureInfo>(resources.GetString(resourceName, culture), culture);
        }

        public Token(string activityName, string name, Type tokenType, string expression, bool isMultiValue)
            : this(activityName, name, tokenType, expression, isMultiValue, TokenMetaTypes.None)
        {
        }

        public Token(string activityName, string name, Type tokenType, string expression, bool isMultiValue, TokenMetaTypes metaTypes)
            : this(activityName, name, tokenType, expression, isMultiValue, metaTypes, TokenMetaFlags.None)
        {
        }

        public Token(string activityName, string name, Type tokenType, string expression, bool isMultiValue, TokenMetaTypes metaTypes, TokenMetaFlags metaFlags)
        {
            this.ActivityName = activityName;
            this.Name = name;
            this.TokenType = tokenType ?? typeof(object);
            this.Expression = expression;
            this.TypeFlags = metaTypes;
            this.MetaFlags = metaFlags | (isMultiValue ? TokenMetaFlags.IsMultivalued : TokenMetaFlags.None);
            this.TokenId = Guid.NewGuid();
        }

        public Token(Token copy)
            : this(copy.ActivityName, copy.Name, copy.TokenType, copy.Expression, false, copy.TypeFlags, copy.MetaFlags)
        {
            this.TokenId = copy.TokenId;
            this.customMetaTypes.AddRange(copy.customMetaTypes);
        }

        public string ActivityName { get; set; }

        public string Name { get; set; }

        /// <summary>Same as Name.</summary>
        public string TokenName
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        public Guid TokenId { get; set; }

        public Type TokenType { get; set; }

        public string Expression { get; set; }

        public TokenMetaTypes TypeFlags { get; set; }

        /// <summary>Same as TypeFlags.</summary>
        public TokenMetaTypes MetaTypes
        {
            get { return this.TypeFlags; }
            set { this.TypeFlags = value; }
        }

        public TokenMetaFlags MetaFlags { get; set; }

        public bool IsMultiValue
        {
            get { return (this.MetaFlags & TokenMetaFlags.IsMultivalued) != 0; }
        }

        /// <summary>The activity-qualified name, "Activity_Name", as tokens are written in text.</summary>
        public string FullName
        {
            get { return string.IsNullOrEmpty(this.ActivityName) ? this.Name : this.ActivityName + "_" + this.Name; }
        }

        /// <summary>The full name in brackets, "[Activity_Name]", as a token stored in bracketed form names it.</summary>
        public string DelimitedFullName
        {
            get { return "[" + this.FullName + "]"; }
        }

        /// <summary>The custom token prefix of a "Prefix.Value" name, or null.</summary>
        public string CustomTokenName
        {
            get
            {
                int dot = this.Name == null ? -1 : this.Name.IndexOf('.');
                return dot > 0 ? this.Name.Substring(0, dot) : null;
            }
        }

        public bool IsCustomToken
        {
            get { return this.CustomTokenName != null; }
        }

        public IList<string> CustomMetaTypes
        {
            get { return this.customMetaTypes.AsReadOnly(); }
        }

        public bool HasMetaType(TokenMetaTypes type)
        {
            return type != TokenMetaTypes.None && (this.TypeFlags & type) == type;
        }

        public bool HasAnyMetaType(TokenMetaTypes types)
        {
            return (this.TypeFlags & types) != 0;
        }

        public bool HasMetaFlag(TokenMetaFlags flag)
        {
            return flag != TokenMetaFlags.None && (this.MetaFlags & flag) == flag;
        }

        /// <summary>Sets the meta types, replacing them or adding to them.</summary>
        public void SetMetaTypes(TokenMetaTypes types, bool replace)
        {
            this.TypeFlags = replace ? types : this.TypeFlags | types;
        }

        /// <summary>Sets the flags (on) or clears them.</summary>
        public void SetMetaFlags(TokenMetaFlags flags, bool on)
        {
            this.MetaFlags = on ? this.MetaFlags | flags : this.MetaFlags & ~flags;
        }

        public void AddCustomMetaType(string metaType)
        {
            if (!string.IsNullOrEmpty(metaType) && !this.HasCustomMetaType(metaType))
                this.customMetaTypes.Add(metaType);
        }

        public bool HasCustomMetaType(string metaType)
        {
            return this.customMetaTypes.Exists(m => string.Equals(m, metaType, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The standard meta type for a value type.</summary>
        public static TokenMetaTypes ConvertToStandardMetaType(Type type)
        {
            if (type == null) return TokenMetaTypes.None;
            if (type.IsArray) return ConvertToStandardMetaType(type.GetElementType()) | TokenMetaTypes.Array;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.String:
                case TypeCode.Char:
                    return TokenMetaTypes.String;
                case TypeCode.Boolean:
                    return TokenMetaTypes.Boolean;
                case TypeCode.DateTime:
                    return TokenMetaTypes.DateTime;
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                    return TokenMetaTypes.Integer;
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return TokenMetaTypes.LFInt64;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return TokenMetaTypes.Number;
            }
            if (type == typeof(TimeSpan)) return TokenMetaTypes.Timespan;
            if (type == typeof(Guid)) return TokenMetaTypes.LFGuid;
            return TokenMetaTypes.Object;
        }

        /// <summary>The token as written in text: %(Activity_Name).</summary>
        public override string ToString()
        {
            return TokenParser.CreateToken(this.FullName);
        }

        public bool Equals(Token other)
        {
            return other != null
                && string.Equals(this.ActivityName, other.ActivityName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(this.Name, other.Name, StringComparison.OrdinalIgnoreCase)
                && this.TokenType == other.TokenType;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Token);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.FullName ?? string.Empty);
        }
    }

    /// <summary>
    /// The tokens of one activity (or other source) as a token list shows them: those it manages
    /// and those bound to its properties, under its display name.
    /// </summary>
    public class TokenData
    {
        private readonly HashSet<Token> managedTokens = new HashSet<Token>();
        private readonly HashSet<Token> boundTokens = new HashSet<Token>();

        public TokenData(IActivityProxyEx owner)
            : this(owner, owner == null ? string.Empty : owner.DisplayName)
        {
        }

        public TokenData(IActivityProxyEx owner, string displayName)
        {
            this.Owner = owner;
            this.DisplayName = displayName;
        }

        public IActivityProxyEx Owner { get; private set; }

        public string DisplayName { get; set; }

        public HashSet<Token> ManagedTokens
        {
            get { return this.managedTokens; }
        }

        public HashSet<Token> BoundTokens
        {
            get { return this.boundTokens; }
        }

        public bool HasTokens
        {
            get { return this.managedTokens.Count > 0 || this.boundTokens.Count > 0; }
        }

        public virtual List<Token> GetAllTokens()
        {
            List<Token> tokens = new List<Token>(this.managedTokens);
            foreach (Token token in this.boundTokens)
                if (!this.managedTokens.Contains(token))
                    tokens.Add(token);
            return tokens;
        }
    }

    /// <summary>
    /// The tokens available somewhere, grouped by source (TokenData); other collections can be
    /// added whole, and enumerating gives the groups of all of them.
    /// </summary>
    public class TokenCollection : IEnumerable<TokenData>
    {
        private readonly List<TokenData> groups = new List<TokenData>();
        private readonly List<TokenCollection> collections = new List<TokenCollection>();

        public TokenCollection()
        {
        }

        public TokenCollection(IEnumerable<TokenData> groups)
        {
            this.groups.AddRange(groups);
        }

        public void Add(TokenData group)
        {
            this.groups.Add(group);
        }

        public void Add(TokenCollection collection)
        {
            this.collections.Add(collection);
        }

        /// <summary>Every token of every group, once.</summary>
        public List<Token> GetAllTokens()
        {
            List<Token> tokens = new List<Token>();
            HashSet<Token> seen = new HashSet<Token>();
            foreach (TokenData group in this)
                foreach (Token token in group.GetAllTokens())
                    if (seen.Add(token))
                        tokens.Add(token);
            return tokens;
        }

        /// <summary>The token of that full name ("Activity_Name", as tokens are written in text), or null.</summary>
        public Token GetTokenByName(string fullName)
        {
            return this.GetAllTokens().Find(token => string.Equals(token.FullName, fullName, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<TokenData> GetEnumerator()
        {
            foreach (TokenData group in this.groups)
                yield return group;
            foreach (TokenCollection collection in this.collections)
                foreach (TokenData group in collection)
                    yield return group;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>A token renamed by a change of a property: its old and new names.</summary>
    public class RenamedToken
    {
        public RenamedToken(string oldName, string newName)
        {
            this.OldName = oldName;
            this.NewName = newName;
        }

        /// <summary>A token that keeps its name but now stands for values of other meta types.</summary>
        public RenamedToken(string oldName, string newName, TokenMetaTypes oldMetaTypes, TokenMetaTypes newMetaTypes)
            : this(oldName, newName)
        {
            this.OldMetaTypes = oldMetaTypes;
            this.NewMetaTypes = newMetaTypes;
        }

        public string OldName { get; private set; }

        public string NewName { get; private set; }

        public TokenMetaTypes OldMetaTypes { get; private set; }

        public TokenMetaTypes NewMetaTypes { get; private set; }
    }

    /// <summary>An activity that offers tokens of its own.</summary>
    public interface IManageTokens
    {
        IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo);
    }

    /// <summary>Gives tokens that depend on the activity's settings, as the activity is now.</summary>
    public interface IDynamicTokenProvider
    {
        List<Token> GetTokens(IActivityProxyEx activity, CultureInfo cultureInfo);
    }

    /// <summary>The property's tokens are given by an IDynamicTokenProvider of the type named.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class DynamicActivityTokenAttribute : Attribute
    {
        public DynamicActivityTokenAttribute(Type providerType)
        {
            this.ProviderType = providerType;
        }

        public Type ProviderType { get; private set; }

        /// <summary>The activity itself may use the tokens (not only the activities after it).</summary>
        public bool VisibleToSelf { get; set; }
    }

    /// <summary>An activity told when a token it uses now stands for another kind of value.</summary>
    public interface ITokenRedefinedTarget
    {
        void OnTokenRedefined(RenamedToken token, IActivityProxyEx source);
    }

    /// <summary>An activity whose property changes can rename tokens that others use.</summary>
    public interface ITokenRenamedSource
    {
        IEnumerable<RenamedToken> GetRenamedTokens(string propertyName, object oldValue, object newValue);
    }

    /// <summary>An activity that uses tokens in its properties and follows their renames.</summary>
    public interface ITokenRenamedTarget
    {
        void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data);
    }

    /// <summary>Token helpers of the activity proxies.</summary>
    public static class ActivityTokenUtil
    {
        /// <summary>
        /// Rewrites every token in the text whose name (or, for an activity rename, whose activity
        /// prefix) is oldName so that it uses newName; true when anything changed. The text's tokens,
        /// when given, spare parsing it again.
        /// </summary>
        public static bool UpdateNameOfTokens(string text, string oldName, string newName, TokenRenamedPart part, object data, out string newText, List<TokenParserMatch> tokenMatches = null)
        {
            newText = text;
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldName) || string.Equals(oldName, newName, StringComparison.Ordinal))
                return false;
            List<TokenParserMatch> matches = tokenMatches ?? TokenParser.RetrieveTokens(text);
            if (matches.Count == 0)
                return false;
            StringBuilder result = new StringBuilder();
            int position = 0;
            bool changed = false;
            foreach (TokenParserMatch match in matches)
            {
                string name = match.TokenName;
                string renamed = null;
                if (part == TokenRenamedPart.ActivityName || part == TokenRenamedPart.ProxyName)
                {
                    if (name.StartsWith(oldName + "_", StringComparison.OrdinalIgnoreCase))
                        renamed = newName + name.Substring(oldName.Length);
                }
                else if (string.Equals(name, oldName, StringComparison.OrdinalIgnoreCase))
                {
                    renamed = newName;
                }
                if (renamed == null)
                    continue;
                string token = match.DelimitedFullTokenName;
                int nameAt = token.IndexOf(name, StringComparison.Ordinal);
                result.Append(text, position, match.StartIndex - position);
                result.Append(nameAt < 0 ? TokenParser.CreateToken(renamed) : token.Substring(0, nameAt) + renamed + token.Substring(nameAt + name.Length));
                position = match.EndIndex + 1;
                changed = true;
            }
            if (!changed)
                return false;
            result.Append(text, position, text.Length - position);
            newText = result.ToString();
            return true;
        }

        /// <summary>The tokens that the activity declares (token attributes on its class) and manages (IManageTokens).</summary>
        public static List<Token> GetDeclaredTokens(IActivityProxyEx activity, CultureInfo cultureInfo)
        {
            List<Token> tokens = new List<Token>();
            foreach (Obnevio.Workflow.Activities.TokenAttributeBase attribute in activity.GetType().GetCustomAttributes(typeof(Obnevio.Workflow.Activities.TokenAttributeBase), true))
                tokens.Add(attribute.CreateToken(activity, cultureInfo));
            IManageTokens manager = activity as IManageTokens;
            if (manager != null)
                tokens.AddRange(manager.GetManagedTokens(cultureInfo));
            else if (activity is ActivityProxyEx)
                tokens.AddRange(((ActivityProxyEx)activity).GetManagedTokens(cultureInfo));
            IDynamicTokenProvider provider = activity as IDynamicTokenProvider;
            if (provider != null)
                tokens.AddRange(provider.GetTokens(activity, cultureInfo) ?? new List<Token>());
            Obnevio.Workflow.Activities.IPropertyTokens propertyTokens = activity as Obnevio.Workflow.Activities.IPropertyTokens;
            if (propertyTokens != null)
                foreach (Obnevio.Workflow.Activities.PropertyTokenAttribute attribute in propertyTokens.GetPropertyTokens())
                    tokens.Add(attribute.CreateToken(activity, cultureInfo));
            foreach (System.Reflection.PropertyInfo property in activity.GetType().GetProperties())
            {
                foreach (DynamicActivityTokenAttribute attribute in property.GetCustomAttributes(typeof(DynamicActivityTokenAttribute), true))
                    tokens.AddRange(((IDynamicTokenProvider)Activator.CreateInstance(attribute.ProviderType)).GetTokens(activity, cultureInfo) ?? new List<Token>());
                // A token declared on a property reads that property unless it names another path.
                foreach (Obnevio.Workflow.Activities.TokenAttributeBase attribute in property.GetCustomAttributes(typeof(Obnevio.Workflow.Activities.TokenAttributeBase), true))
                {
                    Obnevio.Workflow.Activities.PropertyTokenAttribute propertyToken = attribute as Obnevio.Workflow.Activities.PropertyTokenAttribute;
                    if (propertyToken != null)
                    {
                        propertyToken.BindingPath = propertyToken.BindingPath ?? property.Name;
                        propertyToken.Type = propertyToken.Type ?? property.PropertyType;
                    }
                    Token token = attribute.CreateToken(activity, cultureInfo);
                    if (!string.IsNullOrEmpty(token.Name))
                        tokens.Add(token);
                    if (propertyToken != null && propertyToken.IsParentToken)
                        tokens.AddRange(GetChildTokens(token, propertyToken, cultureInfo));
                }
            }
            ITokenFilter filter = activity as ITokenFilter;
            if (filter != null)
                tokens.RemoveAll(filter.FilterToken);
            return tokens;
        }

        /// <summary>
        /// The tokens under a parent token: those its value's type declares on its properties, reading "Parent.Property",
        /// named after the parent token ("Parent_Child") unless it has no name or does not lend it (UseParentTokenName).
        /// </summary>
        private static IEnumerable<Token> GetChildTokens(Token parent, Obnevio.Workflow.Activities.PropertyTokenAttribute attribute, CultureInfo cultureInfo)
        {
            foreach (System.Reflection.PropertyInfo property in parent.TokenType.GetProperties())
            {
                foreach (Obnevio.Workflow.Activities.TokenAttributeBase child in property.GetCustomAttributes(typeof(Obnevio.Workflow.Activities.TokenAttributeBase), true))
                {
                    string name = attribute.UseParentTokenName && !string.IsNullOrEmpty(parent.Name) ? parent.Name + "_" + child.GetTokenName(cultureInfo) : child.GetTokenName(cultureInfo);
                    yield return new Token(parent.ActivityName, name, property.PropertyType, parent.Expression + "." + property.Name, child.MultiValued, child.MetaTypes);
                }
            }
        }

        /// <summary>The full names of the tokens that the other activities of the workflow offer.</summary>
        public static List<string> GetExistingTokenNames(IActivityProxyEx activity)
        {
            List<string> names = new List<string>();
            foreach (Token token in GetExistingTokens(activity))
                names.Add(token.FullName);
            return names;
        }

        /// <summary>The tokens offered by every activity of the workflow but the given one.</summary>
        public static List<Token> GetExistingTokens(IActivityProxyEx activity)
        {
            List<Token> tokens = new List<Token>();
            IActivityProxyEx root = activity == null ? null : (IActivityProxyEx)activity.RootActivity ?? activity;
            if (root == null)
                return tokens;
            foreach (IActivityProxyEx each in ActivityProxyEx.GetDescendants(root, true))
                if (each != activity)
                    tokens.AddRange(GetDeclaredTokens(each, CultureInfo.CurrentUICulture));
            return tokens;
        }

        /// <summary>
        /// Whether the token (named after the activity unless activityName is empty) is not among
        /// the existing names; error tells why when it is.
        /// </summary>
        public static bool IsTokenUnique(string activityName, string tokenName, IEnumerable<string> existingNames, out string error)
        {
            string fullName = string.IsNullOrEmpty(activityName) ? tokenName : activityName + "_" + tokenName;
            foreach (string name in existingNames)
            {
                if (string.Equals(name, fullName, StringComparison.OrdinalIgnoreCase) || string.Equals(name, tokenName, StringComparison.OrdinalIgnoreCase))
                {
                    error = string.Format(CultureInfo.CurrentCulture, "A token named '{0}' already exists in the workflow.", tokenName);
                    return false;
                }
            }
            error = null;
            return true;
        }

        /// <summary>
        /// The tokens renamed between the old and new token lists of a property: items at the same
        /// place whose names differ (lists of different lengths rename nothing).
        /// </summary>
        public static IEnumerable<RenamedToken> GetRenamedTokens<T>(IActivityProxyEx activity, IEnumerable<T> oldTokens, IEnumerable<T> newTokens) where T : IProxyToken
        {
            List<RenamedToken> renamed = new List<RenamedToken>();
            if (oldTokens == null || newTokens == null)
                return renamed;
            List<T> olds = new List<T>(oldTokens), news = new List<T>(newTokens);
            if (olds.Count != news.Count)
                return renamed;
            for (int i = 0; i < olds.Count; i++)
            {
                string oldName = Qualify(activity, olds[i]), newName = Qualify(activity, news[i]);
                if (!string.IsNullOrEmpty(olds[i].Name) && !string.Equals(olds[i].Name, news[i].Name, StringComparison.Ordinal))
                    renamed.Add(new RenamedToken(oldName, newName));
            }
            return renamed;
        }

        private static string Qualify(IActivityProxyEx activity, IProxyToken token)
        {
            return token.GlobalToken || activity == null ? token.Name : activity.SafeName + "_" + token.Name;
        }
    }

    /// <summary>
    /// A token of the "Prefix.Value" kind that an activity makes itself (the repository's fields under "Fields"): the
    /// prefix token, whose tokens LoadTokens gives when asked, or one of those, "Prefix.Value".
    /// </summary>
    public class CustomToken : Token
    {
        private readonly Func<string, List<Token>> loadTokens;

        public CustomToken(string activityName, string customTokenName, Type tokenType, Func<string, List<Token>> loadTokens)
            : base(activityName, customTokenName, tokenType, null)
        {
            this.loadTokens = loadTokens;
        }

        public CustomToken(string activityName, string value, string customTokenName, Type tokenType, string expression)
            : base(activityName, customTokenName + "." + value, tokenType, expression)
        {
        }

        /// <summary>The tokens under the prefix; none for one of them.</summary>
        public List<Token> LoadTokens()
        {
            return this.loadTokens == null ? new List<Token>() : this.loadTokens(this.Name);
        }
    }

    /// <summary>An activity that hides some of the tokens it declares, as its settings stand.</summary>
    public interface ITokenFilter
    {
        /// <summary>Whether the token is hidden.</summary>
        bool FilterToken(Token token);
    }
}
