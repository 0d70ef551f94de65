/*
 * Holds and edits the settings of the import-briefcase workflow activity. It exposes the
 * destination path, destination volume and import file as editable, bindable properties, but keeps
 * their values in a single ImportBriefcaseOptions object. Values can be set through the typed
 * properties or by name through GetProperty/SetProperty, and both routes end in the same options
 * instance. That instance is written to XML and read back after the base properties, handed whole
 * to the publisher as Options, and checked property by property in ValidateProperty. When a token
 * it references is renamed, OnTokenRenamed rewrites the stored values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Briefcases
{
    /// <summary>
    /// The Designer attribute ties this proxy to ImportBriefcaseActivityValidator, and ProxyFor
    /// names the activity type it stands in for. Every editable value lives in the options field,
    /// not in fields of this class.
    /// </summary>
    [SRDescription("ImportBriefcaseActivity_Desc")]
    [SRDisplayName("ImportBriefcaseActivity_Name")]
    [Designer(typeof(ImportBriefcaseActivityValidator), typeof(LFValidatorBase))]
    [DefaultProperty("DestinationPath")]
    [SRMetadata(new string[] { "Metadata_ImportBriefcase" })]
    [HelpTopic("Import Briefcase")]
    [DesignerVisible(false)]
    [ProxyFor(typeof(ImportBriefcaseActivity))]
    public class ImportBriefcaseActivityProxy : ProfileActivityProxy, ISupportBindingValidation, ITokenRenamedTarget
    {
        #region Variables

        // These three names are the keys shared by GetProperty, SetProperty, GetPropertyNames, the
        // change notifications and ValidateProperty, so renaming one means keeping them all in
        // step.
        public const string DestinationPathPropertyName = "DestinationPath";
        public const string DestinationVolumePropertyName = "DestinationVolume";
        public const string ImportPathPropertyName = "ImportPath";

        // Starts with a default options object, so the property getters and OnTokenRenamed can
        // dereference it before anything has been loaded.
        private ImportBriefcaseOptions options = new ImportBriefcaseOptions();

        #endregion Variables

        #region Constructors

        public ImportBriefcaseActivityProxy()
        {

        }

        #endregion Constructors

        #region Properties

        [SRDisplayName("ImportBriefcase_DestinationPath_Name")]
        [SRInstructions("ImportBriefcase_DestinationPath_Inst")]
        [EditControl(typeof(EntryPathEditControl), false)]
        [DefaultVisible(true)]
        [PropertyDependency("ProfileId", PropertyDependencyRequirement.RequiredProperty)]
        
        [Sortable(13)]
        public EntryPath DestinationPath
        {
            get { return this.options.DestinationPath; }
            set {
                // The change test is by reference. Assigning a different EntryPath with the same
                // text still raises a change, while assigning the same instance after mutating it
                // raises none.
                if (!object.ReferenceEquals(this.options.DestinationPath, value))
                {
                    EntryPath oldValue = this.options.DestinationPath;
                    this.options.DestinationPath = value;
                    this.OnPropertyChanged(DestinationPathPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("ImportBriefcase_Volume_Name")]
        [EditControl(typeof(VolumeLookupEditControl), false)]
        [DefaultVisible(true)]
        [PropertyDependency("ProfileId", PropertyDependencyRequirement.RequiredProperty)]

        [Sortable(14)]
        public VolumeLookup DestinationVolume
        {
            get { return this.options.DestinationVolume; }
            set
            {
                if (!object.ReferenceEquals(this.options.DestinationVolume, value))
                {
                    VolumeLookup oldValue = this.options.DestinationVolume;
                    this.options.DestinationVolume = value;
                    this.OnPropertyChanged(DestinationVolumePropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("ImportBriefcase_ImportPath_Name")]
        [EditControl(typeof(ServerFilePathBrowserEditControl))]
        [BindingTarget(true)]
        public WorkflowFileData ImportPath
        {
            get { return this.options.ImportPath; }
            set
            {
                if (!object.ReferenceEquals(this.options.ImportPath, value))
                {
                    WorkflowFileData oldValue = this.options.ImportPath;
                    this.options.ImportPath = value;
                    this.OnPropertyChanged(ImportPathPropertyName, oldValue, value);
                }
            }
        }

        [ReadOnly(true)]
        [SRDisplayName("ImportBriefcaseActivity_ParentEntry_Name")]
        [BindingSource(true)]
        [Browsable(false)]
        [SRPropertyToken("ImportBriefcaseActivity_ParentEntry_Name", MetaTypes = TokenMetaTypes.Folder, IsParentToken = true)]
        public EntryInformation82 ParentFolder
        {
            // Always reads as null and ignores writes. The property carries only its attributes,
            // which declare a parent-folder token as a binding source.
            get { return null; }
            set { }
        }

        [Browsable(false)]
        public ImportBriefcaseOptions Options
        {
            get { return this.options; }
            // Replaces the options object wholesale without raising any property change.
            set { this.options = value; }
        }

        #endregion

        #region Methods

        #region Overrides

        // Answers the three own property names from options and passes every other name to the
        // base proxy.
        public override object GetProperty(string propertyName)
        {
            if (propertyName == DestinationPathPropertyName)
            {
                return DestinationPath;
            }
            else if (propertyName == DestinationVolumePropertyName)
            {
                return DestinationVolume;
            }
            else if (propertyName == ImportPathPropertyName)
            {
                return ImportPath;
            }
            return base.GetProperty(propertyName);
        }

        // A value of the wrong type makes the cast throw InvalidCastException, while null passes
        // through and clears the setting. Returns true once a name is handled here, and otherwise
        // returns the base result.
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == DestinationPathPropertyName)
            {
                DestinationPath = (EntryPath)value;
                return true;
            }
            else if (propertyName == DestinationVolumePropertyName)
            {
                DestinationVolume = (VolumeLookup)value;
                return true;
            }
            else if (propertyName == ImportPathPropertyName)
            {
                ImportPath = (WorkflowFileData)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Base names come first, and the three own names are appended after them.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(DestinationPathPropertyName);
            propertyNames.Add(DestinationVolumePropertyName);
            propertyNames.Add(ImportPathPropertyName);
            return propertyNames.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // The whole options object, rather than each property separately, is assigned to the
            // published activity's Options property.
            publisher.AssignToProperty(this, "Options", this.options);
        }

        public override void PublishToken(IWorkflowProxyPublisher publisher, Token token)
        {
            // Do not publish tokens for ParentFolder
            if (DynamicRootActivity != null)
            {
                // The skip applies only when DynamicRootActivity is set. When it is null, every
                // token, ParentFolder ones included, goes to the base publisher.
                TokenBindingPath bindingPath = new TokenBindingPath(token);
                if (bindingPath.PropertyName == "ParentFolder")
                {
                    return;
                }
            }

            base.PublishToken(publisher, token);
        }

        #endregion Overrides

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // ImportPath is the only binding target, so it is the only property whose bindings are
            // checked.
            return new string[] { ImportPathPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // Returns null for any other property and for an unbound ImportPath. A bound
            // ImportPath yields its single binding.
            if (property == ImportPathPropertyName && IsBound(property))
            {
                return new ActivityBindingProxy[] { GetBinding(property) };
            }
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == ImportPathPropertyName)
            {
                // A binding on ImportPath must supply a WorkflowFileData.
                return new Type[] { typeof(WorkflowFileData) };
            }

            return null;
        }

        #endregion ISupportBindingValidation Members

        #region ITokenRenamedTarget Members

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // Each of the three settings is checked on its own, so one rename can update several
            // of them. The summary refresh runs once at the end if any of them changed.
            bool dirty = false;

            string newString;
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.DestinationPath.Path, oldName, newName, part, data, out newString, null))
            {
                // The path is cloned before the new text is set, which leaves the previous
                // EntryPath instance untouched. The change is announced through
                // NotifyPropertyRefresh rather than through the setter's OnPropertyChanged.
                this.options.DestinationPath = this.options.DestinationPath.Clone();
                this.options.DestinationPath.Path = newString;
                NotifyPropertyRefresh(DestinationPathPropertyName, false, true, true);
                dirty = true;
            }

            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.DestinationVolume.SearchValue, oldName, newName, part, data, out newString, null))
            {
                // The new VolumeLookup keeps the existing lookup type and carries the renamed
                // search value.
                this.options.DestinationVolume = new VolumeLookup(this.options.DestinationVolume.LookupType, newString);
                NotifyPropertyRefresh(DestinationVolumePropertyName, false, true, true);
                dirty = true;
            }

            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.ImportPath.WorkflowPath, oldName, newName, part, data, out newString, null))
            {
                // Unlike the other two settings, the import file object is edited in place.
                this.options.ImportPath.WorkflowPath = newString;
                NotifyPropertyRefresh(ImportPathPropertyName, false, true, true);
                dirty = true;
            }

            if (dirty)
            {
                Description.RefreshSummary();
            }
        }

        #endregion ITokenRenamedTarget Members

        #region Serialization

        protected override void ReadProperties(XmlReader reader)
        {
            // Base properties are read first, matching the order in which WriteProperties writes
            // them. The options are read with no version and no service provider.
            base.ReadProperties(reader);
            this.options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.options.WriteXml(writer, null);
        }

        #endregion Serialization

        #region Validation

        /// <summary>
        /// Validates the specified property.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == DestinationPathPropertyName)
            {
                // A missing path object and an empty path text produce the same error.
                if (this.DestinationPath == null || string.IsNullOrEmpty(this.DestinationPath.Path))
                {
                    collection.AddError(ActivityWarnings.Validation_BriefcaseDestination_Blank);
                }
            }

            if (propertyName == DestinationVolumePropertyName)
            {
                // With LookupType UseParentVolume, an empty search value is accepted. With any
                // other type, for example FindByName with an empty name, the error is added.
                if (this.DestinationVolume == null ||
                    (this.options.DestinationVolume.LookupType != VolumeLookupType.UseParentVolume
                    && string.IsNullOrEmpty(this.DestinationVolume.SearchValue)))
                {
                    collection.AddError(ActivityWarnings.Validation_VolumeNotSpecified);
                }
            }

            // When ImportPath is bound it is skipped here, so only a literal path is checked.
            if (propertyName == ImportPathPropertyName && !IsBound(ImportPathPropertyName))
            {
                if (string.IsNullOrEmpty(this.options.ImportPath.WorkflowPath) &&
                    string.IsNullOrEmpty(this.options.ImportPath.WorkflowPath))
                {
                    collection.AddError(ActivityWarnings.Validation_ExportFileNotSet, 1);
                }
            }
        }

        #endregion Validation

        #endregion
    }
}
