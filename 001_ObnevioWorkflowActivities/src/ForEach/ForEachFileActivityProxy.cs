using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.ForEach.Controllers;
using Obnevio.Workflow.Activities.ForEach.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Describes an activity that performs a looping operation over a collection of input file names
    /// </summary>
    [SRDisplayName("ForEachFileActivity_Name")]
    [SRDescription("ForEachFileActivity_Desc")]
    [CommonWorkflowCategory("CategoryRepeating")]
    [SRBitmap("ForEachFileIcon")]
    [HelpTopic("For Each File")]
    [System.ComponentModel.DefaultProperty("Options")]
    [DesignerVisible(true)]
    [System.ComponentModel.Designer(typeof(ForEachFileValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary(OptionsPropertyName)]
    public class ForEachFileActivityProxy : ForEachActivityProxyBase, ISupportBindingValidation, ITokenRenamedTarget
    {
        #region Constants
        /// <summary>
        /// Name of the CurrentFile property.
        /// </summary>
        public const string CurrentFilePropertyName = "CurrentFile";

        /// <summary>
        /// Name of the Options property.
        /// </summary>
        public const string OptionsPropertyName = "Options";

        #endregion // Constants

        #region Fields

        private ForEachFileOptions options = new ForEachFileOptions();

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <c>ForEachFileActivityProxy</c> class.
        /// </summary>
        public ForEachFileActivityProxy()
        {
            // Lets the proxy hear display-name changes of other activities so it can refresh its
            // summary when the bound activity is renamed.
            SubscribeToAnyActivityPropertyChanged = true;
            // New instances default to the token-based source; ValidateProperty and the options
            // comment both expect this to be true.
            options.FromTokenValue = true;
        }
        #endregion // Constructors

        #region Public Properties

        /// <summary>
        /// Gets the type of the controller.
        /// </summary>
        /// <value>The type of the controller.</value>
        [System.ComponentModel.Browsable(false)]
        public override Type ControllerType
        {
            get
            {
                return typeof(ForEachFileController);
            }
        }

        /// <summary>
        /// The file token that corresponds to the current iteration.
        /// </summary>
        [SRDisplayName("ForEachFileActivity_CurrentFile_Name")]
        [Sortable(2)]
        [System.ComponentModel.Browsable(false)]
        [BindingSource(true, VisibleToChildrenOnly = true)]
        [SRPropertyToken("ForEachFile_CurrentFile", IsParentToken = true, VisibleToChildren = true)]
        [SRPropertyToken("ForEachFile_CurrentFile", IsParentToken = false, VisibleToChildren = true, MetaTypes = TokenMetaTypes.FilePath)]
        public FileBookmark CurrentFile
        {
            get
            {
                // The current file only exists during execution as a dependency property, so the
                // design-time getter always returns null.
                return null; // Access via <c>Dependency Property</c>
            }
        }

        /// <summary>
        /// Gets or sets options for the proxy.
        /// </summary>
        [SRDisplayName("ForEachFileActivity_Options_Name")]
        [EditControl(typeof(ForEachFileEditControl))]
        [BindingTarget(true)]
        [ForEachFileSummary()]
        public virtual ForEachFileOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                // This is a reference comparison, so assigning an equal but separate instance
                // still raises a change notification.
                if (this.options != value)
                {
                    ForEachFileOptions oldValue = this.options;
                    this.options = value;
                    OnPropertyChanged(ForEachFileActivityProxy.OptionsPropertyName, oldValue, value);
                }
            }
        }
        #endregion // Public Properties

        #region Protected Properties

        /// <summary>
        /// Property used for collection.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override object Collection
        {
            // Files come from Options rather than a collection, so the base collection is fixed to
            // null and ignores writes.
            get { return null; }
            set { }
        }

        #endregion // Protected Properties

        #region Accessors

        /// <summary>
        /// Gets the value for the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>The value of the property.</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == ForEachFileActivityProxy.OptionsPropertyName)
            {
                return this.options;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the specified property to the specified value.
        /// </summary>
        /// <param name="propertyName">Name of the property to set.</param>
        /// <param name="value">The value to set the property to.</param>
        /// <returns>
        /// A value indicating whether the property was set or not.
        /// </returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ForEachFileActivityProxy.OptionsPropertyName)
            {
                // The cast throws if a value of another type is passed for this name.
                Options = (ForEachFileOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets a list of all properties supported by the object.
        /// </summary>
        /// <returns>
        /// A list of all properties supported by the object.
        /// </returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> list = new List<string>(base.GetPropertyNames());

            list.Add(ForEachFileActivityProxy.OptionsPropertyName);

            return list.AsReadOnly();
        }
        #endregion // Accessors

        #region Serialization Methods

        /// <summary>
        /// Map properties to the publisher.
        /// </summary>
        /// <param name="publisher">The publisher used to write properties.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Write out the values as <c>Dependency Properties</c>
            publisher.SetDependencyProperty(this, ForEachFileOptions.ForEachFileOptionsProperty, this.options);
        }
        #endregion // Serialization Methods
        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            return new string[] { ForEachFileActivityProxy.OptionsPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == OptionsPropertyName)
            {
                ActivityBindingProxy binding = GetBinding(property);
                return new ActivityBindingProxy[] { binding };
            }

            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == OptionsPropertyName)
            {
                // A binding on Options may produce either a sequence of file bookmarks or workflow
                // file data.
                return new Type[] { typeof(IEnumerable<FileBookmark>), typeof(WorkflowFileData) };
            }

            return null;
        }
        #endregion 

        #region ITokenRenamedTarget Members

        /// <summary>
        /// Both the token value and the filter may hold token names, so both are rewritten; the
        /// summary is refreshed once at the end, only if either changed.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            var anyChanges = false;

            string newValue;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.TokenValue, oldName, newName, part, data, out newValue))
            {
                options.TokenValue = newValue;
                anyChanges = true;
            }

            if (ActivityTokenUtil.UpdateNameOfTokens(options.Filter, oldName, newName, part, data, out newValue))
            {
                options.Filter = newValue;
                anyChanges = true;
            }

            if (anyChanges)
            {
                this.NotifyPropertyRefresh(OptionsPropertyName, true, false);
                Description.RefreshSummary();
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Gets the display name for the collection.
        /// </summary>
        /// <value>The name of the collection display.</value>
        protected override string CollectionDisplayName
        {
            get { return Resources.ForEachFileActivity_FileCollection_Name; }
        }

        /// <summary>
        /// Name of the property used for the current item.
        /// </summary>
        protected override string CurrentItemPropertyName
        {
            get { return CurrentFilePropertyName; }
        }

        /// <summary>
        /// Validates properties that are not in the collection.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == OptionsPropertyName)
            {
                // Without the token source, a binding is required; with it, only a non-blank token
                // value is required, and the error names a file collection for filter tokens and a
                // folder path otherwise.
                if (!Options.FromTokenValue)
                {
                    if (GetBinding(OptionsPropertyName) == null)
                    {
                        collection.AddError(ActivityWarnings.Validation_NoFilesHaveBeenSpecified, 1);
                        // Returns early so binding validation does not run when there is no
                        // binding.
                        return;
                    }

                    IEnumerable<string> errors = ActivityBindingUtil.ValidateBindings(this, CollectionPropertyName, ActivityBindingUtil.BindingTypeForValidationMessage.File);
                    collection.AddErrors(errors);
                }
                else
                {
                    if (String.IsNullOrWhiteSpace(options.TokenValue))
                    {
                        if (options.TokenObjectType == ForEachFileObjectType.Filter)
                        {
                            collection.AddError(String.Format(CultureInfo.CurrentCulture, ActivityWarnings.Validation_MustBeSpecified, CommonWorkflowStrings.FileCollection));
                        }
                        else
                        {
                            collection.AddError(String.Format(CultureInfo.CurrentCulture, ActivityWarnings.Validation_MustBeSpecified, CommonWorkflowStrings.FolderPath));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates the property used for the collection.
        /// </summary>
        protected override void ValidateCollectionProperty(IValidationErrorCollection collection)
        {

        }

        /// <summary>
        /// Write individual properties of the object to the specified XML writer.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Options are written after the base properties; ReadProperties must read them in the
            // same order.
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Reads individual properties.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Called when [any activity display name changed].
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="e">The <see cref="Obnevio.ChangedEventArgs&lt;System.String&gt;"/> instance containing the event data.</param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            ActivityBindingProxy binding = GetBinding(ForEachFileActivityProxy.CollectionPropertyName);
            // Only a rename of the activity this collection is bound to affects the summary text.
            if (activity != null && binding != null && activity == binding.BoundActivityProxy)
            {
                // Display name changed needs to regenerate the summary.
                NotifyPropertyRefresh(ForEachFileActivityProxy.OptionsPropertyName, true, false);

                Description.RefreshSummary();
            }
        }
        
        /// <summary>
        /// Indicates whether auto scope binding is allowed for the specified property.
        /// </summary>
        /// <param name="propertyName">The property.</param>
        /// <returns>Indicates whether auto scope binding is allowed.</returns>
        public override bool IsAutoScopeBindingAllowed(string propertyName)
        {
            // Auto scope binding is refused for every property.
            return false;
        }
        #endregion // Protected Methods
    }
}
