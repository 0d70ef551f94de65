/*
 * Designer-side proxy for a workflow activity that assigns values to tokens, either declaring new
 * tokens or updating tokens declared by other activities. One list of CreateTokenInformation
 * entries, held in a CreateTokenOptions object, backs the editable CreateToken property.
 * TokensToCreate and TokensToUpdate are filtered views of that list, split on IsExistingToken. The
 * options object is read and written as XML and handed to the publisher as a whole. Validation
 * checks each entry and every token reference in its values, and the rename handlers rewrite
 * entries when a token or activity name changes. Initialize hooks the root token service's
 * TokensChanged event so validation reruns, and Uninitialize unhooks it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Obnevio.Serialization;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Obnevio.Workflow.Activities.CreateToken
{
    [ProxyFor(typeof(CreateTokenActivity))]
    [SRDisplayName("CreateTokenActivity_Name")]
    [SRDescription("CreateTokenActivity_Desc")]
    [CommonWorkflowCategory("CategoryTokens")]
    [SRBitmap("createTokens")]
    [Obnevio.ComponentModel.DesignerVisible(true)]
    [DefaultProperty("CreateToken")]
    [Obnevio.ComponentModel.HelpTopic("Assign Token Values")]
    [CombinedPropertiesSummary(TokensToCreatePropertyName, TokensToUpdatePropertyName)]
    public class CreateTokenActivityProxy : ActivityProxyEx, IManageTokens, ITokenRenamedTarget, ITokenRenamedSource, ICanSetTokenValues
    {
        #region Constants and Fields

        protected const string CreateTokenPropertyName = "CreateToken";
        /// <summary>
        /// Used only by Publish, which assigns the whole options object under this name.
        /// </summary>
        private const string OptionsPropertyName = "Options";
        /// <summary>
        /// These two names can be read through GetProperty but are not listed by GetPropertyNames
        /// and are rejected by SetProperty, which passes them to the base.
        /// </summary>
        private const string TokensToCreatePropertyName = "TokensToCreate";
        private const string TokensToUpdatePropertyName = "TokensToUpdate";

        /// <summary>
        /// Every member reads the entry list through this object; the rename handler replaces its
        /// list directly rather than going through the CreateToken setter.
        /// </summary>
        private CreateTokenOptions options = new CreateTokenOptions();

        #endregion

        #region Public Properties

        /// <summary>
        /// Sets the tokens or updates their values
        /// </summary>
        [SRDisplayName("CreateTokenActivity_CreateToken_Name")]
        [Obnevio.ComponentModel.SortableAttribute(11)]
        [Obnevio.ComponentModel.EditControl(typeof(Activities.CreateToken.UI.CreateTokenEditControl), false)]
        public List<CreateTokenInformation> CreateToken
        {
            get { return this.options.CreateTokens; }
            set
            {
                // Assigning the same list instance again raises no change, so a list edited in
                // place and assigned back produces no notification.
                if (!Object.ReferenceEquals(options.CreateTokens, value))
                {
                    List<CreateTokenInformation> oldValue = options.CreateTokens;
                    options.CreateTokens = value;
                    OnPropertyChanged(CreateTokenPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// List of new Tokens To Create
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [SRListSummary("CreateTokens", UseBullets = true)]
        public List<CreateTokenInformation> TokensToCreate
        {
            get
            {
                // A new list is built on each call, so adding to or removing from it leaves
                // options untouched, but the entries are the same objects.
                // OnAnyActivitySafeNameChanged relies on this to edit entries in place.
                List<CreateTokenInformation> newTokens = new List<CreateTokenInformation>();
                foreach (CreateTokenInformation info in options.CreateTokens)
                {
                    if (info.IsExistingToken == false)
                        newTokens.Add(info);
                }
                return newTokens;
            }
        }

        /// <summary>
        /// List of new Existing Tokens To Update
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [SRListSummary("UpdateTokens", UseBullets = true)]
        public List<CreateTokenInformation> TokensToUpdate
        {
            get
            {
                List<CreateTokenInformation> existingTokens = new List<CreateTokenInformation>();
                foreach (CreateTokenInformation info in options.CreateTokens)
                {
                    if (info.IsExistingToken)
                        existingTokens.Add(info);
                }
                return existingTokens;
            }
        }

        #endregion

        #region Constructors, Initializers and Uninitializers

        public CreateTokenActivityProxy()
        {
            // We need to change all our references to the old activity name when the safe name changes
            SubscribeToAnyActivitySafeNameChanged = true;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// To hide in designer
        /// </summary>
        [Obnevio.ComponentModel.DesignerVisible(false)]
        internal string PreviousEditedActivity { get; set; }

        #endregion

        #region Protected Methods

        public override object GetProperty(string propertyName)
        {
            if (propertyName == CreateTokenPropertyName)
            {
                return this.CreateToken;
            }
            else if (propertyName == TokensToCreatePropertyName)
            {
                return this.TokensToCreate;
            }
            else if (propertyName == TokensToUpdatePropertyName)
            {
                return this.TokensToUpdate;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        /// <summary>
        /// Only CreateToken is settable here; a value of another type throws InvalidCastException
        /// on the cast, while null passes the cast and is stored.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == CreateTokenPropertyName)
            {
                this.CreateToken = (List<CreateTokenInformation>)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(CreateTokenPropertyName);
            return propertyNames.AsReadOnly();
        }

        /// <summary>
        /// Publishes this object
        /// </summary>
        /// <param name="publisher"></param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The base publishes first, then the whole options object rather than the individual
            // properties.
            publisher.AssignToProperty(this, OptionsPropertyName, this.options);
        }

        /// <summary>
        /// Prepares the proxy
        /// </summary>
        /// <param name="workflow"></param>
        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);

            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = workflow.RootActivity.GetTokenService();
                if (tokenService != null)
                {
                    // Keeps validation current when tokens elsewhere in the workflow change; see
                    // TokenService_TokensChanged.
                    tokenService.TokensChanged += new EventHandler(TokenService_TokensChanged);
                }
            }
        }

        /// <summary>
        /// Uninizializes the proxy
        /// </summary>
        /// <param name="workflow"></param>
        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);

            if (workflow.RootActivity != null)
            {
                IProxyTokenService tokenService = workflow.RootActivity.GetTokenService();
                if (tokenService != null)
                {
                    // A new delegate over the same target and method compares equal to the one
                    // added in Initialize, so this removes it; if Initialize found no service,
                    // nothing was added and this does nothing.
                    tokenService.TokensChanged -= new EventHandler(TokenService_TokensChanged);
                }
            }
        }

        /// <summary>
        /// Reads the properties
        /// </summary>
        /// <param name="reader"></param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // The options are read after the base properties, in the same order WriteProperties
            // writes them; changing the order in only one of the two would break reading.
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes the properties
        /// </summary>
        /// <param name="writer"></param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            options.WriteXml(writer, null);
        }

        /// <summary>
        /// An empty or null list is an error. Otherwise each entry's values are scanned for
        /// unresolved references, then existing-token entries are matched against declared tokens
        /// and new-token entries are checked for uniqueness.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            string str = null;
            base.ValidateProperty(propertyName, collection);
            if (propertyName == CreateTokenPropertyName)
            {
                if (CreateToken == null || CreateToken.Count == 0)
                {
                    collection.AddError(ActivityWarnings.CreateTokenActivity_NoTokens);
                }
                else
                {
                    // Find out the tokens with unique names
                    List<Token> existing = ActivityTokenUtil.GetExistingTokens(this);
                    // Matching here ignores case, while the Find calls below use case-sensitive
                    // ==.
                    HashSet<string> existingNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    if (existing != null)
                    {
                        foreach (Token token in existing)
                        {
                            existingNames.Add(token.FullName);
                        }
                    }

                    foreach (CreateTokenInformation token in CreateToken)
                    {
                        if (token != null)
                        {
                            foreach (string data in token.TokenValue)
                            {
                                List<TokenParserMatch> matches = TokenParser.RetrieveTokens(data);

                                foreach (TokenParserMatch match in matches)
                                {
                                    // References are checked against the names gathered so far,
                                    // and a new entry's own name is added only after its values
                                    // are checked. A reference to a token created by an earlier
                                    // entry resolves; one created by the same or a later entry
                                    // warns.
                                    ValidateToken(collection, existingNames, match, token.Title);
                                }
                            }

                            if (token.IsExistingToken)
                            {
                                // The declared token is looked up first by TokenName, then by
                                // FullTokenName.
                                Token matchingToken = existing != null ? existing.Find(x => x.FullName == token.TokenName) : null;
                                if (matchingToken == null)
                                {
                                    matchingToken = existing != null ? existing.Find(x => x.FullName == token.FullTokenName) : null;
                                }
                                if (matchingToken == null)
                                {
                                    // Example: a declared token "Form.Name" and an entry whose
                                    // TokenName is "form.name" fail both case-sensitive lookups
                                    // but pass this case-insensitive check, so no warning is
                                    // added. The entry still skips the checks below.
                                    if (!existingNames.Contains(token.TokenName))
                                    {
                                        collection.AddWarning(ActivityWarnings.CreateTokenActivity_TokenDoesntExist, token.FullTokenName);
                                    }
                                    continue;
                                }

                                if (token.IsMultivalued && !matchingToken.HasMetaFlag(TokenMetaFlags.Multivalued))
                                {
                                    // AppendToExistingTokenValues is true only when the entry is
                                    // also multivalued. Against a single-valued token, one value
                                    // with append off passes, while two values or append on is an
                                    // error.
                                    if (token.TokenValue.Length > 1 || token.AppendToExistingTokenValues)
                                    {
                                        collection.AddError(ActivityWarnings.CreateTokenActivity_TokenNotMultivalued, token.FullTokenName);
                                        // Skips the activity check so the entry yields only one
                                        // message.
                                        continue;
                                    }
                                }

                                // A mismatch is only a warning; OnAnyActivitySafeNameChanged and
                                // the rename handler keep ActivityName current.
                                if (matchingToken.ActivityName != token.ActivityName)
                                {
                                    collection.AddWarning(ActivityWarnings.CreateTokenActivity_TokenIsFromWrongActivity, token.FullTokenName);
                                }
                            }
                            else
                            {
                                if (!ActivityTokenUtil.IsTokenUnique(String.Empty, token.TokenName, existingNames, out str))
                                    collection.AddWarning(str);

                                // The name is added even when it is not unique; the set ignores
                                // the duplicate.
                                existingNames.Add(token.TokenName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recursive: checks the matched name, then every index token, then every token found by
        /// re-parsing each function argument. Each unresolved reference warns with the entry title,
        /// so a name used twice warns twice.
        /// </summary>
        private static void ValidateToken(IValidationErrorCollection collection, ISet<string> existingTokenNames, TokenParserMatch token, string title)
        {
            if (!existingTokenNames.Contains(token.TokenName))
            {
                collection.AddWarning(ActivityWarnings.Validation_TokenCantBeResolved, token.TokenName, title);
            }

            if (token.IndexTokens.Count > 0)
            {
                foreach (TokenParserMatch subToken in token.IndexTokens)
                {
                    ValidateToken(collection, existingTokenNames, subToken, title);
                }
            }

            foreach (TokenFunctionMatch function in token.TokenFunctions)
            {
                foreach (TokenFunctionParameter param in function.Arguments)
                {
                    foreach (TokenParserMatch subToken in TokenParser.RetrieveTokens(param.ParameterString))
                    {
                        ValidateToken(collection, existingTokenNames, subToken, title);
                    }
                }
            }
        }

        /// <summary>
        /// Updates only existing-token entries whose activity matches the old name. The entries are
        /// shared with options, so the change takes effect without a property change notification.
        /// </summary>
        protected override void OnAnyActivitySafeNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivitySafeNameChanged(activity, e);

            foreach (CreateTokenInformation token in this.TokensToUpdate)
            {
                if (token.IsExistingToken && token.ActivityName == e.OldValue)
                {
                    token.ActivityName = e.NewValue;
                }
            }
        }

        #endregion
        #region ITokenRenamedTarget Operations

        /// <summary>
        /// Builds a replacement list: changed entries become copies and unchanged ones keep the
        /// same instance. The list is swapped in only if at least one entry changed.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            bool toSet = false;

            List<CreateTokenInformation> tokens = new List<CreateTokenInformation>();
            foreach (CreateTokenInformation info in options.CreateTokens)
            {
                bool toAdd = false;
                // Values are rewritten in a copy so an entry that turns out unchanged is left as
                // it was.
                string[] newInfoValue = (string[])info.TokenValue.Clone();
                string newName2 = info.TokenName;
                string newFullName = info.FullTokenName;
                string newActivityName = info.ActivityName;

                // Update Token Value
                string result;
                for (int i = 0; i < info.TokenValue.Length; i++)
                {
                    if (ActivityTokenUtil.UpdateNameOfTokens(info.TokenValue[i], oldName, newName, part, data, out result))
                    {
                        toAdd = true;
                        newInfoValue[i] = result;
                    }
                }

                // When the renamed token belongs to this entry's activity, oldName is either the
                // bare TokenName or the activity name plus one separator character before it.
                if (info.IsExistingToken && part == TokenRenamedPart.ActivityName && info.ActivityName == source.SafeName)
                {
                    if (info.TokenName == oldName)
                    {
                        newName2 = newName;
                    }
                    else if (oldName.Length > (info.ActivityName.Length + 1) && newName.Length > (info.ActivityName.Length + 1)
                        && info.TokenName == oldName.Substring(info.ActivityName.Length + 1))
                    {
                        // Example: ActivityName "Form" (length 4), oldName "Form.Name", newName
                        // "Form.Title": Substring(5) of oldName is "Name", which matches
                        // TokenName, so the new TokenName is "Title".
                        newName2 = newName.Substring(info.ActivityName.Length + 1);
                    }

                    int startLength = "%(".Length;
                    int endLength = ")".Length;
                    if (ActivityTokenUtil.UpdateNameOfTokens(TokenParser.CreateToken(newFullName, true), oldName, newName, part, data, out result))
                    {
                        // The full name is wrapped as a token, rewritten, then stripped of the
                        // "%(" and ")" lengths. Example: result "%(Form.Title)" (length 13) gives
                        // Substring(2, 10) = "Form.Title".
                        newFullName = result.Substring(startLength, result.Length - startLength - endLength);
                        toAdd = true;
                    }
                }
                else if (info.IsExistingToken && part == TokenRenamedPart.ProxyName && info.ActivityName == oldName)
                {
                    // When the renamed proxy is this entry's activity, the activity name is
                    // replaced. A full name containing the old name has that many leading
                    // characters replaced; for example, "Form" to "Entry" turns "Form.Name" into
                    // "Entry.Name".
                    newActivityName = newName;
                    toAdd = true;
                    if (newFullName.Contains(oldName))
                    {
                        newFullName = newName + newFullName.Substring(oldName.Length);
                    }
                }

                if (toAdd)
                {
                    // The copy constructor clones the value array, so the original entry is not
                    // changed.
                    CreateTokenInformation newInfo = new CreateTokenInformation(info);
                    newInfo.TokenValue = newInfoValue;
                    // For new-token entries, only the values change; their own name is left as is.
                    if (info.IsExistingToken)
                    {
                        newInfo.TokenName = newName2;
                        newInfo.ActivityName = newActivityName;
                        newInfo.FullTokenName = newFullName;
                    }
                    tokens.Add(newInfo);
                    toSet = true;
                }
                else
                {
                    tokens.Add(info);
                }
            }

            if (toSet)
            {
                // Keeps PreviousEditedActivity pointing at the same activity after the rename.
                if (PreviousEditedActivity == oldName)
                {
                    PreviousEditedActivity = newName;
                }

                // Assigned directly, bypassing the CreateToken setter, so no OnPropertyChanged is
                // raised; the refresh calls below update the designer, summary and validation
                // instead.
                options.CreateTokens = tokens;

                NotifyPropertyRefresh(CreateTokenPropertyName, true, false, true);
                Description.RefreshSummary();
                this.RefreshPropertyValidationErrors(CreateTokenPropertyName);
            }
        }

        IEnumerable<RenamedToken> ITokenRenamedSource.GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == CreateTokenPropertyName)
            {
                // The casts work because CreateTokenInformation implements IProxyToken and
                // IEnumerable<T> is covariant; null values pass through as null. Other properties
                // return null.
                return ActivityTokenUtil.GetRenamedTokens(this, (IEnumerable<IProxyToken>)oldValue, (IEnumerable<IProxyToken>)newValue);
            }
            return null;
        }
        #endregion

        #region ICanSetTokenValues Members

        System.Collections.ObjectModel.ReadOnlyCollection<ISetTokenValueInfo> ICanSetTokenValues.GetTokensBeingSet()
        {
            List<ISetTokenValueInfo> returnValue = new List<ISetTokenValueInfo>();

            // Only entries that update existing tokens are reported as being set; new tokens are
            // reported by GetManagedTokens.
            foreach (CreateTokenInformation token in this.TokensToUpdate)
            {
                returnValue.Add(token);
            }

            return returnValue.AsReadOnly();
        }
        #endregion

        #region IManageTokens Members

        /// <summary>
        /// Each new-token entry becomes a string Token owned by this activity's SafeName. It is
        /// flagged Settable and ShowInFindTokenControls, plus Multivalued when the entry is. A null
        /// list yields an empty result.
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(System.Globalization.CultureInfo cultureInfo)
        {
            List<Token> managedTokens = new List<Token>();

            if (CreateToken != null)
            {
                foreach (CreateTokenInformation info in this.CreateToken)
                {
                    if (info.IsExistingToken == false)
                    {
                        TokenMetaFlags metaFlags = TokenMetaFlags.Settable | TokenMetaFlags.ShowInFindTokenControls;
                        TokenMetaTypes types = info.TokenType;

                        if (info.IsMultivalued)
                            metaFlags |= TokenMetaFlags.Multivalued;

                        managedTokens.Add(new Obnevio.Workflow.ComponentModel.Token(SafeName, info.TokenName, typeof(String), null, true, types, metaFlags));
                    }
                }
            }

            return managedTokens;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// event to subscribe to the tokenService's event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TokenService_TokensChanged(object sender, EventArgs e)
        {
            // Reruns validation because a token added, removed or renamed elsewhere can change
            // which references resolve.
            this.RefreshPropertyValidationErrors(CreateTokenPropertyName);
        }
        #endregion

    }
}
