/*
 * Design-time proxy for a formula activity. It exposes the token list of an embedded
 * FormulaActivityOptions as the TokenProxies property, writes it with the proxy's properties,
 * validates it and publishes it. Two static maps, built once by reflecting over FunctionLibrary,
 * list the available functions by category and give each function's meta type. Publish parses
 * every token expression, looks up each referenced token among the tokens visible to the activity,
 * stores their types in the options and assigns the options to the Options property. Between
 * Initialize and Uninitialize it listens to the root's token service. It also rewrites expressions
 * when referenced tokens are renamed, and reports renames of its own tokens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Activities;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Globalization;
using System.IO;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Reflection;

using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Formula.Parser;
using Obnevio.Workflow.Activities.Formula.UI;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.Formula
{

    #region FormulaActivityProxy
    [Browsable(false)]
    [DesignerVisible(false)]
    public class FormulaActivityProxy : ActivityProxyEx, IManageTokens, ITokenRenamedSource, ITokenRenamedTarget
    {
        /// <summary>
        /// The one key used for property get/set, change notifications, rename events and
        /// validation refreshes of the token list.
        /// </summary>
        protected const string TokenProxiesPropertyName = "TokenProxies";

        /// <summary>
        /// The same options object lives for the whole life of the proxy; TokenProxies reads and
        /// writes its list, so what Publish assigns always carries the current tokens.
        /// </summary>
        private readonly FormulaActivityOptions options = new FormulaActivityOptions(); // the embedded activity options

        /// <summary>
        /// Both maps are filled once, when the type is first used, from the public methods of
        /// FunctionLibrary.
        /// </summary>
        public static readonly Dictionary<string, SortedSet<Tuple<string, string, string>>> InstructionsMap = GenerateInstructionsMap(typeof(FunctionLibrary));
        public static readonly Dictionary<string, TokenMetaTypes> MeatMetaTypesMap = GenerateMetaTypesMap(typeof(FunctionLibrary));

        /// <summary>
        /// Gets or sets the collection of items that will be evaluated. Each item is of
        /// type <see cref="FormulaTokenProxy"></see>.
        /// </summary>
        [Sortable(4)]
        [SRDisplayName("FormulaActivity_Options_Name")]
        [EditControl(typeof(FormulaTokensEditControl), false)]
        [ListSummary]
        public List<FormulaTokenProxy> TokenProxies
        {
            get { return options.FormulaTokenProxies; }
            set
            {
                // This is a reference comparison: assigning the same list object raises no change,
                // so edits made in place to the list are not reported through this setter.
                if (options.FormulaTokenProxies != value)
                {
                    var oldValue = options.FormulaTokenProxies;
                    options.FormulaTokenProxies = value;
                    OnPropertyChanged(TokenProxiesPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Collects the browsable methods of a library class that carry category, display name,
        /// description and instructions attributes.
        /// </summary>
        /// <param name="libraryClass">
        /// The public static class whose methods are inspected.
        /// </param>
        /// <returns>
        /// The key of the Dictionary is the category and the value of the Dictionary is the sorted
        /// set of display name, description and instructions of the methods in that category.
        /// </returns>
        public static Dictionary<string, SortedSet<Tuple<string, string, string>>> GenerateInstructionsMap(Type libraryClass)
        {
            Dictionary<string, SortedSet<Tuple<string, string, string>>> map = new Dictionary<string, SortedSet<Tuple<string, string, string>>>();
            // A method is kept when it has no Browsable attribute, or when every Browsable
            // attribute on it is true; a single Browsable(false) excludes it.
            foreach (var method in libraryClass.GetMethods()
                .Select(methodInfo => new { methodInfo = methodInfo, browsableAttributes = (BrowsableAttribute[])methodInfo.GetCustomAttributes(typeof(BrowsableAttribute), false) })
                .Where(a => a.browsableAttributes.IsEmpty() || a.browsableAttributes.All(browable => browable.Browsable))
                .Select(a => a.methodInfo))
            {
                var categoryAttrs = (CategoryAttribute[])method.GetCustomAttributes(typeof(CategoryAttribute), false); ;
                var displayNameAttrs = (SRDisplayNameAttribute[])method.GetCustomAttributes(typeof(SRDisplayNameAttribute), false);
                var descAttrs = (SRDescriptionAttribute[])method.GetCustomAttributes(typeof(SRDescriptionAttribute), false);
                var instAttrs = (InstructionsAttribute[])method.GetCustomAttributes(typeof(InstructionsAttribute), false);

                // Methods missing any one of the four attributes, including public methods
                // inherited from object, are skipped; only the first attribute of each kind is
                // used.
                if (categoryAttrs.Any() && displayNameAttrs.Any() && descAttrs.Any() && instAttrs.Any())
                {
                    var catKey = categoryAttrs.First().Category;
                    // The third item is SecondaryInstructions when it has non-whitespace text,
                    // otherwise Instructions.
                    Tuple<string, string, string> value = Tuple.Create(string.Format(displayNameAttrs.First().DisplayName), string.Format(descAttrs.First().Description),
                        string.IsNullOrWhiteSpace(instAttrs.First().SecondaryInstructions) ? instAttrs.First().Instructions : instAttrs.First().SecondaryInstructions);

                    SortedSet<Tuple<string, string, string>> sortedSet;
                    // Tuples sort by display name, then description, then instructions, and a
                    // tuple equal in all three to one already in the set is dropped.
                    if (map.TryGetValue(catKey, out sortedSet))
                    {
                        sortedSet.Add(value);
                    }
                    else
                    {
                        map[catKey] = new SortedSet<Tuple<string, string, string>>(new List<Tuple<string, string, string>> { value });
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Identify if the method information has the browser attribute and is true.
        /// </summary>
        /// <param name="libraryClass">
        /// The public static class you want to parse based on meta magic syntax.
        /// </param>
        /// <returns>
        /// The key of the Dictionary is the method name and the value of the Dictionary is the
        /// method's MetaType.
        /// </returns>
        public static Dictionary<string, TokenMetaTypes> GenerateMetaTypesMap(Type libraryClass)
        {
            // Uses the same Browsable filter as GenerateInstructionsMap but needs only a MetaType
            // attribute. Keys are culture-sensitive upper-cased method names, so overloads or
            // names differing only in case share one entry and the last one reflected wins.
            var map = new Dictionary<string, TokenMetaTypes>();
            foreach (var method in libraryClass.GetMethods()
                .Select(methodInfo => new { methodInfo = methodInfo, browsableAttributes = (BrowsableAttribute[])methodInfo.GetCustomAttributes(typeof(BrowsableAttribute), false) })
                .Where(a => a.browsableAttributes.IsEmpty() || a.browsableAttributes.All(browable => browable.Browsable))
                .Select(a => a.methodInfo))
            {
                var instAttrs = (InstructionsAttribute[])method.GetCustomAttributes(typeof(InstructionsAttribute), false); ;
                var typeAttrs = (MetaTypeAttribute[])method.GetCustomAttributes(typeof(MetaTypeAttribute), false);

                if (typeAttrs.Any())
                {
                    map[method.Name.ToUpper()] = typeAttrs.First().MetaType;
                }
            }
            return map;
        }

        /// <summary>
        /// Builds the list of meta types of the tokens used in the given expressions.
        /// </summary>
        /// <param name="expressions">The expressions to inspect</param>
        /// <param name="activityProxy"></param>
        /// <returns></returns>
        public static List<FormulaTokenType> GenerateTokenTypeList(IEnumerable<IHasExpression> expressions, ActivityProxyEx activityProxy)
        {
            //collect tokens
            List<TokenParserMatch> retrievedTokens = new List<TokenParserMatch>();
            // Tokens from all expressions are pooled before matching, so a name used in several
            // expressions still yields a single FormulaTokenType.
            foreach (IHasExpression item in expressions)
            {
                retrievedTokens.AddRange(TokenParser.RetrieveTokens(item.Expression));
            }
            return MatchTokenMetaTypes(retrievedTokens, FindAllTokens(activityProxy)).Select(pair => new FormulaTokenType(pair.Key, pair.Value)).ToList();
        }

        /// <summary>
        /// Context-activity tokens come first and the activity's own tokens after them, which is
        /// the order MatchTokenMetaTypes searches.
        /// </summary>
        public static List<Token> FindAllTokens(IActivityProxyEx activityProxy)
        {
            var tokenSet = activityProxy.GetTokenService();
            var result = tokenSet.RetrieveTokenDataFromContextActivity(activityProxy).GetAllTokens();
            result.AddRange(tokenSet.RetrieveActivityTokens(activityProxy, true).GetAllTokens());
            return result;
        }

        /// <summary>
        /// Maps each matched token, including its index tokens, to the meta type of the token it refers to.
        /// </summary>
        /// <param name="matches">
        /// Token parser's parsing result
        /// </param>
        /// <param name="allTokens">
        /// The tokens available to the activity
        /// </param>
        /// <returns>
        /// </returns>
        public static Dictionary<string, TokenMetaTypes> MatchTokenMetaTypes(IList<TokenParserMatch> matches, List<Token> allTokens)
        {
            // Null or empty input returns an empty map, which also ends the recursion over
            // IndexTokens. Keys are delimited full names, while lookup compares TokenName with
            // each token's FullName, ignoring case. A name that resolves to nothing maps to
            // Untyped.
            Dictionary<string, TokenMetaTypes> tokenMap = new Dictionary<string, TokenMetaTypes>();
            if ((matches == null) || matches.IsEmpty())
            {
                return tokenMap;
            }

            foreach (TokenParserMatch matched in matches)
            {
                tokenMap[matched.DelimitedFullTokenName] = TokenMetaTypes.Untyped;
                // If several tokens match, the first in allTokens wins, so a context token hides
                // an activity token of the same name.
                Token match = allTokens.Where(token => String.Compare(matched.TokenName, token.FullName, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();
                if (match != null)
                {
                    tokenMap[matched.DelimitedFullTokenName] = match.TypeFlags;
                }

                //tokens in arr[idx + string now] do the same thing
                tokenMap.AddRange(MatchTokenMetaTypes(matched.IndexTokens, allTokens), DuplicateKeyResolution.KeepFirst);
            }
            return tokenMap;
        }

        // IActivityProxyExImplementation
        #region IActivityProxyEx Implementation

        #region IActivityProxy Members

        public override object GetProperty(string propertyName)
        {
            if (propertyName == TokenProxiesPropertyName)
            {
                return TokenProxies;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other value type. Assigning through
        /// TokenProxies raises the usual change notification.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == TokenProxiesPropertyName)
            {
                TokenProxies = (List<FormulaTokenProxy>)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(TokenProxiesPropertyName);
            return propertyNames.AsReadOnly();
        }

        /// <summary>
        /// The type list is rebuilt from the current expressions on every publish, after
        /// base.Publish and before the options are handed to the publisher, so types from an
        /// earlier publish are never carried over.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            //should be returned before assign property
            options.FormulaTokenTypes = GenerateTokenTypeList(options.FormulaTokenProxies.ConvertAll<IHasExpression>(it => it), this);
            publisher.AssignToProperty(this, "Options", options);
        }

        public override void Initialize(IWorkflow workflow)
        {
            // Subscribes to token changes on the root's token service; the cast throws if the root
            // is not an IActivityProxyEx. Uninitialize removes the same handler, and the two must
            // stay paired or the proxy keeps getting events.
            base.Initialize(workflow);
            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = ((IActivityProxyEx)workflow.RootActivity).GetTokenService();
                if (tokenService != null)
                {
                    tokenService.TokensChanged += TokenServiceTokensChanged;
                }
            }
        }

        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);
            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = ((IActivityProxyEx)workflow.RootActivity).GetTokenService();
                if (tokenService != null)
                {
                    tokenService.TokensChanged -= TokenServiceTokensChanged;
                }
            }
        }

        #endregion

        #region IManageTokens Members

        /// <summary>
        /// Yields one token per formula token, each generated with the activity's SafeName; an
        /// absent list gives an empty sequence.
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            List<Token> tokens = new List<Token>();
            if ((options != null) && (options.FormulaTokenProxies != null))
            {
                tokens.AddRange(options.FormulaTokenProxies.Select(tokenProxy => tokenProxy.GenerateToken(this.SafeName)));
            }
            return tokens;
        }
        #endregion

        #region ITokenRenamedSource Members

        /// <summary>
        /// Returns null, not an empty sequence, for any property other than TokenProxies.
        /// </summary>
        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == TokenProxiesPropertyName)
            {
                return ActivityTokenUtil.GetRenamedTokens(this, (List<FormulaTokenProxy>)oldValue, (List<FormulaTokenProxy>)newValue);
            }

            return null;
        }

        #endregion

        #region ITokenRenamedTarget Members

        /// <summary>
        /// Builds a new list in which each proxy whose expression changed is replaced by a new
        /// proxy with the same name, id and meta types, and unchanged proxies are reused. The list
        /// is swapped only if something changed. The swap bypasses the TokenProxies setter, so no
        /// change or rename event is raised; the display, summary and validation are refreshed here
        /// instead.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool isChanged = false;
            List<FormulaTokenProxy> tempTokenProxies = new List<FormulaTokenProxy>();
            if (options.FormulaTokenProxies == null)
            {
                return;
            }
            foreach (FormulaTokenProxy match in options.FormulaTokenProxies)
            {
                string tempExpression;
                if (ActivityTokenUtil.UpdateNameOfTokens(match.Expression, oldName, newName, part, data, out tempExpression))
                {
                    tempTokenProxies.Add(new FormulaTokenProxy(match.TokenName, tempExpression, match.TokenId, match.MetaTypes));
                    isChanged = true;
                }
                else
                {
                    tempTokenProxies.Add(match);
                }
            }

            if (isChanged)
            {
                options.FormulaTokenProxies = tempTokenProxies;
                NotifyPropertyRefresh(TokenProxiesPropertyName, true, false, true);
                Description.RefreshSummary();
                RefreshPropertyValidationErrors(TokenProxiesPropertyName);
            }
        }
        #endregion
#endregion


        #region Xml Serialization

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Options are read after the base properties, with no version or provider, matching
            // the order WriteProperties uses. If the next element is not Options, ReadXml leaves
            // the tokens as they were.
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            options.WriteXml(writer, null);
        }

        #endregion


        #region Validation
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // An empty or null token list is an error. Otherwise each expression is checked for
            // names that do not resolve, and each token name for uniqueness.
            if (propertyName == TokenProxiesPropertyName)
            {
                if ((options == null) || (options.FormulaTokenProxies == null) || (options.FormulaTokenProxies.Count == 0))
                {
                    collection.AddError(ActivityWarnings.Validation_DateFormulaExpressionNotSet);
                }
                else
                {
                    List<string> existingTokenNames = this.GetExistingTokenNames();
                    foreach (FormulaTokenProxy tokenProxy in options.FormulaTokenProxies)
                    {
                        List<TokenParserMatch> matches = TokenParser.RetrieveTokens(tokenProxy.Expression);
                        // The Contains overload compares names using the current culture, ignoring
                        // case.
                        var invalidTokenMatches = matches.Where(token => !existingTokenNames.Contains(token.TokenName, StringComparison.CurrentCultureIgnoreCase));
                        foreach (var token in invalidTokenMatches)
                        {
                            collection.AddWarning(ActivityWarnings.Validation_TokenCantBeResolved, token.TokenName, tokenProxy.TokenName);
                        }

                        string validationMessage;
                        if (!ActivityTokenUtil.IsTokenUnique(this.SafeName, tokenProxy.TokenName, existingTokenNames, out validationMessage))
                        {
                            collection.AddWarning(validationMessage);
                        }

                        // Each token's full name is added only after it has been checked, so a
                        // later token can resolve names defined earlier in the list. For two
                        // tokens both named A, the second is checked by IsTokenUnique against a
                        // list that by then holds the first one's full name.
                        existingTokenNames.Add(string.Format(Resources.TokenFullNameFormat, this.SafeName, tokenProxy.TokenName));
                    }
                }
            }
        }

        #endregion

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);
            // Full token names are built from SafeName, so renaming the activity needs the token
            // list revalidated.
            if (property == "SafeName")
            {
                this.RefreshPropertyValidationErrors(TokenProxiesPropertyName);
            }
        }

        private void TokenServiceTokensChanged(object sender, EventArgs e)
        {
            // Any change in the workflow's token service can make references resolve or stop
            // resolving, so the token list is revalidated.
            RefreshPropertyValidationErrors(TokenProxiesPropertyName);
        }

    } // end FormulaActivityProxy
    #endregion
}
