/*
 * Exposes a read-XML workflow activity to the designer as three editable properties: parsing
 * options, input XML and namespace options. All three are stored in one ReadXmlOptions instance.
 * Callers read and write them by name through GetProperty and SetProperty, validation checks each
 * one, and Publish hands the whole model to the proxied ReadXmlTaskActivity. Persistence writes
 * the base properties first and then the options model, and reads them back in the same order.
 * When a token is renamed, OnTokenRenamed rewrites references in the input XML, XPath expressions,
 * surrogate names and namespace declarations. GetManagedTokens reports one string token per
 * parsing option that generates a token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.Activities.Xml.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Xml
{
    /// <summary>
    /// An activity in a Workflow that provides the ability to read and parse XML documents into variables.
    /// </summary>
    [Workflow.SRDisplayName("ReadXmlActivity_Name")]
    [Workflow.SRDescription("ReadXmlActivity_Desc")]
    [Workflow.CommonWorkflowCategory("CategoryTokens")]
    [Workflow.SRBitmap("readXml")]
    [Workflow.SRFormatSummary("ReadXml_SummaryFormat", nameof(InputXml), nameof(Options), nameof(NamespaceOptions))]
    [DesignerVisible(true)]
    [DefaultProperty(OptionsPropertyName)]
    [ProxyFor(typeof(ReadXmlTaskActivity))]
    [HelpTopic("Resources/Activities/ReadXML")]
    [Designer(typeof(ReadXmlActivityValidator), typeof(LFValidatorBase))]
    public class ReadXmlActivityProxy : ActivityProxyEx, ITokenRenamedTarget, ITokenRenamedSource, Obnevio.Workflow.ComponentModel.IManageTokens
    {
        #region Property Definitions
        /// <summary>
        /// Property names shared by the accessors, GetProperty/SetProperty, GetPropertyNames,
        /// change notifications and validation, so changing one changes the key used in all of
        /// them.
        /// </summary>
        protected const string OptionsPropertyName = "Options";
        protected const string NamespaceOptionsPropertyName = "NamespaceOptions";
        protected const string InputXmlPropertyName = "InputXml";
        #endregion

        /// <summary>
        /// Single backing model for all three properties, and also the object serialized in
        /// ReadProperties/WriteProperties and handed to the task in Publish, so an edit through any
        /// property lands here.
        /// </summary>
        private ReadXmlOptions options = new ReadXmlOptions();

        /// <summary>
        /// Creates a new <see cref="ReadXmlActivityProxy"/> instance
        /// </summary>
        public ReadXmlActivityProxy()
        {
        }


        /// <summary>
        /// Gets or sets the XML entries parsing option. Set to a List of <see cref="XmlParsingOptions"/> that defines how to parse the
        /// content of the <see cref="InputXml"/> property.
        /// </summary>
        [Workflow.SRDisplayName("ReadXmlActivity_Options_Name")]
        [EditControl(typeof(ReadXmlEditControl), false)]
        [Sortable(13)]
        [ListSummary()]
        public List<XmlParsingOptions> Options
        {
            get { return options.ParsingOptionsList; }
            set
            {
                // Reference comparison on the list: assigning the same instance raises no change
                // event, while a new list with equal contents still does.
                if (options.ParsingOptionsList != value)
                {
                    List<XmlParsingOptions> oldValue = options.ParsingOptionsList;
                    options.ParsingOptionsList = value;
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }


        /// <summary>
        /// Gets or sets the XML namespaces to declare when the task parses the XML document.
        /// </summary>
        [Workflow.SRDisplayName("ReadXmlActivity_NamespaceOptions_Name")]
        [EditControl(typeof(XmlNamespacesEditControl), false)]
        [Category("Advanced")]
        [Sortable(15)]
        public XmlNamespaceOptions NamespaceOptions
        {
            get { return options.NamespaceOptions; }
            set
            {
                // XmlNamespaceOptions implements IEquatable but defines no == operator, so this is
                // a reference check, and a new instance with equal settings still raises a change.
                if (options.NamespaceOptions != value)
                {
                    XmlNamespaceOptions oldValue = options.NamespaceOptions;
                    options.NamespaceOptions = value;
                    OnPropertyChanged(NamespaceOptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the XML document, or the path to a file containing it, to use as input.
        /// </summary>
        [Workflow.SRDisplayName("ReadXml_XmlInputProperty_Name")]
        [EditControl(typeof(TokenTextboxEditControlEx), false,
            ConstructorArguments = new object[] { TokenMetaTypes.None, TokenMetaTypes.GeneralizedString })]
        [Sortable(11)]
        public string InputXml
        {
            get { return options.InputXml; }
            set
            {
                // Strings compare by value, so assigning identical text raises no change event.
                if (options.InputXml != value)
                {
                    string oldValue = options.InputXml;
                    options.InputXml = value;
                    OnPropertyChanged(InputXmlPropertyName, oldValue, value);
                }
            }
        }



        #region Methods and Properties


        /// <summary>
        /// Retrieves the value of the named property.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        /// <returns></returns>
        public override object GetProperty(string propertyName)
        {
            // Names not handled here fall through to the base class, which answers for inherited
            // properties.
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            if (propertyName == NamespaceOptionsPropertyName)
            {
                return this.NamespaceOptions;
            }
            else if (propertyName == InputXmlPropertyName)
            {
                return this.InputXml;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of the named property.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <returns>Returns true if the value is set; otherwise returns false.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            // Options and NamespaceOptions use direct casts, so a value of another type throws
            // InvalidCastException, while InputXml uses 'as' and turns a non-string into null; all
            // three go through the public setters so change events fire.
            if (propertyName == OptionsPropertyName)
            {
                this.Options = (List<XmlParsingOptions>)value;
                return true;
            }
            if (propertyName == NamespaceOptionsPropertyName)
            {
                this.NamespaceOptions = (XmlNamespaceOptions)value;
                return true;
            }
            else if (propertyName == InputXmlPropertyName)
            {
                this.InputXml = value as string;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Retrieves the names of the properties for this class.
        /// </summary>
        /// <returns></returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Starts from the base names so inherited properties stay listed, then appends the
            // three defined here in the order Options, InputXml, NamespaceOptions.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(OptionsPropertyName);
            propertyNames.Add(InputXmlPropertyName);
            propertyNames.Add(NamespaceOptionsPropertyName);
            return propertyNames.AsReadOnly();
        }

        /// <summary>
        /// Publishes the properties as output arguments.
        /// </summary>
        /// <param name="publisher"></param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Assigns the whole ReadXmlOptions model (input XML, parsing list and namespace
            // options together) to the task's options property, not just the list exposed as
            // Options.
            publisher.AssignToProperty(this, ReadXmlTaskActivity.OptionsPropertyName, options);
        }

        #endregion Methods and Properties

        #region ITokenRenamedTarget Members

        /// <summary>
        /// Computes renamed parsing options and input XML first, then updates namespace
        /// declarations, then commits the rest; writes go to the model rather than the property
        /// setters, so no OnPropertyChanged is raised, only NotifyPropertyRefresh and a
        /// revalidation for each changed property.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // The source is not checked. Proxies may still have references to renamed token names in case of
            // temporary invalid states.
            List<XmlParsingOptions> updatedOptions = this.GetValueWithRenamedTokens(oldName, newName, part, data);

            // Stays null unless a replacement actually happened, which the commit step below
            // treats as its changed signal; a null InputXml is skipped entirely.
            string updatedInputXml = null;
            if (options.InputXml != null && ActivityTokenUtil.UpdateNameOfTokens(options.InputXml, oldName, newName, part, data, out string replacedInputXml))
            {
                updatedInputXml = replacedInputXml;
            }

            // Process renaming for the XML namespace options.
            if (options.NamespaceOptions != null)
            {
                bool updatedTokens = false;
                List<XmlNamespace> updatedNamespaces = new List<XmlNamespace>();
                // Each namespace is cloned before editing, so the live collection is not altered
                // until the complete new collection is swapped in below.
                foreach (XmlNamespace n in options.NamespaceOptions.Namespaces)
                {
                    bool updated = false;
                    XmlNamespace updatedOption = n.Clone();
                    if (ActivityTokenUtil.UpdateNameOfTokens(n.NamespacePrefix, oldName, newName, part, data, out string replacedNamespacePrefix))
                    {
                        updatedOption.NamespacePrefix = replacedNamespacePrefix;
                        updatedTokens = true;
                        updated = true;
                    }

                    if (ActivityTokenUtil.UpdateNameOfTokens(n.NamespaceValue, oldName, newName, part, data, out string replacedNamespaceValue))
                    {
                        updatedOption.NamespaceValue = replacedNamespaceValue;
                        updatedTokens = true;
                        updated = true;
                    }

                    // Unchanged entries keep their original instance; only edited ones are
                    // replaced by their clones.
                    updatedNamespaces.Add(updated ? updatedOption : n);
                }

                if (updatedTokens)
                {
                    // Replaces the collection on the existing NamespaceOptions object rather than
                    // assigning a new options object to the property.
                    options.NamespaceOptions.Namespaces = new XmlNamespaceCollection(updatedNamespaces);
                    NotifyPropertyRefresh(NamespaceOptionsPropertyName, true, false, true);
                    this.RefreshPropertyValidationErrors(NamespaceOptionsPropertyName);
                }
            }

            // The summary is refreshed only for parsing-option or input-XML changes; a rename that
            // touches only namespaces skips it.
            bool refreshSummary = false;
            if (updatedOptions != null)
            {
                refreshSummary = true;
                options.ParsingOptionsList = updatedOptions;
                NotifyPropertyRefresh(OptionsPropertyName, true, false, true);
                this.RefreshPropertyValidationErrors(OptionsPropertyName);
            }

            // Update the input XML.
            if (updatedInputXml != null)
            {
                refreshSummary = true;
                options.InputXml = updatedInputXml;
                NotifyPropertyRefresh(InputXmlPropertyName, true, false, true);
                this.RefreshPropertyValidationErrors(InputXmlPropertyName);
            }

            if (refreshSummary)
            { 
                Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Builds a list mirroring ParsingOptionsList with renamed surrogate names and XPath
        /// expressions, or returns null when nothing matched so the caller can skip the refresh.
        /// Example: with two options where only the second's XPath references the old name, the
        /// result holds the first original instance followed by an edited clone of the second.
        /// </summary>
        private List<XmlParsingOptions> GetValueWithRenamedTokens(string oldName, string newName, TokenRenamedPart part, object data)
        {
            bool renameOccurred = false;
            List<XmlParsingOptions> updatedOptions = new List<XmlParsingOptions>();
            foreach (XmlParsingOptions option in options.ParsingOptionsList)
            {
                XmlParsingOptions updatedOption = option.Clone();
                bool updated = false;

                // To avoid creation of temporary invalid states, we attempt to replace this whether or
                // not it has a surrogate or if its generate option is set to false.
                if (ActivityTokenUtil.UpdateNameOfTokens(option.SurrogateTokenName, oldName, newName, part, data, out string replacedTokenName))
                {
                    updatedOption.SurrogateTokenName = replacedTokenName;
                    renameOccurred = true;
                    updated = true;
                }

                if (ActivityTokenUtil.UpdateNameOfTokens(option.XPathExpression, oldName, newName, part, data, out string replacedXPathExpression))
                {
                    updatedOption.XPathExpression = replacedXPathExpression;
                    renameOccurred = true;
                    updated = true;
                }

                updatedOptions.Add(updated ? updatedOption : option);
            }

            if (!renameOccurred)
                return null;

            return updatedOptions;
        }

        #endregion

        #region decode/encode Overrides

        /// <summary>
        /// Reads in the xml elements to initialize this activity.
        /// </summary>
        /// <param name="reader"></param>
        protected override void ReadProperties(XmlReader reader)
        {
            // Base properties are read first and the options element after, mirroring
            // WriteProperties; the reader moves forward only, so changing either order breaks
            // loading. ReadXml replaces the parsing list and namespace options, discarding current
            // values.
            base.ReadProperties(reader);
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes the xml elements to persist this activity.
        /// </summary>
        /// <param name="writer"></param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Must stay after the base write to match the read order in ReadProperties.
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Verifies that the named property is valid.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="collection"></param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == OptionsPropertyName)
            {
                // A null or empty list is an error; only when entries exist are their token names
                // checked for clashes.
                if (this.Options == null || Options.Count == 0)
                {
                    collection.AddError(ActivityWarnings.ReadXmlValidation_NoExpressions);
                }
                else
                {
                    // Existing token names obtained for this activity; each option with
                    // GenerateToken set is checked against them and adds one warning per clash,
                    // while options using a surrogate name are not checked.
                    List<string> existingTokenNames = ActivityTokenUtil.GetExistingTokenNames(this);
                    foreach (XmlParsingOptions option in options.ParsingOptionsList)
                    {
                        if (option.GenerateToken
                            && !ActivityTokenUtil.IsTokenUnique(this.SafeName, option.Name, existingTokenNames, out string warning))
                        {
                            collection.AddWarning(warning);
                        }
                    }
                }
            }

            if (propertyName == InputXmlPropertyName)
            {
                // Whitespace-only input counts as missing, the same as null or empty.
                if (String.IsNullOrWhiteSpace(InputXml))
                {
                    collection.AddError(ActivityWarnings.Validation_ReadXmlXmlFieldInvalid);
                }
            }
        }

        #endregion

        #region IManageTokens Members

        /// <summary>
        /// Only options with GenerateToken set produce a token, each typed as string and scoped
        /// under this activity's SafeName. Example: option A (generates, AllMatchesMV) and option B
        /// (GenerateToken false) yield one token, A, flagged multi-valued.
        /// </summary>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            List<Token> generatedTokens = new List<Token>();
            foreach (XmlParsingOptions option in options.ParsingOptionsList)
            {
                if (option.GenerateToken)
                {
                    Type dataType = typeof(string);
                    TokenMetaTypes subTokens = option.MetaTypes;
                    TokenMetaFlags metaFlags = option.MatchType == PatternMatching.PatternMatchingMatchType.AllMatchesMV ? TokenMetaFlags.IsMultiValued : TokenMetaFlags.None;
                    generatedTokens.Add(new Token(SafeName, option.Name, dataType, null, false, subTokens, metaFlags));
                }
            }

            return generatedTokens;
        }

        /// <summary>
        /// Only changes to Options can rename tokens; any other property returns null, meaning no
        /// renames.
        /// </summary>
        public IEnumerable<RenamedToken> GetRenamedTokens(string propertyName, object oldValue, object newValue)
        {
            if (propertyName == OptionsPropertyName)
            {
                return ActivityTokenUtil.GetRenamedTokens(this, (List<XmlParsingOptions>)oldValue, (List<XmlParsingOptions>)newValue);
            }
            return null;
        }
        #endregion
    }
}
