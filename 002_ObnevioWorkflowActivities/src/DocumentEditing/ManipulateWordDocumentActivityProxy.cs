/*
 * Serves as the designer-side proxy for the Word-document editing activity, keeping its file path,
 * save options and manipulation list in one ManipulateWordDocumentActivityOptions object. Property
 * setters write into that object, raise change events and refresh the combined summary.
 * GetProperty and SetProperty expose the same three values by name. Publish copies the options and
 * turns each bound mail-merge data source into a numbered file-data property before it hands the
 * copy to the runtime activity. The rest of the class renames tokens inside the stored strings,
 * reports bindings and managed tokens, validates the file and save settings, and reads or writes
 * the options next to the base properties.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.DocumentEditing.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.DocumentEditing
{
    /// <summary>
    /// Represents the Modify Word Document activity.
    /// </summary>
    [
        SRDisplayName("ModifyWordDocumentActivityProxy_Name"),
        SRDescription("ModifyWordDocumentActivityProxy_Desc"),
        SRBitmap("UpdateWordDocument"),
        CommonWorkflowCategory("CategoryDatabase"),
        CombinedPropertiesSummary(new string[] { "FilePath", "Manipulations", "SaveOptions" }),
        RegistryDesignerVisible(typeof(ManipulateWordDocumentActivity)),
        LFActivityValidator(typeof(ManipulateWordDocumentActivityValidator)),
        ProxyFor(typeof(ManipulateWordDocumentActivity)),
        HelpTopic("Resources/Activities/Update Word Document")]
    public class ManipulateWordDocumentActivityProxy : ActivityProxyBase, IAttachedPropertyActivity<WorkflowAttachmentFile>, ISupportBindingValidation, ITokenRenamedTarget, IManageTokens
    {
        /// <summary>
        /// The name of the save options property. 
        /// </summary>
        public const string SaveOptionsProperty = "SaveOptions";

        /// <summary>
        /// The name of the manipulation options property. 
        /// </summary>
        public const string ManipulationsProperty = "Manipulations";

        /// <summary>
        /// The name of the source file path property. 
        /// </summary>
        public const string FilePathProperty = "FilePath";

        /// <summary>
        /// The name of the attachment id property.
        /// </summary>
        public const string AttachmentIdPropertyName = "AttachmentId";

        /// <summary>
        /// The core activity options. 
        /// </summary>
        private ManipulateWordDocumentActivityOptions options = new ManipulateWordDocumentActivityOptions();

        /// <summary>
        /// Constructs an instance of <see cref="ManipulateWordDocumentActivityProxy"/>.
        /// </summary>
        public ManipulateWordDocumentActivityProxy()
        {
            // Turning this on makes the base call OnAnyActivityDisplayNameChanged, which refreshes
            // the manipulations display when a mail-merge source activity is renamed.
            this.SubscribeToAnyActivityDisplayNameChanged = true;
        }

        #region Public properties

        /// <summary>
        /// The Word document to manipulate.
        /// </summary>
        [
            SRDisplayName("ModifyWordDocument_FilePath"),
            WorkflowFileSummary("ImportEdoc_Summary"),
            EditControl(typeof(ServerFilePathBrowserEditControl)),
            BindingTarget(true),
            Sortable(30)
        ]
        public virtual WorkflowFileData FilePath
        {
            get
            {
                return this.options.FilePath;
            }
            set
            {
                // Events and the summary refresh run only when the new value differs by !=, so
                // setting the same value again is silent.
                if (this.options.FilePath != value)
                {
                    // The old value is captured before the assignment so that change listeners
                    // receive both values.
                    WorkflowFileData oldValue = this.FilePath;

                    this.options.FilePath = value;
                    OnPropertyChanged(FilePathProperty, oldValue, value);
                    // The root summary combines FilePath, Manipulations and SaveOptions, so any of
                    // the three setters refreshes it.
                    RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// The options for saving the document.
        /// </summary>
        [
            SRDisplayName("ModifyWordDocument_SaveOptions"),
            SRCategory("Advanced"),
            Sortable(50),
            EditControl(typeof(DocumentSaveOptionsEditControl))
        ]
        public virtual SaveDocumentOptions SaveOptions
        {
            get
            {
                return this.options.SaveOptions;
            }
            set
            {
                if (this.options.SaveOptions != value)
                {
                    SaveDocumentOptions oldValue = this.options.SaveOptions;

                    this.options.SaveOptions = value;
                    OnPropertyChanged(SaveOptionsProperty, oldValue, value);
                    RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// The options for all manipulation items.
        /// </summary>
        [SRDisplayName("ManipulateWordDocument_Manipulations")]
        [EditControl(typeof(DocumentModificationsEditControl))]
        [Sortable(70)]
        public virtual ManipulationOptions Manipulations
        {
            get
            {
                return this.options.Manipulations;
            }
            set
            {
                if (this.options.Manipulations != value)
                {
                    ManipulationOptions oldValue = this.options.Manipulations;

                    this.options.Manipulations = value;
                    this.OnPropertyChanged(ManipulationsProperty, oldValue, value);
                    this.RefreshRootSummary();
                }
            }
        }

        #endregion

        #region IAttachedPropertyActivity<WorkflowAttachmentFile>

        // Only a file flagged as Workflow has an attachment identity, which is its WorkflowPath.
        // Files with any other kind of flag report an empty id.
        string IAttachedPropertyActivity<WorkflowAttachmentFile>.AttachedPropertyId
        {
            get
            {
                if (this.FilePath.HasFlag(WorkflowFileFlags.Workflow))
                {
                    return this.FilePath.WorkflowPath;
                }
                else
                    return String.Empty;
            }
            set
            {
                if (this.FilePath.HasFlag(WorkflowFileFlags.Workflow))
                {
                    // The code builds a changed copy and assigns it through the setter, instead of
                    // editing the current object, so the change event and summary refresh still
                    // run.
                    WorkflowFileData importFile = this.FilePath.Clone();
                    importFile.WorkflowPath = value;
                    this.FilePath = importFile;
                }      
            }
        }        

        /// <summary>
        /// The new file.
        /// </summary>
        /// <remarks><para>This is a placeholder so that the file output value can be bound.
        /// The actual value is set by the underlying activity.</para></remarks>
        [SRDisplayName("ModifyWordDocument_ResultFile"),
        SRPropertyToken("ModifyWordDocument_ResultFile", IsParentToken = false, MetaTypes = TokenMetaTypes.FileData),
        BindingSource(true),
        Browsable(false)
        ]
        public virtual WorkflowFileData ResultFile
        {
            get
            {
                // Always returns null at design time. The property exists only so that later
                // activities can bind to the produced file.
                return null;
            }
        }            

        #endregion

        #region ISupportAttachment

        [Browsable(false)]
        public virtual WorkflowAttachmentFile Attachment
        {
            get
            {
                // An attachment is looked up only for a workflow file that has a non-empty
                // WorkflowPath. Otherwise the property returns null straight away.
                if (!this.FilePath.Flags.HasFlag(WorkflowFileFlags.Workflow))
                    return null;

                if (string.IsNullOrEmpty(this.options.FilePath.WorkflowPath))
                    return null;

                // Attachments are stored on the root activity, and the WorkflowPath is used as the
                // key into that collection. If the root is not a container, or holds no
                // attachments, the result is null.
                IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                if (container != null)
                {
                    WorkflowAttachmentFileCollection attachments = AttachedPropertyUtils.GetAttachments(container, false);
                    if (attachments != null)
                        return attachments.GetProperty(options.FilePath.WorkflowPath);
                }
                return null;
            }
        }

        #endregion

        #region Public methods

        /// <inheritdoc/>
        public override object GetProperty(string name)
        {
            // Only the three properties held in options are handled here. Every other name falls
            // through to the base class.
            if (name == ManipulateWordDocumentActivityProxy.SaveOptionsProperty)
                return this.SaveOptions;
            else if (name == ManipulateWordDocumentActivityProxy.FilePathProperty)
                return this.FilePath;
            else if (name == ManipulateWordDocumentActivityProxy.ManipulationsProperty)
                return this.Manipulations;

            return base.GetProperty(name);
        }

        /// <inheritdoc/>
        public override bool SetProperty(string propertyName, object value)
        {
            // The value is cast to the property's type, so a wrongly typed value throws an
            // InvalidCastException. A recognised name returns true only after it has gone through
            // the normal setter.
            if (propertyName == ManipulateWordDocumentActivityProxy.SaveOptionsProperty)
                this.SaveOptions = (SaveDocumentOptions)value;
            else if (propertyName == ManipulateWordDocumentActivityProxy.FilePathProperty)
                this.FilePath = (WorkflowFileData)value;
            else if (propertyName == ManipulateWordDocumentActivityProxy.ManipulationsProperty)
                this.Manipulations = (ManipulationOptions)value;            
            else
                return base.SetProperty(propertyName, value);

            return true;
        }

        /// <inheritdoc/>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The three option-backed names are appended after the base names, matching what
            // GetProperty and SetProperty accept.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(ManipulateWordDocumentActivityProxy.SaveOptionsProperty);
            propertyNames.Add(ManipulateWordDocumentActivityProxy.FilePathProperty);
            propertyNames.Add(ManipulateWordDocumentActivityProxy.ManipulationsProperty);
            return propertyNames.AsReadOnly();
        }

        /// <inheritdoc/>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {           
            base.Publish(publisher);

            // Copy options because we're going to manipulate the values
            // for publishing and we don't want to affect the proxy's copy.
            ManipulateWordDocumentActivityOptions publishOptions = this.options.Clone();
            // Make sure that all the mail merge options use binding data source file property name.
            int index = 0;
            // The index counts only entries that have a binding, so the generated names stay
            // contiguous. For example, entries [bound, unbound, bound] receive the names for 0 and
            // 1. At most 20 are converted: at the 21st bound entry the loop stops, and that entry
            // and any later ones keep their Binding.
            foreach (MailMergeOptions mailMergeOptions in publishOptions.Manipulations.MailMergeOptions)
            {
                if (mailMergeOptions.Binding != null)
                {
                    if(index >= 20)
                    {
                        break;
                    }

                    // The copy's FilePropertyName is set to the same name under which the binding
                    // is published, which ties each merge entry to its data property.
                    mailMergeOptions.FilePropertyName = WorkflowFileData.GetFileDataPropertyName(index);
                    // This call goes through the override below. Because the name is not FilePath,
                    // it is published unchanged.
                    OnPublishBinding(publisher, mailMergeOptions.FilePropertyName, mailMergeOptions.Binding);
                    // Clear the binding because we just converted it to activity properties
                    mailMergeOptions.Binding = null;

                    ++index;
                }
            }
             
            // Only the modified copy is published, so the proxy's own options keep their bindings
            // for further editing.
            publisher.AssignToProperty(this, "Options", publishOptions);
        }

        /// <inheritdoc/>
        public ActivityBindingProxy[] GetBindings(string property)
        {
            // For FilePath, the single binding that the base class stores for that property is
            // wrapped in a one-element array.
            if (property == FilePathProperty)
            {
                ActivityBindingProxy binding = base.GetBinding(property);

                return new ActivityBindingProxy[] { binding };
            }
            else if (property == ManipulationsProperty)
            {
                // Manipulations has no single binding; instead, the binding of every mail-merge
                // entry that has one is collected, which can give an empty array.
                List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();

                foreach (MailMergeOptions mailMergeOptions in this.options.Manipulations.MailMergeOptions)
                {
                    if (mailMergeOptions.Binding != null)
                    {
                        bindings.Add(mailMergeOptions.Binding);
                    }
                }

                return bindings.ToArray();
            }

            // Properties other than these two report no bindings and no binding types.
            return null;
        }

        /// <inheritdoc/>
        public Type[] GetBindingTypes(string property)
        {
            if (property == FilePathProperty || property == ManipulationsProperty)
            {
                // Both properties accept only file data: the source document and each mail-merge
                // data source.
                return new Type[] { typeof( WorkflowFileData) };
            }
            return null;
        }

        /// <inheritdoc/>
        public string[] GetPropertiesWithBindingsToValidate()
        {
            // These two names are the same ones that GetBindings and GetBindingTypes recognise.
            List<string> bindableProperties = new List<string>();
            bindableProperties.Add(FilePathProperty);
            bindableProperties.Add(ManipulationsProperty);
            return bindableProperties.ToArray();
        }

        /// <inheritdoc/>
        public void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // hasChange tracks the save file name, and hasReplacementChange tracks everything
            // under Manipulations. Each one triggers a refresh of its own property only.
            string result;
            bool hasChange = false;
            // The nested options are edited in place rather than through the property setters, so
            // each change has to be followed by an explicit NotifyPropertyRefresh.
            if (ActivityTokenUtil.UpdateNameOfTokens(this.SaveOptions.FileName, oldName, newName, part, data, out result))
            {
                this.SaveOptions.FileName = result;
                NotifyPropertyRefresh(SaveOptionsProperty, false, true, true);
                hasChange = true;
            }

            bool hasReplacementChange = false;
            // Find and replace texts can both hold tokens, so both sides of each item are
            // rewritten.
            foreach (FindReplaceItemOption item in this.options.Manipulations.FindReplaceOptions)
            {
                if (ActivityTokenUtil.UpdateNameOfTokens(item.OldValue, oldName, newName, part, data, out result))
                {
                    item.OldValue = result;
                    hasReplacementChange = true;
                }
                if (ActivityTokenUtil.UpdateNameOfTokens(item.NewValue, oldName, newName, part, data, out result))
                {
                    item.NewValue = result;
                    hasReplacementChange = true;
                }
            }

            // For mail merge, the table name is checked, and so are each simple item's field name,
            // field value and field option value.
            foreach (MailMergeOptions item in this.options.Manipulations.MailMergeOptions)
            {
                if (ActivityTokenUtil.UpdateNameOfTokens(item.TableName, oldName, newName, part, data, out result))
                {
                    item.TableName = result;
                    hasReplacementChange = true;
                }

                foreach (SimpleMergeItem simpleMergeItem in item.SimpleMergeItems)
                {
                    if (ActivityTokenUtil.UpdateNameOfTokens(simpleMergeItem.FieldName, oldName, newName, part, data, out result))
                    {
                        simpleMergeItem.FieldName = result;
                        hasReplacementChange = true;
                    }
                    if (ActivityTokenUtil.UpdateNameOfTokens(simpleMergeItem.FieldValue, oldName, newName, part, data, out result))
                    {
                        simpleMergeItem.FieldValue = result;
                        hasReplacementChange = true;
                    }
                    // This reads FieldOptions without a null check, so every SimpleMergeItem is
                    // expected to carry a FieldOptions instance.
                    if (ActivityTokenUtil.UpdateNameOfTokens(simpleMergeItem.FieldOptions.OptionValue, oldName, newName, part, data, out result))
                    {
                        simpleMergeItem.FieldOptions.OptionValue = result;
                        hasReplacementChange = true;
                    }
                }
            }

            if (hasReplacementChange)
            {
                hasChange = true;
                NotifyPropertyRefresh(ManipulationsProperty, false, true, true);
            }

            // The summary is refreshed at most once, after all replacements have been done.
            if (hasChange)
                Description.RefreshSummary();
        }

        /// <inheritdoc/>
        public IEnumerable<Token> GetManagedTokens(CultureInfo culture)
        {
            var result = new List<Token>();

            // The Email token is offered to later activities only while the save options ask for
            // an email token.
            if (this.options.SaveOptions.SaveEmailToken)
            {
                result.Add(new Token(this.SafeName, "Email", typeof(string), null, false, TokenMetaTypes.Email));
            }

            return result;
        }

        #endregion

        #region Protected methods

        /// <inheritdoc/>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // The exact name WorkflowFileData is what OnPublishBinding substitutes for FilePath,
            // so its type is fixed.
            if (property == "WorkflowFileData")
            {
                return typeof(WorkflowFileData);
            }
            else if (property.StartsWith("WorkflowFileData"))
            {
                // For other names with this prefix, the type comes from the bound source, falling
                // back to WorkflowFileData when the binding cannot report one.
                Type t = binding.GetBoundPropertyType();
                if (t == null)
                {
                    t = typeof(WorkflowFileData);
                }

                return t;
            }

            return base.GetBindingPropertyType(publisher, property, binding);
        }

        /// <inheritdoc/>
        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // A FilePath binding is published under the name WorkflowFileData, which
            // GetBindingPropertyType then resolves.
            if (property == FilePathProperty)
            {
                property = "WorkflowFileData";
            }
            base.OnPublishBinding(publisher, property, binding);
        }

        /// <inheritdoc/>
        protected override void ReadProperties(XmlReader reader)
        {
            // The base properties are read first and the options after them, mirroring
            // WriteProperties, so the two orders must stay the same.
            base.ReadProperties(reader);
            this.options.ReadXml(reader, null, null);
        }

        /// <inheritdoc/>
        protected override void WriteProperties(XmlWriter writer)
        {
            // The options element is written after the base properties, in the order
            // ReadProperties expects.
            base.WriteProperties(writer);
            this.options.WriteXml(writer, null);
        }

        /// <inheritdoc/>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // This property may be bound to a file data object or the file path property.
            if (propertyName == FilePathProperty)
            {
                // An unbound path must point at a workflow path or an existing attachment. An
                // attachment whose Id is zero or less is reported as an error by name.
                if (!IsBound(FilePathProperty))
                {
                    WorkflowAttachmentFile attachment = this.Attachment; 

                    if (string.IsNullOrEmpty(this.options.FilePath.WorkflowPath) && attachment == null)
                    {
                        collection.AddError(ActivityWarnings.Validation_DocumentNotSet, (int)ErrorLevel.Warning);
                    }

                    if (attachment != null && attachment.Id <= 0)
                    {
                        collection.AddError(WER.FormatErrorMessage(WFErr.AttachmentNotFound, attachment.Name));
                    }
                }
                else
                {
                    // The property counts as bound but no binding object is found, so this is
                    // treated like a missing document rather than as a binding error.
                    if (GetBinding(FilePathProperty) == null)
                    {
                        collection.AddError(ActivityWarnings.Validation_DocumentNotSet, (int)ErrorLevel.Warning);
                    }
                    else
                    {
                        // Otherwise the bindings are checked against the WorkflowFileData message
                        // type, and every message returned is added to the collection.
                        IEnumerable<string> errors = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.WorkflowFileData);
                        collection.AddErrors(errors);
                    }
                }
            }

            if (propertyName == SaveOptionsProperty)
            {
                // Overwriting is checked against the file kind. Output and Workflow flags are
                // tested before Windows, so a file carrying both kinds gets only the attachment
                // warning.
                bool overwrite = this.SaveOptions.OverwriteInputDocument;

                if (overwrite && this.FilePath != null)
                {
                    if (this.FilePath.Flags.HasFlag(WorkflowFileFlags.Output) || this.FilePath.Flags.HasFlag(WorkflowFileFlags.Workflow))
                    {
                        collection.AddWarning(ActivityWarnings.WorkflowAttachmentsCanNotBeOverwritten);
                    }
                    else if (this.FilePath.Flags.HasFlag(WorkflowFileFlags.Windows))
                    {
                        collection.AddWarning(ActivityWarnings.WindowsFilesCanNotBeOverwritten);
                    }
                }

                // Renaming the output with no file name gives only a warning, not an error.
                if (SaveOptions.RenameFile && string.IsNullOrEmpty(SaveOptions.FileName))
                {
                    collection.AddWarning(ActivityWarnings.Validation_NewFileNameIsEmpty);
                }
            }
        }

        /// <inheritdoc/>
        protected override string RemapValidationPropertyName(string propertyName)
        {
            /// <remarks>The both the old attachment Id property and the source file property
            /// correspond to a binding with a source file property. Retain the old property name for
            /// backward compatibility.</remarks>
            if (propertyName == AttachmentIdPropertyName)
            {
                // Validation messages raised under the old AttachmentId name are reported under
                // FilePath instead.
                return FilePathProperty;
            }

            return base.RemapValidationPropertyName(propertyName);
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            // A binding change on FilePath raises this event name, and the FilePath display is
            // refreshed in response.
            if (property == "BindingChanged: FilePath")
            {
                this.NotifyPropertyRefresh(FilePathProperty, false, true, false);
            }
            else if (property == FilePathProperty)
            {
                // The overwrite warnings under SaveOptions depend on the kind of file in FilePath,
                // so a new path revalidates them.
                RefreshPropertyValidationErrors(SaveOptionsProperty);
            }

            // The base handler runs after the extra refreshes for every property name.
            base.OnPropertyChanged(property, oldValue, newValue);
        }

        /// <inheritdoc/>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            // Only renames of an activity that a mail-merge entry is bound to refresh the
            // manipulations display and the summary.
            if (this.IsBoundTo(activity))
            {
                this.NotifyPropertyRefresh(ManipulationsProperty, true, false, false);
                Description.RefreshSummary();
            }
        }

        #endregion

        #region Private methods

        // Returns true as soon as any mail-merge binding's BoundActivityProxy equals the given
        // activity under ==. A FilePath binding is not considered here.
        private bool IsBoundTo(IActivityProxyEx activity)
        {
            foreach (MailMergeOptions mailMergeOptions in this.options.Manipulations.MailMergeOptions)
            {
                if (mailMergeOptions.Binding != null && mailMergeOptions.Binding.BoundActivityProxy == activity)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
