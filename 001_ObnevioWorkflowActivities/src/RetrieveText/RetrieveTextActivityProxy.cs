/*
 * Design-time proxy for RetrieveTextActivity. It edits a page range and chooses whether the
 * extracted text token is multi-valued. Both values live in one RetrieveTextOptions instance. The
 * PageRange and CreateMultiValuedToken setters update that instance and raise a change
 * notification. GetProperty and SetProperty reach the same two values by name. The proxy publishes
 * the options as the activity's "Options" property and writes them after the base properties. It
 * also offers a single text token and rewrites token references in the page range when a token is
 * renamed.
 */
namespace Obnevio.Workflow.Activities.RetrieveText
{
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows.Forms.Design;
    using System.Xml;

    using Obnevio.ComponentModel;
    using Obnevio.UI.EditPanel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.Activities.MovePage.UI;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.Common;
    using Obnevio.Workflow.UI;
	using Obnevio.Workflow.Activities.Proxies;
	using Obnevio.Serialization;

	/// <summary>
	/// The summary combines the profile, the page range and the multi-value flag. The validator for
	/// this proxy is RetrieveTextValidator.
	/// </summary>
	[
    ProxyFor(typeof(RetrieveTextActivity)),
    SRDisplayName(StringList.RetrieveTextActivity_Name),
    SRDescription(StringList.RetrieveTextActivity_Desc),
    CommonWorkflowCategory(WorkflowCategoryStrings.CategoryInfoGathering),
    SRBitmap(ImageList.ImageValues.retrieveText),
    DefaultProperty("PageRange"),
    Obnevio.ComponentModel.HelpTopic("Retrieve Text"),
    CombinedPropertiesSummary(new string[] { ProfileIdPropertyName, RetrieveTextActivityProxy.PageRangePropertyName, RetrieveTextActivityProxy.CreateMultiValuedTokenPropertyName }),
    System.ComponentModel.Designer(typeof(RetrieveTextValidator), typeof(Obnevio.Workflow.LFValidatorBase))
    ]
    public class RetrieveTextActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget, IManageTokens
    {
        #region Property Names

        // These names are shared by GetPropertyNames, GetProperty, SetProperty, the change
        // notifications, validation and the summary attribute, so they must match everywhere.
        protected const string PageRangePropertyName = "PageRange";
        protected const string CreateMultiValuedTokenPropertyName = "CreateMultiValuedToken";

        #endregion Property Names

        // The only storage for both design-time properties. Publish hands this same object to the
        // runtime activity, and ReadProperties and WriteProperties serialize it.
        private RetrieveTextOptions options = new RetrieveTextOptions();

        #region DesignTime Properties

        [SRDisplayName(StringList.RetrieveTextActivity_PageRange_Name)]
        [EditControl(typeof(MovePageRangeEditControl), false)]
        [Sortable(20)]
        [RetrieveTextSummary]
        public string PageRange
        {
            get { return options.PageRange; }
            // Raises OnPropertyChanged only when the value really changes, passing the old and new
            // values. Setting the same range again does nothing.
            set
            {
                if (options.PageRange != value)
                {
                    string oldValue = options.PageRange;
                    options.PageRange = value;
                    OnPropertyChanged(PageRangePropertyName, oldValue, value);
                }
            }
        }

        [Browsable(true)]
        [Sortable(25)]
        [SRDisplayName(StringList.RetrieveTextActivity_CreateMVTokenName)]
        [SRInstructions(StringList.RetrieveTextActivity_CreateMVTokenInst)]
        [EditControl(typeof(EditCheckboxControl), ShowInstructions = false)]
        [SRBooleanSummary("RetrieveText_CreateMultiValuedToken", "")]
        public bool CreateMultiValuedToken
        {
            get { return options.CreateMultiValuedToken; }
            // Works the same way as PageRange: the change is raised only when the flag flips.
            set
            {
                if (options.CreateMultiValuedToken != value)
                {
                    bool oldValue = options.CreateMultiValuedToken;
                    options.CreateMultiValuedToken = value;
                    OnPropertyChanged(CreateMultiValuedTokenPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName(StringList.RetrieveTextActivity_EntryInformation_Name)]
        [Sortable(30)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        public override EntryInformation82 EntryInformation
        {
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        #endregion

        #region IActivityProxyEx Members

        // Adds the two property names after the base names, so callers see this proxy's properties
        // last.
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(PageRangePropertyName);
            list.Add(CreateMultiValuedTokenPropertyName);
            return list.AsReadOnly();
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == PageRangePropertyName)
            {
                return PageRange;
            }
            if (propertyName == CreateMultiValuedTokenPropertyName)
            {
                return CreateMultiValuedToken;
            }
            return base.GetProperty(propertyName);
        }

        // Assigns through the typed setters, so change notifications still fire. The value is then
        // passed to the base as well, and the base's result is returned. A value of the wrong type
        // makes the cast throw.
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == PageRangePropertyName)
            {
                PageRange = (string)value;
            }
            if (propertyName == CreateMultiValuedTokenPropertyName)
            {
                CreateMultiValuedToken = (bool)value;
            }

            return base.SetProperty(propertyName, value);
        }

        #endregion IActivityProxyEx Members

        #region IManageTokens Members

        IEnumerable<Token> IManageTokens.GetManagedTokens(CultureInfo culture)
        {
            // When the flag is off, the token is given no meta flag.
            TokenMetaFlags treatAsMultivalueFlag = options.CreateMultiValuedToken ? TokenMetaFlags.MultiValue : TokenMetaFlags.None;

            // The token is named after the activity's SafeName, holds a string and is marked as
            // content. Its display text comes from the resource string for the given culture.
            Token textToken = new Token(base.SafeName,
                                        Resources.ResourceManager.GetString("RetrieveTextActivity_TextToken", culture),
                                        typeof(string),
                                        null,
                                        false,
                                        TokenMetaTypes.Content,
                                        treatAsMultivalueFlag);

            return new List<Token> { textToken };
        }

        #endregion IManageTokens Members

        #region IActivityProxy Members

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Hands the proxy's options object to the runtime activity's "Options" property.
            publisher.AssignToProperty(this, "Options", options);
        }

        #endregion

        #region ITokenRenamedHandler Members

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string toReplaceWith;
            // UpdateNameOfTokens reports whether the page range referred to the renamed token.
            // Only then is the new range stored and the property and summary refreshed.
            if (ActivityTokenUtil.UpdateNameOfTokens(options.PageRange, oldName, newName, part, data, out toReplaceWith, null))
            {
                // Assigned straight to the options, so no property-changed notification is raised
                // for the rename.
                options.PageRange = toReplaceWith;
                NotifyPropertyRefresh(PageRangePropertyName, false, true, true);
                this.Description.RefreshSummary();
            }
        }

        #endregion

        #region Override methods

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads the options element that follows the base properties, the same order
            // WriteProperties writes in.
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == PageRangePropertyName)
            {
                // A page range of exactly one space is reported as not specified.
                if (PageRange == " ")
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, CommonWorkflowStrings.PageRange);
                }
                else if (!TokenParser.HasTokens(PageRange))
                {
                    var validatePageRangeResult = Obnevio.Collections.PageRange.ValidateRange(PageRange);
                    if (validatePageRangeResult != Obnevio.Collections.PageRange.ValidationResult.Valid)
                        collection.AddError(ActivityWarnings.Validation_Page_MustBeANumberOrAToken);
                }
            }
        }

        #endregion
    }
}
