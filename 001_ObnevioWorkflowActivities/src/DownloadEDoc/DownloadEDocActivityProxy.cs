using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Conditions;
using Obnevio.Workflow.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.DownloadEDoc
{
    #region proxy
    [ProxyForAttribute(typeof(DownloadEDocActivity))]
    [SRDisplayName("DownloadEDocActivity_Name")]
    [SRDescriptionAttribute("DownloadEDocActivity_Desc")]
    [CommonWorkflowCategoryAttribute("CategoryObnevio")]
    [SRBitmap("DownloadEDoc")]
    [DesignerVisibleAttribute(true)]
    [DefaultProperty("EntryInformation")]
    [Obnevio.ComponentModel.HelpTopicAttribute("Resources/Activities/DownloadElectronicDocument")]
    [SRFormatSummary("DownloadEDocActivity_Summary", "EntryInformation")]
    public class DownloadEDocActivityProxy : SingleEntryActivityProxy, IManageTokens
    {
        /// <summary>
        /// Gets or sets the entry for which to download the electronic document.
        /// </summary>
        [BindingTarget(true)]
        [SRDisplayName("DownloadEDocActivity_EntryInformation_Name")]
        [Sortable(80)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [EntryInformationSummary]
        public override EntryInformation82 EntryInformation
        {
            // Overridden only so this property can carry its own display name, sort order, edit
            // control and summary attributes. Storage stays in the base class.
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        /// <summary>
        /// Gets the WorkflowFileData object for the downloaded Electronic Document.
        /// </summary>
        [SRDisplayName("DownloadEDocActivity_ResultFile")]
        [Browsable(false)]
        [BindingSource(true)]
        [SRPropertyToken("DownloadEDocActivity_ResultFile", IsParentToken = false, MetaTypes = TokenMetaTypes.MetaTypeFile)]
        public virtual FileBookmark ResultFile
        {
            // Always returns null at design time. The property exists so its attributes can
            // declare a file-typed binding source. The real bookmark only exists on the runtime
            // activity.
            get { return null; }
        }

        /// <summary>
        /// Gets the value of the given property for this component.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        public override object GetProperty(string propertyName)
        {
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of the given property for this component.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The new value for the property.</param>
        public override bool SetProperty(string propertyName, object value)
        {
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets the list of properties for this component.
        /// </summary>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // This proxy adds no properties of its own, so the list matches the base list. It is
            // copied first because the returned collection is read-only.
            List<string> properties = new List<string>(base.GetPropertyNames());
            return properties.AsReadOnly();
        }

        /// <summary>
        /// Writes this proxy to an IWorkflowProxyPublisher object.
        /// </summary>
        /// <param name="publisher">Publisher object to write the proxy to.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
        }

        /// <summary>
        /// There is no extra state to serialize, so reading and writing simply defer to the base
        /// proxy.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
        }

        /// <summary>
        /// Validate the values prior to publishing.
        /// </summary>
        /// <param name="propertyName">The property to validate.</param>
        /// <param name="collection">Collection of validation errors.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
        }

        /// <summary>
        /// Gets the list of design time tokens provided by this component.
        /// </summary>
        /// <param name="culture">The culture/language in which to return the tokens.</param>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            // The token names must match the strings passed to SetTokenValue in
            // DownloadEDocActivity.ProcessResults. If they differ, the runtime values and the
            // design-time tokens will not line up.
            List<Token> tokenKeys = new List<Token>();

            tokenKeys.Add(new Token(SafeName, "FileName", typeof(string), null, false, TokenMetaTypes.MetaTypeString));
            tokenKeys.Add(new Token(SafeName, "Extension", typeof(string), null, false, TokenMetaTypes.MetaTypeString));
            tokenKeys.Add(new Token(SafeName, "Mimetype", typeof(string), null, false, TokenMetaTypes.MetaTypeString));
            // HasElectronicDocument is the only boolean token. A workflow can test it to tell a
            // real download from the dummy file the task module creates on failure.
            tokenKeys.Add(new Token(SafeName, "HasElectronicDocument", typeof(bool), null, false, TokenMetaTypes.MetaTypeBoolean));

            return tokenKeys;
        }
    }
    #endregion
}
