/*
 * Design-time counterpart of PatternMatchingActivity. It holds the patterns in one
 * PatternMatchingOptions instance, exposes them as the PatternMatching property, serializes them
 * to XML and hands them to the runtime activity's Options property on Publish. It also declares
 * one token per pattern and rewrites token references inside patterns when tokens are renamed. It
 * validates that referenced tokens exist, and it re-runs that validation when the workflow's
 * tokens change, once Initialize has subscribed to the token service; Uninitialize removes that
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.PatternMatching.UI;

namespace Obnevio.Workflow.Activities.PatternMatching
{
    /// <summary>
    /// A Proxy for the <see cref="PatternMatchingActivity"/>
    /// </summary>
    [ProxyFor(typeof(PatternMatchingActivity))]
    [SRDisplayName("PatternMatchingActivity_Name")]
    [SRDescription("PatternMatchingActivity_Desc")]
    [CommonWorkflowCategory("CategoryTokens")]
    [SRBitmap("patternMatch")]
    [DesignerVisible(true)]
    [DefaultProperty("PatternMatching")]
    [HelpTopic("Pattern Matching")]
    [CombinedPropertiesSummary(PatternMatchingPropertyName)]
    public class PatternMatchingActivityProxy : ActivityProxyEx, IManageTokens, ITokenRenamedTarget, ITokenRenamedSource
    {
        /// <summary>
        /// The PatternMatching Property Name
        /// </summary>
        protected const string PatternMatchingPropertyName = "PatternMatching";
        /// <summary>
        /// Must equal the name registered for the runtime activity's Options dependency property,
        /// because Publish assigns by this name.
        /// </summary>
        const string OptionsPropertyName = "Options";
        /// <summary>
        /// The single store for the patterns: the property, serialization, validation, token
        /// management and Publish all use this same instance.
        /// </summary>
        PatternMatchingOptions options = new PatternMatchingOptions();

        /// <summary>
        /// Constructor for PatternMatchingActivityProxy.
        /// </summary>
        public PatternMatchingActivityProxy() : base() { }

        /// <summary>
        /// The Pattern Matching Options; representing all the different Regular Expression
        /// criteria to match against.
        /// </summary>
        [SRDisplayName("PatternMatchingActivity_PatternMatching_Name")]
        [Sortable(11)]
        [EditControl(typeof(PatternMatchingEditControl), false)]
        [ListSummary]
        public List<PatternMatchingInformation> PatternMatching
        {
            get
            {
                return options.Patterns;
            }
            set
            {
                // Compares references, so assigning the same list object again raises no change
                // notification even if its contents were edited.
                if (options.Patterns != value)
                {
                    List<PatternMatchingInformation> oldValue = options.Patterns;
                    options.Patterns = value;
                    OnPropertyChanged(PatternMatchingPropertyName, oldValue, options.Patterns);
                }
            }
        }

        /// <inheritdoc />
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            //Add TokenService Event Handler
            if (workflow.RootActivity != null)
            {
                // The handler is attached only when a root activity and its token service exist;
                // Uninitialize looks up the same service to detach it.
                IProxyTokenService tokenService = workflow.RootActivity.GetTokenService();
                if (tokenService != null)
                {
                    tokenService.TokensChanged += TokenService_TokensChanged;
                }
            }

        }

        /// <inheritdoc />
        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);
            //Remove TokenService Event Handler
            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = workflow.RootActivity.GetTokenService();
                if (tokenService != null)
                {
                    // Detaching mirrors Initialize, so the proxy stops revalidating once it leaves
                    // the workflow.
                    tokenService.TokensChanged -= TokenService_TokensChanged;
                }
            }
        }

        /// <inheritdoc/>
        public override Object GetProperty(String propertyName)
        {
            if (propertyName == PatternMatchingPropertyName)
            {
                return PatternMatching;
            }
            return base.GetProperty(propertyName);
        }

        /// <inheritdoc/>
        public override bool SetProperty(String propertyName, Object value)
        {
            if (propertyName == PatternMatchingPropertyName)
            {
                // The cast throws InvalidCastException for any value that is not a
                // List<PatternMatchingInformation>; null passes the cast.
                PatternMatching = (List<PatternMatchingInformation>)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <inheritdoc/>
        public override ReadOnlyCollection<String> GetPropertyNames()
        {
            // Copies the inherited names and appends PatternMatching, so callers see it alongside
            // the base properties.
            List<String> list = new List<String>(base.GetPropertyNames());
            list.Add(PatternMatchingPropertyName);
            return list.AsReadOnly();
        }

        /// <inheritdoc />
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Gives the runtime activity the same options object under the name "Options".
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }

        #region IManageTokens Members

        /// <inheritdoc />
        public IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            // Each pattern yields one token named by its TokenName and owned by this activity's
            // SafeName; an empty pattern list yields no tokens.
            List<Token> managedTokens = new List<Token>();
            foreach (PatternMatchingInformation pattern in PatternMatching)
            {
                // An AllMatchesMV pattern produces a string[] token flagged
                // OperatesWithMultiValue, while every other match type yields a single string; all
                // tokens are also marked durable.
                Type type = pattern.MatchType == PatternMatchingMatchType.AllMatchesMV ? typeof(string[]) : typeof(string);
                TokenMetaTypes tokenMetaTypes = TokenMetaTypes.String;
                TokenMetaFlags flags = pattern.MatchType == PatternMatchingMatchType.AllMatchesMV ? TokenMetaFlags.OperatesWithMultiValue : TokenMetaFlags.None;
                flags = flags | TokenMetaFlags.DurableToken;
                managedTokens.Add(new Token(SafeName, pattern.TokenName, type, null, false, tokenMetaTypes, flags));
            }
            return managedTokens;
        }
        #endregion

        #region ITokenRenamedTarget Members

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // InputData is renamed, and token names inside RegExp are renamed when
            // ResolveTokensInPattern is set.
            List<PatternMatchingInformation> newValue = GetValueWithRenamedTokens(oldName, newName, part, data);
            // A null result means no pattern referred to the renamed token, so nothing is replaced
            // or refreshed.
            if (newValue != null)
            {
                // The field is replaced directly instead of through the PatternMatching setter, so
                // no property-changed notification is raised; the calls below refresh the display,
                // summary and validation instead.
                options.Patterns = newValue;
                NotifyPropertyRefresh(PatternMatchingPropertyName, true, false, true);
                Description.RefreshSummary();
                RefreshPropertyValidationErrors(PatternMatchingPropertyName);
            }
        }

        /// <summary>
        /// Returns a new list with a clone for every pattern whose text changed and the same
        /// instance for every other pattern, or null if none changed. With patterns A and B where
        /// only A's InputData uses the old name, the result is a clone of A with updated input,
        /// followed by B itself.
        /// </summary>
        private List<PatternMatchingInformation> GetValueWithRenamedTokens(string oldName, string newName, TokenRenamedPart part, object data)
        {
            bool anyChanged = false;
            List<PatternMatchingInformation> newValue = new List<PatternMatchingInformation>();
            foreach (PatternMatchingInformation patternInfo in options.Patterns)
            {
                string newInputData;
                // Starts as the current expression because the out argument below is not assigned
                // when ResolveTokensInPattern is false and the && short-circuits.
                string newRegExp = patternInfo.RegExp;
                bool inputChanged = ActivityTokenUtil.UpdateNameOfTokens(patternInfo.InputData, oldName, newName, part, data, out newInputData);
                // Token names inside the expression are rewritten only when the expression is
                // token-resolved at run time.
                bool regExpChanged = patternInfo.ResolveTokensInPattern && ActivityTokenUtil.UpdateNameOfTokens(patternInfo.RegExp, oldName, newName, part, data, out newRegExp);
                if (inputChanged || regExpChanged)
                {
                    // Cloning leaves the original entry untouched, so the old list keeps its old
                    // values.
                    PatternMatchingInformation newPatternInfo = patternInfo.Clone();
                    if (inputChanged)
                    {
                        newPatternInfo.InputData = newInputData;
                    }
                    if (regExpChanged)
                    {
                        newPatternInfo.RegExp = newRegExp;
                    }
                    newValue.Add(newPatternInfo);
                    anyChanged = true;
                }
                else
                {
                    newValue.Add(patternInfo);
                }
            }

            if (anyChanged)
            {
                return newValue;
            }
            return null;
        }
        #endregion

        #region ITokenRenamedSource Members

        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, Object oldValue, Object newValue)
        {
            if (propertyName == PatternMatchingPropertyName)
            {
                // Only the PatternMatching property reports renamed tokens; both values are
                // treated as sequences of IProxyToken, and any other property yields null.
                return ActivityTokenUtil.GetRenamedTokens(this, (IEnumerable<IProxyToken>)oldValue, (IEnumerable<IProxyToken>)newValue);
            }
            return null;
        }
        #endregion

        #region Serializing

        /// <inheritdoc/>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Options are read after the base properties, in the same order that WriteProperties
            // writes them.
            options.ReadXml(reader, null, null);
        }

        /// <inheritdoc/>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Written after the base properties; ReadProperties depends on this order.
            options.WriteXml(writer, null);
        }
        #endregion

        #region Validation
        /// <inheritdoc />
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == PatternMatchingPropertyName)
            {
                // A missing or empty list is an error, and the per-pattern checks are skipped.
                if (PatternMatching == null || PatternMatching.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_RegularExpressionNotSet);
                }
                else
                {
                    // Names already known in the workflow; the checks below compare against them
                    // case-insensitively under the current culture.
                    List<string> existingTokenNames = ActivityTokenUtil.GetExistingTokenNames(this);
                    foreach (PatternMatchingInformation patternInfo in options.Patterns)
                    {
                        List<TokenParserMatch> inputDataMatches = TokenParser.RetrieveTokens(patternInfo.InputData);
                        foreach (TokenParserMatch tokenNameMatch in inputDataMatches)
                        {
                            if (!existingTokenNames.Contains(tokenNameMatch.TokenName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                // An unresolvable token in the input is only a warning, naming the
                                // token and the pattern's output token.
                                collection.AddWarning(ActivityWarnings.Validation_TokenCantBeResolved, tokenNameMatch.TokenName, patternInfo.TokenName);
                            }
                        }
                        // Tokens in the expression are checked only when they would be resolved at
                        // run time; this warning names the expression instead.
                        if (patternInfo.ResolveTokensInPattern)
                        {
                            inputDataMatches = TokenParser.RetrieveTokens(patternInfo.RegExp);
                            foreach (TokenParserMatch tokenNameMatch in inputDataMatches)
                            {
                                if (!existingTokenNames.Contains(tokenNameMatch.TokenName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    collection.AddWarning(ActivityWarnings.Validation_TokenCantBeResolved, tokenNameMatch.TokenName, patternInfo.RegExp);
                                }
                            }
                        }

                        // After the uniqueness check, this pattern's full token name, formatted
                        // from SafeName and TokenName, is added to the list, so patterns later in
                        // the list can reference it and are checked against it.
                        string message;
                        if (!ActivityTokenUtil.IsTokenUnique(SafeName, patternInfo.TokenName, existingTokenNames, out message))
                        {
                            collection.AddWarning(message);
                        }
                        //Will use the full name in validation
                            existingTokenNames.Add(String.Format(Resources.TokenFullNameFormat, SafeName, patternInfo.TokenName));
                    }
                }
            }
        }
        #endregion
        #region Property Changes
        /// <inheritdoc />
        protected override void OnPropertyChanged(string property, Object oldValue, Object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);
            // Full token names include SafeName, so renaming the activity changes which references
            // resolve, and the patterns are revalidated.
            if (property == "SafeName")
            {
                RefreshPropertyValidationErrors(PatternMatchingPropertyName);
            }
        }

        #endregion

        /// <summary>
        /// Runs when the workflow's tokens change, since a token added or removed elsewhere can
        /// change which pattern references resolve.
        /// </summary>
        void TokenService_TokensChanged(object sender, EventArgs e)
        {
            RefreshPropertyValidationErrors(PatternMatchingPropertyName);
        }
    }
}
