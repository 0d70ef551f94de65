/*
 * Holds the settings for a text-annotation step in two forms: one that is edited in the workflow
 * designer and one that runs during execution. The designer proxy exposes each setting as its own
 * property, but every one reads and writes a single shared TextAnnotationOptions. It persists
 * those options as XML, checks that tokens used in patterns exist, and keeps pattern text in step
 * when tokens are renamed. At run time the task activity copies the options and resolves tokens in
 * the patterns. It drops patterns that are empty or not fully resolved, and passes the rest to the
 * task. Afterwards it writes the match results back as the three tokens the proxy declares.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Xml;
using System.Reflection;
using System.Drawing;

using Obnevio.Collections;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Activities.Annotations.Runtime;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Annotations.TextAnnotation
{
    /*Summary[The TextAnnotation Activity applies an annotation to an EDM entry.]*/
    /*Summary[Use text annotations to redact hidden data such as personally identifiable information (PII) from scanned paper documents and electronic documents that are being imported into the Obnevio repository.]*/
    /*Summary[The text annotation can be applied to all text in a document or using patterns defined in the activity.]*/
    /*Summary[Supporting tokens in text annotation options increases automation of redacting content dynamically.]*/
    [DesignerVisible(true)]
    [ProxyFor(typeof(Obnevio.Workflow.Activities.Annotations.TextAnnotation.TextAnnotationTaskActivity))]
    [SRDisplayName("TextAnnotationActivity_Name")]
    [SRDescription("TextAnnotationActivity_Desc")]
    [CommonWorkflowCategoryAttribute("CategoryObnevio")]
    [SRBitmap("TextAnnotationActivityIcon")]
    [DefaultProperty(AnnotationPropertiesPropertyName)]
    [HelpTopic("Apply-Text-Annotation")]
    [SRFormatSummary("TextAnnotationActivity_Summary", "Options", "EntryInformation")]
    public class TextAnnotationActivityProxy : SingleEntryActivityProxy, IManageTokens, ITokenRenamedTarget
    {
        /// <summary>
        /// These strings are the keys that GetProperty, SetProperty and GetPropertyNames match on
        /// and that change notifications carry. The `new` modifier hides a base constant with the
        /// same name, so code in this class sees "Options".
        /// </summary>
        protected new const string OptionsPropertyName = "Options";
        protected const string PatternsPropertyName = "Patterns";
        protected const string AnnotationPropertiesPropertyName = "AnnotationProperties";
        protected const string AnnotationProtectionPropertyName = "AnnotationProtection";
        protected const string InflateAnnotationPropertyName = "InflateAnnotation";

        /// <summary>
        /// These four names have no designer editor of their own. They reach values nested inside
        /// the options object, or repeat one already reachable, and are used only through the
        /// string-keyed GetProperty and SetProperty lookups.
        /// </summary>
        protected const string AnnotationTypePropertyName = "AnnotationType";
        protected const string AnnotationColorPropertyName = "AnnotationColor";
        protected const string AnnotationPatternsPropertyName = "AnnotationPatterns";
        protected const string RedactionReasonPropertyName = "RedactionReason";

        /// <summary>
        /// The single backing store for every property below. Replacing this object through the
        /// Options setter changes all of them at once.
        /// </summary>
        TextAnnotationOptions options = new TextAnnotationOptions();

        #region Properties

        /// <summary>
        /// Hidden from the property grid. The setter swaps the whole options object in place
        /// without raising OnPropertyChanged, so editors bound to the individual properties are not
        /// notified.
        /// </summary>
        [Browsable(false)]
        [TextAnnotationSummary] // get user friendly String out
        public TextAnnotationOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
            }
        }

        [SRDisplayName("TextAnnotationActivity_AnnotationType_Name")]
        [EditControl(typeof(Obnevio.Workflow.Activities.Annotations.TextAnnotation.UI.TextAnnotationTypeEditControl), false)]
        [Sortable(11)]
        public TextAnnotationProperties AnnotationProperties
        {
            get
            {
                return this.options.AnnotationProperties;
            }
            set
            {
                // The check compares references, not contents. Assigning the same instance after
                // changing its fields raises no change event; assigning a new instance raises one
                // that carries both the old and new objects.
                if (!object.ReferenceEquals(this.options.AnnotationProperties, value))
                {
                    TextAnnotationProperties oldValue = this.options.AnnotationProperties;
                    this.options.AnnotationProperties = value;
                    this.OnPropertyChanged(AnnotationPropertiesPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Reads and writes straight into the current AnnotationProperties instance, so no change
        /// event is raised and the value travels with whichever instance is current.
        /// </summary>
        [Browsable(false)]
        public TextAnnotationType AnnotationType
        {
            get
            {
                return this.options.AnnotationProperties.AnnotationType;
            }
            set
            {
                this.options.AnnotationProperties.AnnotationType = value;
            }
        }

        /// <summary>
        /// Exposes the raw OLE integer that TextAnnotationProperties keeps behind its Color
        /// property, not a Color value.
        /// </summary>
        [Browsable(false)]
        public int AnnotationColor
        {
            get
            {
                return this.options.AnnotationProperties.ColorRaw;
            }
            set
            {
                this.options.AnnotationProperties.ColorRaw = value;
            }
        }

        [SRDisplayName("TextAnnotationActivity_PatternProperty_Name")]
        [EditControl(typeof(Obnevio.Workflow.Activities.Annotations.TextAnnotation.UI.TextToAnnotateEditControl), false)]
        [Sortable(13)]
        public List<TextAnnotationPattern> Patterns
        {
            get
            {
                return this.options.Patterns;
            }
            set
            {
                // As with AnnotationProperties, only a different list instance raises a change
                // event. Adding, removing or editing patterns in the existing list does not.
                if (!object.ReferenceEquals(this.options.Patterns, value))
                {
                    List<TextAnnotationPattern> oldValue = this.options.Patterns;
                    this.options.Patterns = value;
                    this.OnPropertyChanged(PatternsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Like AnnotationType, this passes through to the nested AnnotationProperties object
        /// without a change event.
        /// </summary>
        [Browsable(false)]
        public RedactionReason RedactionReason
        {
            get
            {
                return this.options.AnnotationProperties.RedactionReason;
            }
            set
            {
                this.options.AnnotationProperties.RedactionReason = value;
            }
        }

        /// <summary>
        /// The proxy itself never holds a value here. At run time the matching
        /// TextAnnotationTaskActivity.Annotation property receives the AnnotationInformation that
        /// ProcessResults copies from the task results.
        /// </summary>
        [SRDisplayName("Annotation_Binding_Name")]
        [Browsable(false)]
        [BindingSource(true)]
        [TNPropertyToken("AnnotationToken", IsParentToken = true)]
        public AnnotationInformation Annotation
        {
            get
            {
                //this temporarily exists until implicit bindings are supported
                return null;
            }
        }

        /// <summary>
        /// Only adds designer attributes; the value is stored and read entirely by the base class.
        /// </summary>
        [SRDisplayName("EntryToAnnotate")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SingleEntrySummary()]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                return base.EntryInformation;
            }
            set
            {
                base.EntryInformation = value;
            }
        }

        [SRDisplayName("TextAnnotationActivity_InflateProperty_Name")]
        [SRInstructions("TextAnnotationActivity_InflateProperty_Inst")]
        [EditControl(typeof(Obnevio.UI.EditPanel.EditCheckboxControl), ShowInstructions = false)]
        [Sortable(15)]
        public bool InflateAnnotation
        {
            get
            {
                return this.options.InflateAnnotation;
            }
            set
            {
                // Compares by value, so setting the current value again raises no change event.
                if (this.options.InflateAnnotation != value)
                {
                    bool oldValue = this.options.InflateAnnotation;
                    this.options.InflateAnnotation = value;
                    this.OnPropertyChanged(InflateAnnotationPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Edited as a radio-button group built from the values of AnnotationSecurityType; like
        /// InflateAnnotation, it raises a change event only on a real change.
        /// </summary>
        [SRDisplayName("TextAnnotation_AnnotationProtection_Name")]
        [EditControl(typeof(Obnevio.UI.EditPanel.EditRadioEnumControl), false, ConstructorArguments = new object[] { typeof(AnnotationSecurityType) })]
        [Sortable(17)]
        public AnnotationSecurityType AnnotationProtection
        {
            get
            {
                return this.options.SecurityType;
            }
            set
            {
                if (this.options.SecurityType != value)
                {
                    AnnotationSecurityType oldValue = this.options.SecurityType;
                    this.options.SecurityType = value;
                    this.OnPropertyChanged(AnnotationProtectionPropertyName, oldValue, value);
                }
            }
        }
        #endregion

        #region Property Overrides

        /// <summary>
        /// Names are matched with an ordinal, case-sensitive comparison, so "patterns" falls
        /// through to the base class. "Patterns" and "AnnotationPatterns" both return the same list
        /// instance.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if ((String.Compare(propertyName, AnnotationPropertiesPropertyName, StringComparison.Ordinal) == 0))
            {
                return this.AnnotationProperties;
            }
            else if ((String.Compare(propertyName, PatternsPropertyName, StringComparison.Ordinal) == 0))
            {
                return this.Patterns;
            }
            else if ((String.Compare(propertyName, AnnotationProtectionPropertyName, StringComparison.Ordinal) == 0))
            {
                return this.AnnotationProtection;
            }
            else if ((String.Compare(propertyName, InflateAnnotationPropertyName, StringComparison.Ordinal) == 0))
            {
                return this.InflateAnnotation;
            }
            else if ((String.Compare(propertyName, "EntryInformation", StringComparison.Ordinal) == 0))
            {
                return this.EntryInformation;
            }
            else if ((String.Compare(propertyName, OptionsPropertyName, StringComparison.Ordinal) == 0))
            {
                return this.Options;
            }
            else if ((String.Compare(propertyName, AnnotationTypePropertyName, StringComparison.Ordinal) == 0))
            {
                return this.AnnotationType;
            }
            else if ((String.Compare(propertyName, AnnotationColorPropertyName, StringComparison.Ordinal) == 0))
            {
                return this.AnnotationColor;
            }
            else if ((String.Compare(propertyName, AnnotationPatternsPropertyName, StringComparison.Ordinal) == 0))
            {
                return this.Options.Patterns;
            }
            else if ((String.Compare(propertyName, RedactionReasonPropertyName, StringComparison.Ordinal) == 0))
            {
                return this.Options.AnnotationProperties.RedactionReason;
            }else

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Each branch casts the incoming object directly. A value of the wrong type throws
        /// InvalidCastException, and a null for the bool, int or enum cases throws when unboxed.
        /// Names handled here return true; unknown names are passed to the base class.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if ((String.Compare(propertyName, AnnotationPropertiesPropertyName, StringComparison.Ordinal) == 0))
            {
                this.AnnotationProperties = (TextAnnotationProperties)value;

                return true;
            }

            else if ((String.Compare(propertyName, PatternsPropertyName, StringComparison.Ordinal) == 0))
            {
                this.Patterns = (List<TextAnnotationPattern>)value;

                return true;
            }

            else if ((String.Compare(propertyName, AnnotationProtectionPropertyName, StringComparison.Ordinal) == 0))
            {
                this.AnnotationProtection = (AnnotationSecurityType)value;

                return true;
            }

            else if ((String.Compare(propertyName, InflateAnnotationPropertyName, StringComparison.Ordinal) == 0))
            {
                this.InflateAnnotation = (bool)value;

                return true;
            }

            else if ((String.Compare(propertyName, "EntryInformation", StringComparison.Ordinal) == 0))
            {
                this.EntryInformation = (EntryInformation82)value;

                return true;
            }

            else if ((String.Compare(propertyName, OptionsPropertyName, StringComparison.Ordinal) == 0))
            {
                this.Options = (TextAnnotationOptions)value;

                return true;
            }

            else if ((String.Compare(propertyName, AnnotationTypePropertyName, StringComparison.Ordinal) == 0))
            {
                this.AnnotationType = (TextAnnotationType)value;

                return true;
            }

            else if ((String.Compare(propertyName, AnnotationColorPropertyName, StringComparison.Ordinal) == 0))
            {
                this.AnnotationColor = (int)value;

                return true;
            }

            else if ((string.Compare(propertyName, AnnotationPatternsPropertyName, StringComparison.Ordinal) == 0))
            {
                this.options.Patterns = (List<TextAnnotationPattern>)value;
            }

            else if ((string.Compare(propertyName, RedactionReasonPropertyName, StringComparison.Ordinal) == 0))
            {
                this.options.AnnotationProperties.RedactionReason = (RedactionReason)value;
            }

            return base.SetProperty(propertyName, value);
        }
        #endregion

        #region Operations
        // Provide a list of property names that this activity proxy has.
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Base names come first, then the eight names this class adds. "Options" is not
            // listed, although GetProperty accepts it; the options object reaches the publisher
            // through Publish instead.
            List<string> propNames = new List<string>(base.GetPropertyNames());
            propNames.Add(AnnotationPropertiesPropertyName);
            propNames.Add(PatternsPropertyName);
            propNames.Add(AnnotationProtectionPropertyName);
            propNames.Add(InflateAnnotationPropertyName);
            propNames.Add(AnnotationTypePropertyName);
            propNames.Add(AnnotationColorPropertyName);
            propNames.Add(AnnotationPatternsPropertyName);
            propNames.Add(RedactionReasonPropertyName);

            return propNames.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // Base publishing runs first; then the complete options object is assigned so that
            // settings with no property of their own still reach the published workflow.
            base.Publish(publisher);

            // Each activity should always publish its options in case the options properties do not cover all options available.
            publisher.AssignToProperty(this, OptionsPropertyName, this.options);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            // The base properties must be read first so the reader is positioned on the Options
            // element. TextAnnotationOptions.ReadXml raises an unexpected-element error if it is
            // not.
            base.ReadProperties(reader);

            this.options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            // Must stay in the same order as ReadProperties: base properties first, then the
            // Options element.
            base.WriteProperties(writer);

            this.options.WriteXml(writer, null);

        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            // Only the Patterns property gets extra checks here. Other names get just the base
            // validation.
            base.ValidateProperty(propertyName, collection);
            
            // Ensure that if a token is used in a pattern that it resolves.
            if (propertyName == PatternsPropertyName)
            {
                // An empty pattern list is reported with AddError, even though the resource comes
                // from ActivityWarnings.
                if (this.options.Patterns.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_NoPatternsSelected);
                }
                else
                {
                    // Builds the set of token names visible to this activity once, so each token
                    // found in a pattern is looked up rather than searched for in a list.
                    List<string> availableTokenNames = ActivityTokenUtil.GetExistingTokenNames(this);
                    HashSet<string> possibleTokenNames = new HashSet<string>(availableTokenNames);
                    foreach (TextAnnotationPattern pattern in this.Options.Patterns)
                    {
                        // Patterns that do not allow tokens are never scanned, so token-like text
                        // in them is treated literally and raises no warning.
                        if (pattern.AllowTokens)
                        {
                            List<TokenParserMatch> tokenMatched = TokenParser.RetrieveTokens(pattern.Pattern);
                            foreach (TokenParserMatch match in tokenMatched)
                            {
                                // The lookup ignores case under the current culture. For example,
                                // a pattern that uses two tokens, only one of which exists,
                                // produces one warning naming the missing token and the pattern.
                                if (!possibleTokenNames.Contains(match.TokenName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    collection.AddWarning(
                                        ActivityWarnings.Validation_TokenCantBeResolved
                                        , match.TokenName, pattern.Name
                                        );
                                }
                            }
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Provide token information for the Text Annotation activity
        /// IManageTokens interface
        /// </summary>
        IEnumerable<Token> IManageTokens.GetManagedTokens(System.Globalization.CultureInfo culture)
        {
            // Note that the Match_Found meta type is set to ExternalBoolCondition to support
            // conditions on our token, even if it is a boolean type.
            Token matchFoundToken = new Token(SafeName, "Match_Found", typeof(bool), null, false, TokenMetaTypes.ExternalBoolCondition);

            // New tokens require defining the meta type, and localized display and description.
            Token numMatchesToken = new Token(SafeName, "Num_Matches", typeof(long), null, false, TokenMetaTypes.Int);

            // A multi value string token that contains the string of all annotated pages in the document.
            Token annotatedPagesToken = new Token(SafeName, "Annotated_Pages", typeof(string), null, false, TokenMetaTypes.Text);

            // The three token names here must match exactly the names ProcessResults uses in
            // SetTokenValue. All three are declared under this activity's SafeName.
            return new List<Token>(new Token[] { matchFoundToken, numMatchesToken, annotatedPagesToken });
        }

        /// <summary>
        /// Updates tokens used in the pattern of this activity when a parent, manage token, is renamed
        /// ITokenRenamedTarget interface
        /// </summary>
        /// <param name="oldName">The old name of the token.</param>
        /// <param name="newName">The new name of the token.</param>
        /// <param name="source">The Activity proxy that declared the token.</param>
        /// <param name="part">The token renamed part.</param>
        /// <param name="data">The data provided from the source renamed token.</param>
        public void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // Every pattern's text is passed to the rename helper. Only patterns that allow tokens
            // take the updated text, so a literal pattern containing the old name is left
            // unchanged.
            foreach (TextAnnotationPattern pattern in this.Options.Patterns)
            {
                string result;
                bool tokenChanged = ActivityTokenUtil.UpdateNameOfTokens(pattern.Pattern, oldName, newName, part, data, out result);

                if (tokenChanged && pattern.AllowTokens)
                {
                    pattern.Pattern = result;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The runtime side of the proxy. It turns the designed options into task options before the
    /// task runs, and turns the task results into the Annotation value and token values after it
    /// runs.
    /// </summary>
    public sealed class TextAnnotationTaskActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// The dependency property is registered under this name when the type is initialized.
        /// </summary>
        public static string AnnotationPropertyName = "Annotation";
        static DependencyProperty AnnotationProperty = DependencyProperty.Register(AnnotationPropertyName, typeof(AnnotationInformation), typeof(TextAnnotationTaskActivity));

        #region Properties

        /// <summary>
        /// Casts the base options object. If OptionsBase holds another options type, the getter
        /// throws InvalidCastException.
        /// </summary>
        public TextAnnotationOptions Options
        {
            get
            {
                return (TextAnnotationOptions)OptionsBase;
            }
            set
            {
                this.OptionsBase = value;
            }
        }

        /// <summary>
        /// Stored in a workflow dependency property so that other activities can bind to the
        /// annotation this step produced.
        /// </summary>
        public AnnotationInformation Annotation
        {
            get
            {
                // Get the value from one of the Workflow's activities...
                return (AnnotationInformation)base.GetValue(AnnotationProperty);
            }
            set
            {
                base.SetValue(AnnotationProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Builds what the task needs: the target entry, a resolved copy of the options, and the
        /// profile. The entry is verified against the profile's repository only at the end, after
        /// everything else is built.
        /// </summary>
        protected override IObnevioTaskOptions GetTaskOptions(ActivityExecutionContext context)
        {
            TextAnnotationTaskOptions options = new TextAnnotationTaskOptions();

            // This is the proxied property for the currently selected single entry, this will include token replacement for entry id and path to ID for tokens.
            EntryInformation82 entryInfo = GetEntryInformation(context);

            options.Entry = ConvertEntryInformationToTaskEntry(entryInfo);
            // The clone copies the pattern list and each pattern. Writing resolved text into
            // p.Pattern below therefore changes only this run's copy, and the token text in the
            // activity's own options survives for later runs.
            options.Options = this.Options.Clone();

            // Get the token services for our context, which allows the runtime activity to use any tokenized strings.
            ITokenService tokenService = ActivityUtils.GetTokenService(context);
            // Without a token service, no filtering happens at all: every pattern, including empty
            // ones and ones that still contain token text, goes to the task unchanged.
            if (tokenService != null)
            {
                List<TextAnnotationPattern> resolvedPatterns = new List<TextAnnotationPattern>();
                foreach (TextAnnotationPattern p in options.Options.Patterns)
                {
                    // An empty pattern is reported with a warning and left out of the resolved
                    // list; it does not stop the run.
                    if (string.IsNullOrEmpty(p.Pattern))
                    {
                        base.TrackWarning(WER.GetValidationError(WFErr.PatternCannotBeEmpty, p.Name));
                    }
                    else
                    {
                        if (p.AllowTokens)
                        {
                            string pattern = p.Pattern;

                            ResolveTokenOptions resolveOptions = new ResolveTokenOptions();
                            resolveOptions.ContextActivity = this;
                            resolveOptions.Text = pattern;
                            // Unresolved tokens are replaced with blanks, so the text can end up
                            // empty, which the next check catches.
                            resolveOptions.ReplaceWithBlanks = true;
                            resolveOptions.ResolveMethod = ResolveTokenMethod.Simple;
                            ResolveTokenResults results = tokenService.ResolveTokens(resolveOptions);

                            p.Pattern = results.ResultText;

                            if (string.IsNullOrEmpty(p.Pattern))
                            {
                                base.TrackWarning(WER.GetValidationError(WFErr.PatternCannotBeEmpty, p.Name));
                                continue;
                            }
                            // Any unmatched token drops the pattern, even when blanking left some
                            // text behind. The task then never searches for a partly blanked
                            // pattern.
                            if (results.UnmatchedTokens.Count > 0)
                            {
                                base.TrackWarning(string.Format(ActivityWarnings.TextAnnotation_HasUnresolvedTokens, p.Name));
                                continue;
                            }
                        }
                        // Reached for a pattern with no token support, or for a token pattern that
                        // resolved fully to non-empty text.
                        resolvedPatterns.Add(p);
                    }
                }
                // The list may be empty here if every pattern was dropped; the warnings above are
                // the only record of why.
                options.Options.Patterns = resolvedPatterns;
            }

            // Get the profile using our profile parameter.
            options.Profile = this.GetProfile(context);

            // If we did not have a valid entry, throw.
            ActivityUtils.VerifyEntry(entryInfo, options.Profile.Profile.Repository, context);

            return options;
        }

        protected override void ProcessResults(ActivityExecutionContext executionContext, TaskResults results)
        {
            // Annotation changes only when the results include an AddAnnotationTaskResults;
            // otherwise it keeps whatever value it had before.
            AddAnnotationTaskResults annotationResult = results.GetFirstResult<AddAnnotationTaskResults>();
            if (annotationResult != null)
            {
                this.Annotation = annotationResult.AnnotationInformation;
            }

            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            TextAnnotationTaskResult taskResult = results.GetFirstResult<TextAnnotationTaskResult>();
            // The no-result branch sets false, zero and an empty list. Downstream conditions and
            // bindings then still see defined values for all three tokens after a failed task.
            if (taskResult != null)
            {
                // Set our tokens with the information.
                tokenService.SetTokenValue(this, "Match_Found", taskResult.MatchFound);
                tokenService.SetTokenValue(this, "Num_Matches", taskResult.NumMatches);
                tokenService.SetTokenValue(this, "Annotated_Pages", taskResult.AnnotatedPages);
            }
            else
            {
                // Set our tokens with the information.
                // This is only when the activity throws an exception and therefore no expected task result.
                tokenService.SetTokenValue(this, "Match_Found", false);
                tokenService.SetTokenValue(this, "Num_Matches", 0);
                tokenService.SetTokenValue(this, "Annotated_Pages", new List<string>());
            }
        }
    }

    /// <summary>
    /// One search pattern. Its name appears in warnings, its text may contain tokens when
    /// AllowTokens is set, and it persists as a single TextPattern element that holds only
    /// attributes.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class TextAnnotationPattern : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "TextPattern";
        public string Name { get; set; } = string.Empty;

        public string Pattern { get; set; } = string.Empty;

        public bool MatchCase { get; set; }

        public bool AllowTokens { get; set; } 

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Reads attributes only while the reader sits on a TextPattern element, and never
            // moves the reader; the caller advances it. XmlReader.GetAttribute returns null for a
            // missing attribute, so Name or Pattern can become null despite the empty-string
            // defaults.
            if (reader.Name == XmlElementName)
            {
                this.Name = reader.GetAttribute("Name");
                this.Pattern = reader.GetAttribute("Pattern");
                // A missing MatchCase or AllowTokens attribute reads as false.
                this.MatchCase = XmlUtility.GetAttributeAsBoolean(reader, "MatchCase", false);
                AllowTokens = XmlUtility.GetAttributeAsBoolean(reader, "AllowTokens", false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString("Name", this.Name);
            writer.WriteAttributeString("Pattern", this.Pattern);
            // MatchCase is written with bool.ToString, giving "True" or "False", while AllowTokens
            // goes through the shared XmlUtility helper.
            writer.WriteAttributeString("MatchCase", this.MatchCase.ToString());
            XmlUtility.WriteAttributeString(writer, "AllowTokens", AllowTokens);
            writer.WriteEndElement();
        }

        public string[] GetSummary()
        {
            // Returns two display strings: the pattern text, or the None label when it is null,
            // followed by the True or False label for MatchCase.
            string[] values = new string[]
            { this.Pattern != null ? this.Pattern : CommonWorkflowStrings.None,
              this.MatchCase ? CommonWorkflowStrings.True : CommonWorkflowStrings.False};
            return values;
        }

        public TextAnnotationPattern Clone()
        {
            // Every member is a string or a bool, so a memberwise copy can be changed without
            // affecting the original.
            return (TextAnnotationPattern)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    // design-time summary for the activity proxy options
    [TextAnnotationSummary]
    public class TextAnnotationOptions : ILfSerializable, ICloneable
    {
        #region constants
        public const string XmlElementName = "Options";
        public const string XmlElementPatterns = "Patterns";
        #endregion

        #region properties
        /// <summary>
        /// Both collections start as non-null instances, so a new activity can be serialized and
        /// validated before anything is edited.
        /// </summary>
        public List<TextAnnotationPattern> Patterns { get; set; } = new List<TextAnnotationPattern>();

        public TextAnnotationProperties AnnotationProperties { get; set; } = new TextAnnotationProperties();

        public bool InflateAnnotation { get; set; }

        public AnnotationSecurityType SecurityType { get; set; }

        #endregion

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The list is reset first so that reading into an existing object replaces its
            // patterns instead of appending duplicates.
            this.Patterns = new List<TextAnnotationPattern>();

            if (reader.Name == TextAnnotationOptions.XmlElementName)
            {
                this.SecurityType = XmlUtility.GetAttributeAsEnum<AnnotationSecurityType>(reader, "SecurityType", AnnotationSecurityType.Public);
                this.InflateAnnotation = XmlUtility.GetAttributeAsBoolean(reader, "InflateAnnotation", false);

                // This call searches forward for its own element, so it does not depend on where
                // the attribute reads left the reader.
                this.AnnotationProperties.ReadXml(reader, version, provider);
                
                reader.ReadToFollowing(XmlElementPatterns);
                // ReadToFollowing leaves the reader on the Patterns start tag; this Read moves to
                // its first child, or past it if the element is empty.
                reader.Read();

                // After each pattern, Read moves to the next sibling. With two patterns the loop
                // runs twice and stops on the Patterns end tag.
                while (reader.Name == TextAnnotationPattern.XmlElementName)
                {
                    TextAnnotationPattern pattern = new TextAnnotationPattern();
                    pattern.ReadXml(reader, version, provider);
                    this.Patterns.Add(pattern);
                    reader.Read();
                }

                // ensure that options finished reading this way, and not via }(EOF)

                if (reader.Name == XmlElementPatterns)
                {
                    reader.ReadEndElement();
                }

                reader.ReadEndElement();
            }

            else
            {
                // throw an Exception
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Writes in the order ReadXml expects: the attributes, then TextAnnotationProperties,
            // then Patterns.
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "SecurityType", this.SecurityType);
            XmlUtility.WriteAttributeString(writer, "InflateAnnotation", this.InflateAnnotation);

            this.AnnotationProperties.WriteXml(writer, provider);

            writer.WriteStartElement(XmlElementPatterns);

            foreach (TextAnnotationPattern p in this.Patterns)
            {
                p.WriteXml(writer, provider);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }


        public TextAnnotationOptions Clone()
        {
            // MemberwiseClone copies the bool and enum values; the pattern list and properties
            // object are then replaced with copies so the clone shares neither with the original.
            TextAnnotationOptions c = (TextAnnotationOptions)MemberwiseClone();
            c.Patterns = this.Patterns.ConvertAll(pattern => pattern.Clone());
            c.AnnotationProperties = AnnotationProperties.Clone();
            return c;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class TextAnnotationProperties : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "TextAnnotationProperties";
        public const string XmlElementAnnotationType = "AnnotationType";
        public const string XmlElementAnnotationColor = "AnnotationColor";
        public const string XmlElementAnnotationColorIndex = "AnnotationColorIndex";
        public const string XmlElementRedactionReason = "RedactionReason";

        public int ColorRaw { get; set; } = 65535;

        public TextAnnotationType AnnotationType { get; set; }

        public Color Color
        {
            get
            {
                // Only the OLE integer is stored. A Color assigned here is read back as the color
                // ColorTranslator.FromOle builds from that integer, which need not equal the
                // assigned Color value.
                return ColorTranslator.FromOle(this.ColorRaw);
            }
            set
            {
                this.ColorRaw = ColorTranslator.ToOle(value);
            }
        }

        /// <summary>
        /// Stored and serialized independently of ColorRaw; nothing in this class keeps the two in
        /// step.
        /// </summary>
        public int ColorIndex { get; set; }

        public RedactionReason RedactionReason { get; set; } = new RedactionReason();

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlElementAnnotationType, this.AnnotationType);
            XmlUtility.WriteAttributeString(writer, XmlElementAnnotationColor, this.ColorRaw);
            XmlUtility.WriteAttributeString(writer, XmlElementAnnotationColorIndex, this.ColorIndex);
            // The redaction reason writes its own content inside this element, before it is
            // closed.
            this.RedactionReason.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // ReadToFollowing searches forward from the current position. If no such element is
            // found, it returns false, every value keeps its current setting, and the reader is
            // left at the end of the input.
            if (reader.ReadToFollowing(XmlElementName))
            {
                // A missing AnnotationType attribute falls back to Redaction.
                this.AnnotationType = XmlUtility.GetAttributeAsEnum<TextAnnotationType>(reader, XmlElementAnnotationType, TextAnnotationType.Redaction);
                this.ColorRaw = XmlUtility.GetAttributeAsInt32(reader, XmlElementAnnotationColor);
                this.ColorIndex = XmlUtility.GetAttributeAsInt32(reader, XmlElementAnnotationColorIndex);
                this.RedactionReason.ReadXml(reader, version, provider);
            }
        }

        
        public TextAnnotationProperties Clone()
        {
            return (TextAnnotationProperties)MemberwiseClone();
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public static bool Equals(TextAnnotationProperties value1, TextAnnotationProperties value2)
        {
            // Also covers both arguments being null, which counts as equal. Exactly one null
            // counts as not equal.
            if (object.ReferenceEquals(value1, value2))
            {
                return true;
            }

            if ((value1 == null) || (value2 == null))
            {
                return false;
            }

            // Only AnnotationType, ColorRaw and ColorIndex are compared; the first difference
            // found returns false.
            if (value1.AnnotationType != value2.AnnotationType)
            {
                return false;
            }

            if (value1.ColorRaw != value2.ColorRaw)
            {
                return false;
            }

            if (value1.ColorIndex != value2.ColorIndex)
            {
                return false;
            }

            return true;
        }
    }
}
