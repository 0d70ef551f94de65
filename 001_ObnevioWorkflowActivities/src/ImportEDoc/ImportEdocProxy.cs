using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel.Compiler;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Project;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.UI;
using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.ImportEDoc
{
    /// <summary>
    /// Provides proxy methods for the LFServer.ImportEDoc method call
    /// </summary>
    [ProxyFor(typeof(ImportEdocActivity))]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRDisplayName("ImportEdocProxy_Name")]
    [SRDescription("ImportEdocProxy_Desc")]
    [SRBitmap("ImportEdoc")]
    [Designer(typeof(ImportEdocValidator), typeof(LFValidatorBase))]
    [HelpTopic("Attach Electronic Document")]
    [DefaultProperty("FilePath")]
    [CombinedPropertiesSummary(new string[] { "ProfileId",
                               ImportEdocProxy.FilePathProperty,
                               ImportEdocProxy.WarnIfEdocExistsProperty })]
    public class ImportEdocProxy : SingleEntryActivityProxy, IAttachedPropertyActivity<WorkflowAttachmentFile>, ISupportBindingValidation
    {
        // Key passed to GetProperty and SetProperty and to OnPropertyChanged; Publish uses it to
        // hand the whole options object to the runtime activity.
        public const string OptionsProperty = "Options";
        public const string FilePathProperty = "FilePath";
        public const string AttachmentIdPropertyName = "AttachmentId";
        public const string WarnIfEdocExistsProperty = "WarnIfEdocExists";

        // Backing store for FilePath and WarnIfEdocExists as well, so those properties read and
        // write through this object rather than holding their own state.
        private ImportEdocOptions options = new ImportEdocOptions();

        /// <summary>
        /// E-Doc options dialog box that can be set visually on the designer
        /// </summary>
        [Browsable(false)]
        public ImportEdocOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                // Reference comparison: assigning the same instance raises no change notification,
                // even if its contents were altered in place.
                if (options != value)
                {
                    ImportEdocOptions oldValue = options;
                    options = value;
                    OnPropertyChanged(OptionsProperty, oldValue, value);
                }
            }
        }

        /// <summary>
        /// The file to attach as the electronic document.
        /// </summary>
        [SRDisplayName("ImportEdoc_Filepath_Name")]
        [EditControl(typeof(ServerFilePathBrowserEditControl))]
        [BindingTarget(true)]
        [Sortable(70)]
        [WorkflowFileSummary("ImportEdoc_Summary")]
        public virtual WorkflowFileData FilePath
        {
            get
            {
                return options.FilePath;
            }
            set
            {
                // FilePath lives inside options, so replacing Options also changes what this
                // getter returns without raising a FilePath change.
                if (options.FilePath != value)
                {
                    // The old value is captured before the store so the change notification can
                    // report both values.
                    WorkflowFileData oldValue = this.FilePath;
                    options.FilePath = value;
                    this.OnPropertyChanged(FilePathProperty, oldValue, value);
                    // The root summary includes the file path, so it is rebuilt after every real
                    // change.
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// Describes the desired method of overwriting an existing edoc.
        /// </summary>
        [SRDisplayName("ImportEdoc_AdditionalOptions_Name")]
        [SRInstructions("ImportEdoc_AdditionalOptions_Instructions")]
        [EditControl(typeof(EditRadioEnumControl), ConstructorArguments = new object[] { typeof(ImportEdocConflictResolution) }, ShowInstructions = true)]
        [Sortable(72)]
        public ImportEdocConflictResolution WarnIfEdocExists
        {
            get
            {
                return options.AdditionalOptions.IfEdocExists;
            }
            set
            {
                // Writes go into the shared AdditionalOptions object, so the runtime options carry
                // the chosen conflict mode when Options is published.
                if (options.AdditionalOptions.IfEdocExists != value)
                {
                    ImportEdocConflictResolution oldValue = options.AdditionalOptions.IfEdocExists;
                    options.AdditionalOptions.IfEdocExists = value;
                    this.OnPropertyChanged(WarnIfEdocExistsProperty, oldValue, value);
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// The requested EntryInformation of the repository entry for this action.
        /// </summary>
        [SRDisplayName("ImportEdoc_Entry_Name")]
        [Sortable(80), BindingTarget(true)]
        [EditControl(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), UseDefaultEditControl = false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obnevio.Workflow.Activities.Proxies.EntryInformationSummary(true)]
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

        /// <summary>
        /// Gets the <see cref="WorkflowFileFlags"/> from the options.
        /// </summary>
        [Browsable(false)]
        public WorkflowFileFlags WorkflowFileFlags
        {
            get
            {
                // FilePath can be null after a read or an assignment, so None is returned instead
                // of dereferencing it.
                if (options.FilePath == null)
                {
                    return WorkflowFileFlags.None;
                }
                return options.FilePath.Flags;
            }
        }

        #region IAttachedPropertyActivity<WorkflowAttachmentFile> Members

        string IAttachedPropertyActivity<WorkflowAttachmentFile>.AttachedPropertyId
        {
            get
            {
                // Only attachment-backed files have an id; a plain path yields an empty string so
                // it is not treated as an attachment.
                if (this.FilePath.HasFlag(WorkflowFileFlags.Attachment))
                {
                    return this.FilePath.WorkflowPath;
                }
                return string.Empty;
            }
            set
            {
                if (this.FilePath.HasFlag(WorkflowFileFlags.Attachment))
                {
                    // The file data is cloned and reassigned rather than edited in place, so the
                    // FilePath setter sees a new instance and raises its change and summary
                    // refresh.
                    WorkflowFileData fileData = this.FilePath.Clone();
                    fileData.WorkflowPath = value;
                    this.FilePath = fileData;
                }
            }
        }

        /// <summary>
        /// Gets a WorkflowAttachmentFile property given a valid attachment ID.
        /// </summary>
        [Browsable(false)]
        public virtual WorkflowAttachmentFile Attachment
        {
            get
            {
                // Returns null for non-attachment files, for an empty attachment path, and when
                // the root activity holds no attachment collection.
                if (this.options.FilePath == null || !this.options.FilePath.Flags.HasFlag(WorkflowFileFlags.Attachment))
                {
                    return null;
                }
                if (string.IsNullOrEmpty(options.FilePath.WorkflowPath))
                {
                    return null;
                }
                IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    // The false argument is passed through as is; a null collection is handled as
                    // "no attachment".
                    WorkflowAttachmentFileCollection attachmentCollection = AttachedPropertyUtils.GetAttachments(container, false);
                    if (attachmentCollection != null)
                    {
                        return attachmentCollection.GetProperty(options.FilePath.WorkflowPath);
                    }
                }
                return null;
            }
        }

        #endregion

        #region Property Getter/Setters

        /// <summary>
        /// Overrides the base method to get property values by using these classes' property names.
        /// </summary>
        /// <param name="name">Name of the property to get.</param>
        /// <returns>Value of the property. </returns>
        public override object GetProperty(string name)
        {
            // Names not handled here fall through to the base class, so the order of these checks
            // does not matter.
            if (name == OptionsProperty)
            {
                return Options;
            }
            if (name == FilePathProperty)
            {
                return FilePath;
            }
            if (name == WarnIfEdocExistsProperty)
            {
                return WarnIfEdocExists;
            }
            return base.GetProperty(name);
        }

        /// <summary>
        /// Overrides the base method to set property values of this class with a given name.
        /// </summary>
        /// <param name="propertyName">Name of the property to set.</param>
        /// <param name="value">Value of the property to set.</param>
        /// <returns>Indicator on if the operation succeeded or failed.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsProperty)
            {
                // The casts throw if a caller passes a value of the wrong type; there is no
                // conversion.
                Options = (ImportEdocOptions)value;
                return true;
            }
            if (propertyName == FilePathProperty)
            {
                FilePath = (WorkflowFileData)value;
                return true;
            }
            if (propertyName == WarnIfEdocExistsProperty)
            {
                WarnIfEdocExists = (ImportEdocConflictResolution)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Overrides the base method to get all the property names in this class.
        /// </summary>
        /// <returns>ReadOnlyCollection of all the properties of this class. </returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Options is left out of this list, so it is reachable by name through GetProperty and
            // SetProperty but is not listed for callers that enumerate properties.
            List<string> props = new List<string>(base.GetPropertyNames());
            props.Add(FilePathProperty);
            props.Add(WarnIfEdocExistsProperty);

            return props.AsReadOnly();
        }

        /// <summary>
        /// This method turns the proxy activity into the real thing and runs it.
        /// </summary>
        /// <param name="publisher">Used to manage args and return values between the proxy activity
        /// and its real implementation.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // The options object, holding the file path and the conflict mode, is assigned after
            // the base publish so it is set on the runtime activity in one piece.
            publisher.AssignToProperty(this, OptionsProperty, this.Options);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the bindings on the given property.
        /// </summary>
        /// <param name="property">Property to get bindings from</param>
        /// <returns>An array pof ActivityBindings on the property</returns>
        public override ActivityBindingProxy[] GetBindings(string property)
        {
            if (property == FilePathProperty)
            {
                // FilePath returns exactly one binding, which may be null when the property is not
                // bound.
                ActivityBindingProxy fileBinding = base.GetBinding(property);
                return new ActivityBindingProxy[] { fileBinding };
            }

            return base.GetBindings(property);
        }

        /// <summary>
        /// Gets the binding types for the given property.
        /// </summary>
        /// <param name="property">
        /// The property.
        /// </param>
        /// <returns>
        /// Types this property can be bound to.
        /// </returns>
        public override Type[] GetBindingTypes(string property)
        {
            if (property == FilePathProperty)
            {
                return new Type[] { typeof(WorkflowFileData) };
            }

            return base.GetBindingTypes(property);
        }

        /// <summary>
        /// Returns a collection of properties that need validation
        /// when they have bindings.
        /// </summary>
        /// <returns>
        /// A collection of properties that need validation
        /// when they have bindings.
        /// </returns>
        public override string[] GetPropertiesWithBindingsToValidate()
        {
            List<string> props = new List<string>();
            props.AddRange(base.GetPropertiesWithBindingsToValidate());

            props.Add(FilePathProperty);

            return props.ToArray();
        }
        #endregion

        #region Protected Properties

        /// <summary>
        /// Retrieves the type of the property at the given target.
        /// </summary>
        /// <param name="publisher">
        /// The publisher.
        /// </param>
        /// <param name="property">
        /// The property.
        /// </param>
        /// <param name="binding">
        /// The binding.
        /// </param>
        /// <returns>
        /// The <see cref="Type"/>.
        /// </returns>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // The name checked here is the one OnPublishBinding substitutes for FilePath, so the
            // two methods must keep the same string.
            if (property == "WorkflowFileData")
            {
                return typeof(WorkflowFileData);
            }

            return base.GetBindingPropertyType(publisher, property, binding);
        }

        /// <summary>
        /// Override publish binding so that a binding on the FilePath property is published
        /// to the WorkflowFileData property.
        /// </summary>
        /// <param name="publisher">
        /// The publisher.
        /// </param>
        /// <param name="property">
        /// The property.
        /// </param>
        /// <param name="binding">
        /// The binding.
        /// </param>
        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            if (property == FilePathProperty)
            {
                // FilePath bindings are published to the runtime property named
                // "WorkflowFileData".
                property = "WorkflowFileData";
            }

            base.OnPublishBinding(publisher, property, binding);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Reads the xml properties into this class.
        /// </summary>
        /// <param name="reader">XmlReader to read properties from</param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Options are read after the base properties, matching the order WriteProperties
            // writes them; changing one order without the other breaks round-tripping.
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes the xml properties into the declartive xml for this class.
        /// </summary>
        /// <param name="writer">XmlWriter to write to.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Overrides the base class ValidateProperty definition to implement verifications for this proxy's properties.
        /// </summary>
        /// <param name="propertyName">Property to validate.</param>
        /// <param name="collection">The collection to which to add the errors.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == FilePathProperty)
            {
                // Unbound: warn when neither a path nor an attachment is set, and report an error
                // when the attachment has no positive id.
                if (!IsBound(FilePathProperty))
                {
                    WorkflowAttachmentFile attachment = this.Attachment;
                    if ((options.FilePath == null || string.IsNullOrEmpty(options.FilePath.WorkflowPath))
                        && attachment == null)
                    {
                        collection.AddError(ActivityWarnings.Validation_UploadFileNotSet, ErrorType.Warning);
                    }

                    if (attachment != null && attachment.Id <= 0)
                    {
                        collection.AddError(WER.FormatErrorMessage(WFErr.AttachmentNotFound, attachment.Name));
                    }
                }
                else if (GetBinding(FilePathProperty) == null)
                {
                    collection.AddError(ActivityWarnings.Validation_UploadFileNotSet, ErrorType.Warning);
                }
                else
                {
                    // A bound file is checked only through its binding; the literal path is not
                    // inspected.
                    IEnumerable<string> bindingErrors = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.WorkflowFile);
                    collection.AddErrors(bindingErrors);
                }
            }
        }

        /// <summary>
        /// Remaps the validation property name that shows up 
        /// in validation errors from the bindings dialog.
        /// </summary>
        /// <param name="propertyName">
        /// The property name to remap.
        /// </param>
        /// <returns>
        /// The re-mapped property name.
        /// </returns>
        protected override string RemapValidationPropertyName(string propertyName)
        {
            // Validation errors raised against the attachment id are shown on the FilePath
            // property instead.
            if (propertyName == AttachmentIdPropertyName)
            {
                return FilePathProperty;
            }
            return base.RemapValidationPropertyName(propertyName);
        }

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // Binding changes arrive as a property name with this prefix; the FilePath editor is
            // refreshed before the base handler runs.
            if (property == "BindingChanged: " + FilePathProperty)
            {
                base.NotifyPropertyRefresh(FilePathProperty, false, true, false);
            }

            base.OnPropertyChanged(property, oldValue, newValue);
        }

        #endregion
    }
}
