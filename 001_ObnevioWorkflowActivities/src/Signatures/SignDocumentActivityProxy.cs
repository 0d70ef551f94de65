/*
 * Designer-side model of the document signing activity. It keeps every setting in one
 * SignDocumentOptions object and exposes views of it as editable properties, chiefly the composite
 * CertificateOptions (certificate id, image flag and attachment id, comment flag and text) and
 * TargetProperties. The certificate and the image are stored only as ids, and Certificate and
 * Attachment resolve them against the attached-property collections of the root activity. Writes
 * to CertificateId and SignatureImage are rebuilt into a whole CertificateOptions value and routed
 * through its setter, so one change notification covers all five certificate settings. The options
 * are saved as XML after the base properties and published as one value. They are also kept in
 * step when tokens are renamed and checked per property name during validation.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Obnevio.Collections;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Signatures;
using Obnevio.Workflow.Activities.Signatures.UI;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// Proxy object for the Sign Document activity
    /// </summary>
    [ProxyForAttribute(typeof(SignDocumentActivity))]
    [CommonWorkflowCategoryAttribute("CategoryMetadata")]
    [SRDisplayNameAttribute("SignDocumentActivity_Name")]
    [SRDescriptionAttribute("SignDocumentActivity_Desc")]
    [SRBitmapAttribute("SignDocumentActivity")]
    [DesignerAttribute(typeof(SignDocumentSignatureValidator), typeof(LFValidatorBase))]
    [Obnevio.ComponentModel.HelpTopicAttribute("Sign Document")]
    [DefaultProperty(CertificateOptionsPropertyName)]
    [SRCommonManagedTokenAttribute("SignatureId", typeof(int), true, MetaTypes = TokenMetaTypes.Any | TokenMetaTypes.Multivalue, MultiValued = true)]
    [CombinedPropertiesSummaryAttribute(new string[]
    {
        "ProfileId",
        "EntryInformation",
        "CertificateOptions",
        "TargetProperties"
    })]
    public class SignDocumentActivityProxy : SingleEntryActivityProxy, IAttachedPropertyActivity<WorkflowAttachmentFile>, IAttachedPropertyActivity<X509CertificateReference>, DocumentSignatureTarget.IDesigner, ITokenRenamedTarget
    {
        // These names are shared by GetProperty, SetProperty, GetPropertyNames, the change
        // notifications and validation. OptionsProperty is also the name the whole options object
        // is published under.
        public const string OptionsProperty = "Options";
        public const string TargetPropertiesPropertyName = "TargetProperties";
        public const string CertificateOptionsPropertyName = "CertificateOptions";

        /// <summary>
        /// Holds the Sign Document activity options.
        /// </summary>
        private SignDocumentOptions options = new SignDocumentOptions();

        #region DocumentSignatureTarget.IDesigner Members
        // These are the settings the DocumentSignatureTarget edit control reads from this
        // activity. The no-countersigning choice is always offered, and both labels come from this
        // activity's resources.
        bool DocumentSignatureTarget.IDesigner.ShowNoCountersigningOption
        {
            get { return true; }
        }

        string DocumentSignatureTarget.IDesigner.SignatureByIDText
        {
            get { return Resources.SignDocument_Target_ByIDText; }
        }

        string DocumentSignatureTarget.IDesigner.SignaturesByFilterText
        {
            get { return Resources.SignDocument_Target_ByFilterText; }
        }
        #endregion

        #region IAttachedPropertyActivity<X509CertificateReference> Members

        [Browsable(false)]
        string IAttachedPropertyActivity<X509CertificateReference>.AttachedPropertyId
        {
            // The id is shared with CertificateId, so reading or writing here is the same as using
            // that property, including its change notification under CertificateOptions.
            get { return this.CertificateId; }
            set { this.CertificateId = value; }
        }
        #endregion

        #region IAttachedPropertyActivity<WorkflowAttachmentFile> Members

        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowAttachmentFile>.AttachedPropertyId
        {
            get { return this.options.Properties.ImageAttachmentId; }

            set
            {
                // This works on a copy, so the live signing properties are left unchanged here.
                // Only the SignatureImage setter writes the new id into the options, which lets
                // its setter see the old value first.
                SignatureSigningProperties newImageAttachmentID = this.options.Properties.Clone();
                newImageAttachmentID.ImageAttachmentId = value;
                SignatureImage = newImageAttachmentID.ImageAttachmentId;
                RefreshRootSummary();
            }
        }

        /// <summary>
        /// Gets the attached image attachment.
        /// </summary>
        /// <value>The image attachment for the activity.</value>
        [Browsable(false)]
        public virtual WorkflowAttachmentFile Attachment
        {
            get
            {
                // A null or empty image id means no image is chosen, so no lookup is done.
                if (string.IsNullOrEmpty(SignatureImage)) return null;
                // Try to find the image attachment in the Workflow attached properties
                IAttachedPropertyContainer root = this.RootActivity as IAttachedPropertyContainer;
                if (root != null)
                {
                    // Null is returned when the root activity is not an attached-property
                    // container or has no attachment collection. Otherwise the collection's lookup
                    // result for the id is returned as is.
                    WorkflowAttachmentFileCollection attachments = AttachedPropertyUtils.GetAttachments(root, false);
                    if (attachments != null)
                    {
                        return attachments.GetProperty(SignatureImage);
                    }
                }
                return null;
            }
        }

        #endregion

        #region IAttachedPropertyActivity<X509CertificateReference> Members

        [Browsable(false)]
        public virtual X509CertificateReference Certificate
        {
            get
            {
                // This resolves the id the same way Attachment does, but against the root's
                // certificate collection. No id, a root that is not a container, or a missing
                // collection all give null.
                if (string.IsNullOrEmpty(this.CertificateId))
                    return null;

                // Get attached property collection.
                IAttachedPropertyContainer root = this.RootActivity as IAttachedPropertyContainer;
                if (root != null)
                {
                    X509CertificateReferenceCollection certificates = AttachedPropertyUtils.GetCertificates(root, false);
                    if (certificates != null)
                    {
                        return certificates.GetProperty(this.CertificateId);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The id of the certificate element used to sign the document.
        /// </summary>
        [Browsable(false)]
        public virtual string CertificateId
        {
            // The id lives in the options object. The setter keeps every other certificate setting
            // and replaces only the id, so the change goes through CertificateOptions and raises
            // its notification.
            get { return options.InternalCertificateId; }
            set { this.CertificateOptions = new CertificateOptions(value, options.Properties.IncludeImage, options.Properties.ImageAttachmentId, options.Properties.IncludeComment, options.Properties.Comment); }
        }

        #endregion

        #region Signing Properties Properties
        /// <summary>
        /// Gets or sets the image attachment id to use when signing the document.
        /// </summary>
        [Browsable(false)]
        public string SignatureImage
        {
            // Like CertificateId, this setter replaces only the image id inside a new
            // CertificateOptions and lets that setter store it and raise the change.
            get { return this.options.Properties.ImageAttachmentId; }
            set { this.CertificateOptions = new CertificateOptions(this.options.InternalCertificateId, options.Properties.IncludeImage, value, options.Properties.IncludeComment, options.Properties.Comment); }
        }
        #endregion

        #region Workflow Bindable Properties
        /// <summary>
        /// Gets or sets the entry information of the document to sign.
        /// </summary>
        [SRDisplayNameAttribute("SignDocument_DocumentToSign")]
        [SortableAttribute(10)]
        [BindingTarget(true)]
        [EditControlAttribute(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [SREntryInformationSummaryAttribute("DocumentToSign", false)]
        public override Obnevio.Workflow.ComponentModel.EntryInformation82 EntryInformation
        {
            // The override only adds designer attributes; the value is still stored by the base
            // class.
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }

        /// <summary>
        /// Gets or sets the certificate used to sign the document.
        /// </summary>
        [SRDisplayNameAttribute("SignDocument_Certificate")]
        [EditControlAttribute(typeof(CertificateEditControl))]
        [SortableAttribute(20)]
        [CertificateOptionsSummaryAttribute]
        public virtual CertificateOptions CertificateOptions
        {
            // Each read builds a new CertificateOptions from the current options. Changing the
            // returned object therefore does not change the activity, and callers must assign it
            // back through the setter.
            get { return new CertificateOptions(this.options.InternalCertificateId, options.Properties.IncludeImage, options.Properties.ImageAttachmentId, options.Properties.IncludeComment, options.Properties.Comment); }
            set
            {
                // The old snapshot is taken before any field is copied so the notification carries
                // the previous values. The five fields are then copied into the shared options
                // object, which CertificateId, SignatureImage and Attachment also read.
                CertificateOptions oldValue = this.CertificateOptions;
                if (oldValue != value)
                {
                    this.options.InternalCertificateId = value.CertificateId;
                    this.options.Properties.IncludeImage = value.IncludeImage;
                    this.options.Properties.ImageAttachmentId = value.SignatureImage;
                    this.options.Properties.IncludeComment = value.IncludeComment;
                    this.options.Properties.Comment = value.SignatureComment;
                    this.OnPropertyChanged(CertificateOptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Holds the Sign Document activity options.
        /// </summary>
        /// <value>The Sign Document activity options.</value>
        [Browsable(false)]
        public SignDocumentOptions Options
        {
            get { return options; }
            set
            {
                // Replacing the options object swaps the certificate, image, comment and target
                // settings together. The notification is raised only under the Options name, not
                // under CertificateOptions or TargetProperties.
                if (options != value)
                {
                    SignDocumentOptions oldValue = options;
                    options = value;
                    this.OnPropertyChanged(OptionsProperty, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the target signatures to retrieve.
        /// </summary>
        /// <value>The target signature properties.</value>
        [SRDisplayNameAttribute("SignDocument_Target_Name")]
        [EditControlAttribute(typeof(DocumentSignatureTarget))]
        [SortableAttribute(50)]
        [SignatureTargetPropertiesSummaryAttribute]
        public SignatureTargetProperties TargetProperties
        {
            get { return this.options.Target; }
            set
            {
                // The target settings are stored directly on the options object. A new value is
                // stored and announced only when the != comparison reports a difference.
                if (this.options.Target != value)
                {
                    SignatureTargetProperties oldValue = this.options.Target;
                    this.options.Target = value;
                    this.OnPropertyChanged(TargetPropertiesPropertyName, oldValue, value);
                }
            }
        }

        #endregion

        // The two composite properties are served by name here, and every other name falls through
        // to the base class.
        public override object GetProperty(string name)
        {
            if (name == TargetPropertiesPropertyName) return this.TargetProperties;
            else if (name == CertificateOptionsPropertyName) return this.CertificateOptions;
            return base.GetProperty(name);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == TargetPropertiesPropertyName)
            {
                // The value is cast to the property type, so a value of another type throws
                // InvalidCastException. Returning true tells the caller the name was handled here.
                this.TargetProperties = (SignatureTargetProperties)value;
                return true;
            }
            if (propertyName == CertificateOptionsPropertyName)
            {
                this.CertificateOptions = (CertificateOptions)value;
                return true;
            }
            else return base.SetProperty(propertyName, value);
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // The two composite names are appended after the base names, so the base order is
            // kept.
            List<String> baseProperties = new List<string>(base.GetPropertyNames());
            baseProperties.Add(TargetPropertiesPropertyName);
            baseProperties.Add(CertificateOptionsPropertyName);
            return baseProperties.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // The whole options object is assigned in one step under the Options name, after the
            // base class publishes its own properties.
            publisher.AssignToProperty(this, OptionsProperty, this.Options);
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string str;

            // The comment text is edited in place, bypassing the CertificateOptions setter, so no
            // change notification fires. The property refresh and summary refresh are raised
            // explicitly instead.
            if (ActivityTokenUtil.UpdateNameOfTokens(options.Properties.Comment, oldName, newName, part, data, out str, null))
            {
                options.Properties.Comment = str;
                NotifyPropertyRefresh(CertificateOptionsPropertyName, false, true, true);
                this.Description.RefreshSummary();
            }

            // Signature ids are rewritten inside the array the target properties already hold, so
            // no setter runs. A single refresh is sent after the loop if any id changed.
            string[] targetSignatureIds = options.Target.TargetSignatureIds;

            if (targetSignatureIds != null)
            {
                bool shouldRefresh = false;
                // For example, with three ids where only the second refers to the renamed token,
                // only element 1 is replaced, shouldRefresh becomes true, and one refresh follows.
                for (int i = 0; i < targetSignatureIds.Length; i++)
                {
                    string result;
                    if (ActivityTokenUtil.UpdateNameOfTokens(targetSignatureIds[i], oldName, newName, part, data, out result, null))
                    {
                        targetSignatureIds[i] = result;

                        shouldRefresh = true;
                    }
                }

                if (shouldRefresh)
                {
                    NotifyPropertyRefresh(TargetPropertiesPropertyName, false, true, true);
                    this.Description.RefreshSummary();
                }
            }
        }

        #region ReadProperties, WriteProperties
        /// <summary>
        /// Reads the properties.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            // The options element is read right after the base properties, in the same order
            // WriteProperties writes them, because the reader only moves forward.
            base.ReadProperties(reader);
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes the properties.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // This must stay in step with ReadProperties: base properties first, then the
            // SignatureOptions element.
            options.WriteXml(writer, null);
        }
        #endregion

        /// <summary>
        /// Gets the validation property name the property error will be saved under when VaidateProperty() is called.
        /// Errors reported against the attachment id are redirected to the certificate options property.
        /// </summary>
        /// <param name="propertyName">Property the attachment error was emitted for (probably).</param>
        /// <returns></returns>
        protected override string RemapValidationPropertyName(string propertyName)
        {
            string result;
            // For example, an error raised for AttachmentId is shown under CertificateOptions,
            // which carries the image id. Every other name keeps the base mapping.
            if (propertyName == "AttachmentId")
            {
                result = CertificateOptionsPropertyName;
            }
            else
            {
                result = base.RemapValidationPropertyName(propertyName);
            }

            return result;
        }

        /// <summary>
        /// Validates the property.
        /// </summary>
        /// <param name="propertyName">The property.</param>
        /// <param name="collection">Collection where errors should be stored.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            if (propertyName == CertificateOptionsPropertyName)
            {
                // One certificate-required error covers three cases: no options, an empty id, or
                // an id not found among the root's attached certificates.
                if (this.CertificateOptions == null || string.IsNullOrEmpty(this.CertificateOptions.CertificateId) || this.Certificate == null)
                {
                    collection.AddError(ActivityWarnings.CertificateRequired, 1);
                }

                if (this.CertificateOptions != null)
                {
                    // Whitespace-only counts as missing here. Trace: IncludeImage true with
                    // SignatureImage " " adds the image-required error and skips the attachment
                    // lookup.
                    if (this.CertificateOptions.IncludeImage && string.IsNullOrWhiteSpace(this.CertificateOptions.SignatureImage))
                    {
                        collection.AddError(ActivityWarnings.Validation_SignDocumentImageRequired, 1);
                    }
                    else
                    {
                        // Reached also when no image is requested, so an attachment without an id
                        // is reported even with IncludeImage off; a missing one only when requested.
                        WorkflowAttachmentFile attachment = this.Attachment;
                        if (attachment != null && attachment.Id <= 0)
                        {
                            // An attachment that resolves but has an Id of zero or less is
                            // reported by its name as not found.
                            collection.AddError(WER.FormatErrorMessage((int)WMillNativeMethods.RepositoryAccessCodes.EFM_E_ATTACHMENT_ID_NOT_FOUND, attachment.Name));
                        }
                        else if (attachment == null && this.CertificateOptions.IncludeImage)
                        {
                            collection.AddError(ActivityWarnings.Validation_SignDocumentImageRequired, 1);
                        }
                    }
                }
            }
            
            // Signature ids are required only at the DocumentOnly signing level with
            // IncludeSignatureIds set. A null array, or one holding only empty values, adds
            // SignaturesRequired.
            if (propertyName == TargetPropertiesPropertyName && this.TargetProperties.SigningLevel == DocumentSigningLevel.DocumentOnly)
            {
                if (this.TargetProperties.IncludeSignatureIds)
                {
                    if (this.TargetProperties.TargetSignatureIds == null || this.TargetProperties.TargetSignatureIds.OnlyHasEmptyValues())
                    {
                        collection.AddError(ActivityWarnings.SignaturesRequired);
                    }
                }
            }

            // The base check runs for every property name, after the checks above.
            base.ValidateProperty(propertyName, collection);
        }
    }
}
