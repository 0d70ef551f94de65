/*
 * Designer-side proxy for ReadJsonTaskActivity that keeps a ReadJsonOptions object and exposes its
 * input JSON string and its list of parsing options as editable properties; each setter raises a
 * change notification carrying the old and new values. The properties are read and written by
 * name, saved to and loaded from XML through the options object, and handed to the runtime
 * activity's Options property on Publish. GetManagedTokens declares a string token for each option
 * that makes its own token. OnTokenRenamed rewrites token references in the input and in each
 * option's surrogate token name and JPath expression. A separate validator passes those strings to
 * its base class's token checks.
 */
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.PatternMatching;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Json.UI;
using Obnevio.Workflow.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace Obnevio.Workflow.Activities.Json
{
    [ProxyFor(typeof(ReadJsonTaskActivity))]
    [SRDisplayName("ReadJsonActivity_Name")]
    [SRDescription("ReadJsonActivity_Desc")]
    [CommonWorkflowCategory("CategoryTokens")]
    [SRBitmap("readJSON")]
    [DesignerVisible(true)]
    [DefaultProperty("Options")]
    [HelpTopic("Resources/Activities/ReadJSON")]
    [SRFormatSummary("ReadJson_SummaryFormat", new string[] { InputJsonPropertyName, OptionsPropertyName })]
    [Designer(typeof(ReadJsonActivityValidator), typeof(LFValidatorBase))]
    public class ReadJsonActivityProxy : ActivityProxyEx, ITokenRenamedTarget, ITokenRenamedSource, IManageTokens
    {
        #region Member properties


        [SRDisplayName("ReadJsonActivity_Options_Name")]
        [EditControl(typeof(ReadJsonEditControl), false)]
        [Sortable(13)]
        [ListSummary]
        public List<JsonParsingOptions> Options
        {
            get
            {
                return options.ParsingOptionsList;
            }
            set
            {
                // Lists are compared by reference: assigning the same instance does nothing, while
                // a different list with equal items still raises OnPropertyChanged.
                if (options.ParsingOptionsList != value)
                {
                    var oldValue = options.ParsingOptionsList;
                    options.ParsingOptionsList = value;
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("ReadJson_JsonInputProperty_Name")]
        [EditControl(typeof(TokenTextboxEditControlEx), false, ConstructorArguments = new object[] { TokenMetaTypes.None, TokenMetaTypes.File })]
        [Sortable(11)]
        public string InputJson
        {
            get
            {
                return options.InputJson;
            }
            set
            {
                // Strings compare by value here, so assigning identical text raises no
                // notification.
                if (options.InputJson != value)
                {
                    var oldValue = options.InputJson;
                    options.InputJson = value;
                    OnPropertyChanged(InputJsonPropertyName, oldValue, value);
                }
            }
        }
        #endregion

        #region Serialization
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return Options;
            }
            else if (propertyName == InputJsonPropertyName)
            {
                return InputJson;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // The direct cast throws if the value is not a List<JsonParsingOptions>; a null
                // value is stored as is.
                Options = (List<JsonParsingOptions>)value;
                return true;
            }
            else if (propertyName == InputJsonPropertyName)
            {
                // The 'as' cast turns any non-string value into null instead of throwing.
                InputJson = value as string;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The result is the base names followed by Options and then InputJson.
            var propertyNames = new List<string>(base.GetPropertyNames())
            {
                OptionsPropertyName, InputJsonPropertyName
            };

            return propertyNames.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // The whole options object is assigned, including InputJson, because the runtime
            // activity has no separate input property.
            publisher.AssignToProperty(this, ReadJsonTaskActivity.OptionsPropertyName, options);
        }

        // Options that write to an existing surrogate token add nothing here. For example, with
        // one AllMatchesMV option and one FirstMatch option that both have GenerateToken set, the
        // result is a multivalue token and a single-value token, each owned under SafeName and
        // named by option.Name.
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            //Match tokens are created at runtime.
            var tokens = new List<Token>();
            foreach (var option in options.ParsingOptionsList)
            {
                if (option.GenerateToken)
                {
                    var tokenType = typeof(string);     // all output tokens are string type
                    var metaTypes = option.MetaTypes;
                    // AllMatchesMV is the only match type flagged multivalue, which matches the
                    // runtime storing a string array for that case and a single string otherwise.
                    var flags = option.MatchType == PatternMatchingMatchType.AllMatchesMV ?
                        TokenMetaFlags.IsMultivalue : TokenMetaFlags.None;
                    var token = new Token(SafeName, option.Name, tokenType, null, false, metaTypes, flags);
                    tokens.Add(token);
                }
            }
            return tokens;
        }

        public IEnumerable<RenamedToken> GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            // Only a change to the option list can rename tokens; every other property, InputJson
            // included, returns null.
            if (propertyName == OptionsPropertyName)
            {
                return ActivityTokenUtil.GetRenamedTokens(this,
                    (List<JsonParsingOptions>)oldValue, (List<JsonParsingOptions>)newValue);
            }
            else
                return null;
        }

        protected override void ReadProperties(XmlReader reader)
        {
            // Base properties are read first and then the options, the same order WriteProperties
            // writes them in.
            base.ReadProperties(reader);
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            options.WriteXml(writer, null);
        }

        #endregion

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == OptionsPropertyName)
            {
                // An empty or null list is an error. A duplicate token name is only a warning.
                if (Options == null || Options.Count == 0)
                {
                    collection.AddError(ActivityWarnings.ReadJsonValidation_NoExpressions);
                }
                else
                {
                    // The existing token names are fetched once, before the loop, and every
                    // generating option is checked against that same set.
                    var existingTokenNames = ActivityTokenUtil.GetExistingTokenNames(this);
                    foreach (var option in options.ParsingOptionsList)
                    {
                        if (option.GenerateToken)
                        {
                            string error;
                            var isValid = ActivityTokenUtil.IsTokenUnique(SafeName, option.Name, existingTokenNames, out error);
                            if (!isValid)
                                collection.AddWarning(error);
                        }
                    }
                }
            }
            // This is a separate if rather than an else-if, but the two names differ, so at most
            // one branch runs per call.
            if (propertyName == InputJsonPropertyName)
            {
                if (string.IsNullOrWhiteSpace(InputJson))
                {
                    collection.AddError(ActivityWarnings.Validation_ReadJsonJsonFieldInvalid);
                }
            }

        }

        #region ITokenRenamedTarget implementation

        // Both new values are computed before either is applied. Each property that changed gets a
        // refresh and revalidation, and the summary is refreshed once if either changed.
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            var newOptions = GetValueWithRenamedTokens(oldName, newName, part, data);
            string newInputJson = null;
            // A null input is never passed to UpdateNameOfTokens and stays null.
            if (options.InputJson != null)
            {
                string s;
                if (ActivityTokenUtil.UpdateNameOfTokens(options.InputJson, oldName, newName, part, data, out s))
                    newInputJson = s;
            }
            bool notify = false;
            if (newOptions != null)
            {
                notify = true;
                // The backing list is replaced directly instead of through the Options setter, so
                // no OnPropertyChanged fires; NotifyPropertyRefresh reports the change instead.
                options.ParsingOptionsList = newOptions;
                NotifyPropertyRefresh(OptionsPropertyName, true, false, true);
                RefreshPropertyValidationErrors(OptionsPropertyName);
            }
            if (newInputJson != null)
            {
                notify = true;
                options.InputJson = newInputJson;
                NotifyPropertyRefresh(InputJsonPropertyName, true, false, true);
                RefreshPropertyValidationErrors(InputJsonPropertyName);
            }
            if (notify)
                Description.RefreshSummary();
        }

        #endregion

        // Returns null when no option refers to the renamed token, which tells the caller to skip
        // the refresh. For example, with three options where only the second's JPath uses the old
        // name, the new list holds the original objects at positions 0 and 2 and an updated clone
        // at 1.
        private List<JsonParsingOptions> GetValueWithRenamedTokens(string oldName, string newName, TokenRenamedPart part, object data)
        {
            var modified = false;
            var newOptions = new List<JsonParsingOptions>();

            foreach (var option in options.ParsingOptionsList)
            {
                // Each option is cloned so the current list is never modified, even though the
                // clone is kept only when something changed.
                var newOption = option.Clone();

                bool changed = false;
                string s;
                if (ActivityTokenUtil.UpdateNameOfTokens(option.SurrogateTokenName, oldName, newName, part, data, out s))
                {
                    newOption.SurrogateTokenName = s;
                    modified = true;
                    changed = true;
                }
                if (ActivityTokenUtil.UpdateNameOfTokens(option.JPathExpression, oldName, newName, part, data, out s))
                {
                    newOption.JPathExpression = s;
                    modified = true;
                    changed = true;
                }

                newOptions.Add(changed ? newOption : option);
            }

            if (modified)
            {
                return newOptions;
            }
            else
            {
                return null;
            }
        }

        // The reference never changes; the setters change the object's contents, and Publish
        // passes this same object on.
        private readonly ReadJsonOptions options = new ReadJsonOptions();
        protected const string OptionsPropertyName = "Options";
        protected const string InputJsonPropertyName = "InputJson";
    }

    

    /// <summary>
    /// Needs no profile. It validates the token strings the proxy holds.
    /// </summary>
    public class ReadJsonActivityValidator : TokenValidatorBase
    {
        public override bool RequiresProfile()
        {
            return false;
        }

        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            var proxy = context.Proxy as ReadJsonActivityProxy;
            if (proxy == null) return;

            ValidateTokenString(context, proxy.InputJson, null, null);

            // Every option's JPath is checked. The surrogate name is checked only when the option
            // writes to an existing token instead of making its own.
            foreach (var option in proxy.Options)
            {
                ValidateTokenString(context, option.JPathExpression, option.Name, null);
                if (!option.GenerateToken)
                {
                    ValidateTokenString(context, option.SurrogateTokenName, option.Name, null);
                    if (option.MatchType == PatternMatchingMatchType.AllMatchesMV)
                    {
                        // Only the first token found in the surrogate name has to be multivalue;
                        // any further tokens are not checked.
                        var tokens = TokenParser.RetrieveTokens(option.SurrogateTokenName);
                        if (tokens != null && tokens.Count > 0)
                        {
                            //This may be an over-simplification. Specifically, assumes the entire string is the single token.
                            ValidateTokenIsMultiValue(context, tokens[0], option.Name);
                        }
                    }
                }
            }
        }
    }
}
