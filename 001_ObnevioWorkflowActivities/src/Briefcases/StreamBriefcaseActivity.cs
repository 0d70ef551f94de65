/*
 * A design-time workflow activity copies repository entries from a source connection profile into
 * a destination profile, folder path and volume. All of these settings live in one
 * StreamBriefcaseOptions object. On Publish it expands into three ordered child activities: an
 * export into a temporary briefcase file named SafeName plus ".lfb", an import of that same file
 * into the destination, and a delete of the file. GetProperty/SetProperty and the XML read/write
 * methods all go through the shared options object. Validation checks entries, destination
 * profile, path and volume, and change handlers rerun it when bound activities or the root's
 * profile collection change.
 */
using System;
using System.IO;
using System.Drawing.Design;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Diagnostics.CodeAnalysis;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Runtime.Serialization;

using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.UI.Properties;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Serialization;
using RAX = Obnevio.RepositoryAccess;
using EntryPath = Obnevio.Workflow.ComponentModel.EntryPath;

using System.Windows.Forms;
using System.Xml;

using Obnevio.Connection;

namespace Obnevio.Workflow.Activities.Briefcases
{
    /// <summary>
    /// Exports/Imports entries into another repository
    /// </summary>
    [SRDisplayName("StreamBriefcaseActivity_Name")]
    [SRDescription("StreamBriefcaseActivity_Desc")]
    [SRBitmap("streamBriefcase")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [System.ComponentModel.DefaultProperty("EntriesToCopy")]
    [System.ComponentModel.Designer(typeof(StreamBriefcaseActivityValidator), typeof(LFValidatorBase))]
    [ProxyFor(typeof(StreamBriefcaseSequence))]
    [HelpTopic("Replicate Entries")]
    [ActivityUI(typeof(Workflow.UI.CollapsedCompositeActivityUI))]
    [SRManagedToken("EntryPath_CreatedFolder", typeof(bool), true, MetaTypes = TokenMetaTypes.Logical)]
    [CombinedPropertiesSummary(
        "ProfileId",
        "Entries",
        "DestinationProfileId",
        "DestinationPath",
        "DestinationVolume",
        "Options")]
    public class StreamBriefcaseActivityProxy : ProfileCompositeActivityProxy, ISupportBindingValidation, IAdditionalAttachedProperty<WorkflowConnectionProfile>, IReassignAttachedProperties<WorkflowConnectionProfile>, ITokenRenamedTarget, IAdditionalConnectionProfileEx, IAdditionalConnectionProfile
    {
        #region Property Names

        /// <summary>
        /// Keys for GetProperty, SetProperty, change notification and validation. Entries and
        /// Options can be read through GetProperty but are neither settable through SetProperty nor
        /// listed by GetPropertyNames.
        /// </summary>
        public const string EntriesToCopyPropertyName = "EntriesToCopy";
        public const string DestinationProfileIdPropertyName = "DestinationProfileId";
        public const string DestinationPathPropertyName = "DestinationPath";
        public const string DestinationVolumePropertyName = "DestinationVolume";
        public const string EntriesPropertyName = "Entries";
        public const string OptionsPropertyName = "Options";

        #endregion

        #region Private Members

        /// <summary>
        /// Single backing store for the entries and every destination setting. The public
        /// properties delegate into it, ReadProperties/WriteProperties serialize it as one element,
        /// and Publish clones its export and import sub-options for the generated children.
        /// </summary>
        private StreamBriefcaseOptions options = new StreamBriefcaseOptions();

        #endregion

        #region Contructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamBriefcaseActivityProxy"/> class.
        /// </summary>
        public StreamBriefcaseActivityProxy()
        {
            PublishChildContainer = false;
            // These subscriptions enable the OnAnyActivityDisplayNameChanged and
            // OnAnyActivityPropertyChanged overrides below, which keep entry bindings to other
            // activities current.
            SubscribeToAnyActivityDisplayNameChanged = true;
            SubscribeToAnyActivityPropertyChanged = true;
        }

        #endregion

        #region Public Methods

        [System.ComponentModel.Browsable(false)]
        public override Boolean SupportsChildren
        {
            get
            {
                // Users cannot add children here; the export, import and cleanup steps are
                // generated in Publish instead.
                return false;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get
            {
                // The generated steps depend on order: import reads the file that export writes,
                // and cleanup deletes it afterwards.
                return ChildrenExecutionStyle.Sequential;
            }
        }

        [Sortable(12)]
        [SRDisplayName("StreamBriefcaseActivity_DestinationProfile_Name")]
        [EditControl(typeof(Workflow.UI.ActivityConnEditControl), false)]
        [SRProfileSummary("StreamBriefcase_DestinationRepository")]
        public Guid DestinationProfileId
        {
            get
            {
                return options.DestinationProfileId;
            }
            set
            {
                // A real change raises a property change. Assigning the same id only revalidates,
                // so reselecting a profile whose definition changed still refreshes its errors.
                if (options.DestinationProfileId != value)
                {
                    var oldValue = options.DestinationProfileId;
                    options.DestinationProfileId = value;
                    OnPropertyChanged(DestinationProfileIdPropertyName, oldValue, value);
                }
                else
                {
                    RefreshPropertyValidationErrors(DestinationProfileIdPropertyName);
                }
            }
        }
        /// <summary>
        /// Code that works through IAdditionalConnectionProfile sees the destination profile, while
        /// the class's own ProfileId remains the source profile.
        /// </summary>
        Guid IAdditionalConnectionProfile.ProfileId { get => DestinationProfileId; set => DestinationProfileId = value; }

        [Sortable(9)]
        [SRDisplayName("StreamBriefcaseActivity_SourceProfile_Name")]
        [EditControl(typeof(Workflow.UI.ActivityConnEditControl), false)]
        [SRProfileSummary("StreamBriefcase_SourceRepository")]
        public override Guid ProfileId
        {
            // Overridden only to attach this activity's own display name, sort order and editor;
            // the value is stored by the base class.
            get { return base.ProfileId; }
            set { base.ProfileId = value; }
        }

        [Sortable(11)]
        [SRDisplayName("ExportBriefcase_Entries_Name")]
        [DefaultVisible(true)]
        [EditControl(typeof(Activities.Briefcases.UI.StreamBriefcaseEditControl), false)]
        public EntryExportCollection EntriesToCopy
        {
            get { return options.Entries; }
            set
            {
                if (options.Entries != value)
                {
                    var oldValue = options.Entries;
                    options.Entries = value;
                    OnPropertyChanged(EntriesToCopyPropertyName, oldValue, value);

                    // After the entries change, the source profile is inferred from the first
                    // entry. If no source is set yet, it is taken from Entries[0]. With exactly
                    // one entry from a different profile, the source switches to that profile. For
                    // example, ProfileId A with two entries whose first comes from B keeps A, but
                    // a single entry from B sets B.
                    if (value != null && value.Entries.Count > 0)
                    {
                        var entryId = value.GetProfileId(value.Entries[0], this.RootActivity);
                        if (ProfileId == Guid.Empty)
                            ProfileId = entryId;
                        else if (value.Entries.Count == 1 && ProfileId != entryId)
                            ProfileId = entryId;
                    }
                }
            }
        }

        [Sortable(13)]
        [SRDisplayName("ImportBriefcase_DestinationPath_Name")]
        [SRInstructions("ImportBriefcase_DestinationPath_Inst")]
        [DefaultVisible(true)]
        [PropertyDependency(DestinationProfileIdPropertyName)]
        [EditControl(typeof(Activities.Briefcases.UI.DestinationPathEditControl), false)]
        [SRModifyExistingAttributeSummary("StreamBriefcase_DestinationPath", typeof(CombinedPropertiesSummaryAttribute), "Path", "ValidateFolderStructure")]
        public EntryPath DestinationPath
        {
            get { return options.DestinationPath; }
            set
            {
                // Raises a change only when the value differs; unlike DestinationProfileId,
                // assigning the same value does not trigger revalidation.
                if (options.DestinationPath != value)
                {
                    var oldValue = options.DestinationPath;
                    options.DestinationPath = value;
                    OnPropertyChanged(DestinationPathPropertyName, oldValue, value);
                }
            }
        }

        [Sortable(14)]
        [SRDisplayName("ImportBriefcase_Volume_Name")]
        [DefaultVisible(true)]
        [PropertyDependency(DestinationProfileIdPropertyName)]
        [EditControl(typeof(Activities.Briefcases.UI.DestinationVolumeEditControl), false)]
        [SRModifyExistingAttributeSummary("StreamBriefcase_DestinationVolume", typeof(VolumeLookupSummaryAttribute))]
        public VolumeLookup DestinationVolume
        {
            get { return options.DestinationVolume; }
            set
            {
                if (options.DestinationVolume != value)
                {
                    var oldValue = options.DestinationVolume;
                    options.DestinationVolume = value;
                    OnPropertyChanged(DestinationVolumePropertyName, oldValue, value);
                }
            }

        }

        [System.ComponentModel.ReadOnly(true)]
        [SRDisplayName("ImportBriefcaseActivity_ParentEntry_Name")]
        [BindingSource(true)]
        [System.ComponentModel.Browsable(false)]
        [SRPropertyToken("ImportBriefcaseActivity_ParentEntry_Name", IsParentToken = true, MetaTypes = TokenMetaTypes.Scalar)]
        public EntryInformation82 ParentFolder
        {
            // Always null at design time. The property exists so other activities can bind to the
            // parent-folder token, and PublishBinding redirects those bindings to the generated
            // import step.
            get { return null; }
        }

        [System.ComponentModel.Browsable(false)]
        [SRListSummary("StreamBriefcase_Entries", UseBullets = true,
        NullValueSummaryAttributeType = typeof(EntryInformationSummaryAttribute), NullValueSummaryAttributeArgs = new object[] { false })]
        public ActivityBindingProxyCollection Entries
        {
            get
            {
                // Read-only views into options.Entries used by the summary. A missing collection
                // yields null here and EntryExportOptions.None in Options.
                if (options == null || options.Entries == null)
                    return null;
                else
                    return options.Entries.Entries;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public EntryExportOptions Options
        {
            get
            {
                if (options == null || options.Entries == null)
                    return EntryExportOptions.None;
                else
                    return options.Entries.Options;
            }
        }

        #endregion

        #region IAdditionalAttachedProperty<AttachedProperty> Members

        [System.ComponentModel.Browsable(false)]
        string[] IAdditionalAttachedProperty<WorkflowConnectionProfile>.AdditionalAttachedPropertyIds
        {
            get
            {
                // Reports the destination profile as an extra attached profile, so it is tracked
                // alongside the source. Guid.ToString uses the lowercase hyphenated format, which
                // ReassignProperty compares against.
                return new string[] { DestinationProfileId.ToString() };
            }
        }

        #endregion

        #region IReassignAttachedProperties

        bool IReassignAttachedProperties<WorkflowConnectionProfile>.ReassignProperty(string oldPropertyId, string newPropertyId)
        {
            // Matches when oldPropertyId equals the destination id's string form, compared
            // case-sensitively. An empty new id clears the destination to Guid.Empty; otherwise it
            // is parsed with new Guid, which throws FormatException on a malformed string. Returns
            // true only when a reassignment happened.
            if ((string.IsNullOrEmpty(this.DestinationProfileId.ToString()) && string.IsNullOrEmpty(oldPropertyId)) || (string.Equals(this.DestinationProfileId.ToString(), oldPropertyId)))
            {
                if (string.IsNullOrEmpty(newPropertyId))
                    this.DestinationProfileId = Guid.Empty;
                else
                    this.DestinationProfileId = new Guid(newPropertyId);

                return true;
            }

            return false;
        }
        #endregion

        #region Implementation

        [System.ComponentModel.Browsable(false)]
        public Obnevio.Connection.ConnectionProfile DestinationConnectionProfile
        {
            get
            {
                // Resolves the destination id through the root activity's attached profiles.
                // Returns null when the root is not a container or no profile matches, which the
                // destination-profile validation then reports.
                if (RootActivity is IAttachedPropertyContainer)
                {
                    IAttachedPropertyContainer container = (IAttachedPropertyContainer)RootActivity;
                    WorkflowConnectionProfile profile = AttachedPropertyUtils.GetProfiles(container, true).GetProfile(DestinationProfileId);
                    if (profile != null)
                    {
                        return profile.GetProfile(null, null);
                    }
                }

                return null;
            }
        }

        #endregion

        #region Publishing

        public override void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, String proxy, String property)
        {
            //special case for binding to ParentFolder
            if (binding.BoundProperty == "ParentFolder")
            {
                // Consumers bound to this proxy's ParentFolder are rewired to the generated
                // SafeName_Import activity, which is where the folder value comes from at run
                // time.
                IActivityProxyEx exportEx = publisher.GetDynamicActivity(this, SafeName + "_Import", true);

                publisher.AddBinding(proxy, property, bindingType, exportEx.SafeName, "ParentFolder");
            }
            else
            {
                base.PublishBinding(publisher, binding, bindingType, proxy, property);
            }
        }

        public override void PublishToken(IWorkflowProxyPublisher publisher, Token token)
        {
            // Adds nothing to the base token publishing.
            base.PublishToken(publisher, token);
        }

        #endregion

        #region AbstractActivityProxy Overrides

        public override Object GetProperty(String propertyName)
        {
            // Dispatches on the exact property name and falls through to the base for every other
            // name, including ProfileId.
            if (propertyName == EntriesToCopyPropertyName)
                return EntriesToCopy;
            else if (propertyName == DestinationProfileIdPropertyName)
                return DestinationProfileId;
            else if (propertyName == DestinationPathPropertyName)
                return DestinationPath;
            else if (propertyName == DestinationVolumePropertyName)
                return DestinationVolume;
            else if (propertyName == EntriesPropertyName)
                return Entries;
            else if (propertyName == OptionsPropertyName)
                return Options;
            else
                return base.GetProperty(propertyName);
        }

        public override Boolean SetProperty(String propertyName, Object value)
        {
            // Values are cast directly: a wrong type throws InvalidCastException, and a null
            // destination profile id throws when unboxed to Guid. Names not listed here are passed
            // to the base.
            if (propertyName == EntriesToCopyPropertyName)
            {
                this.EntriesToCopy = (EntryExportCollection)value;
                return true;
            }
            else if (propertyName == DestinationProfileIdPropertyName)
            {
                this.DestinationProfileId = (Guid)value;
                return true;
            }
            else if (propertyName == DestinationPathPropertyName)
            {
                this.DestinationPath = (EntryPath)value;
                return true;
            }
            else if (propertyName == DestinationVolumePropertyName)
            {
                this.DestinationVolume = (VolumeLookup)value;
                return true;
            }
            else
                return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<String> GetPropertyNames()
        {
            // The four editable properties are appended after the base names; the read-only
            // Entries and Options are left out.
            List<String> properties = new List<String>(base.GetPropertyNames());

            properties.Add(EntriesToCopyPropertyName);
            properties.Add(DestinationProfileIdPropertyName);
            properties.Add(DestinationPathPropertyName);
            properties.Add(DestinationVolumePropertyName);

            return properties.AsReadOnly();
        }

        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            // Goes through the setter, so a changed default raises a property change and a
            // matching one revalidates. Nothing is done when no workflow is given.
            if (workflow != null)
            {
                this.DestinationProfileId = ObnevioActivityProxyUtil.GetDefaultProfileId(workflow.RootActivity, this.DestinationProfileId);
            }
        }

        #endregion

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Only EntriesToCopy has bindings to check. Each entry binding must resolve to a
            // single entry, an entry collection or an entry listing.
            return new string[] { EntriesToCopyPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == EntriesToCopyPropertyName && EntriesToCopy != null && EntriesToCopy.Entries != null)
            {
                // Returns an array copy of the entry bindings; null when there are no entries.
                return EntriesToCopy.Entries.ToArray();
            }

            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == EntriesToCopyPropertyName)
            {
                return new Type[]{
                    typeof(EntryInformation82), 
                    typeof(EntryInformationCollection), 
					typeof(EntryListing) };
            }

            return null;
        }

        #endregion

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // One temporary file descriptor is shared by all three steps. For example, SafeName
            // "Copy1" gives "Copy1.lfb". Export and import each receive their own clone so later
            // edits to one path do not affect the other.
            var briefCaseFileData = new WorkflowFileData(string.Format("{0}.lfb", SafeName), WorkflowFileFlags.Temporary);

            var export = SafeName + "_Export";
            // The export child reads from the source profile with a clone of the export options,
            // so publishing never changes this proxy's own options.
            var exportProxy = ActivityPublisher.StartPublishActivity<ExportBriefcaseActivityProxy>(publisher, this, export);
            exportProxy.ProfileId = this.ProfileId;
            exportProxy.Options = options.ExportOptions.Clone();
            exportProxy.Options.ExportPath = briefCaseFileData.Clone();
            ActivityPublisher.StopPublishActivity<ExportBriefcaseActivityProxy>(publisher, exportProxy);

            var import = SafeName + "_Import";
            var importProxy = ActivityPublisher.StartPublishActivity<ImportBriefcaseActivityProxy>(publisher, this, import);
            // The import child writes into the destination profile. PublishTokensOnParent is set
            // so the import's tokens are published on its parent.
            importProxy.ProfileId = this.DestinationProfileId;
            importProxy.Options = options.ImportOptions.Clone();
            importProxy.Options.PublishTokensOnParent = true;
            importProxy.Options.ImportPath = briefCaseFileData.Clone();
            ActivityPublisher.StopPublishActivity<ImportBriefcaseActivityProxy>(publisher, importProxy);

            // Carries the import step's ParentFolder up to this activity's ParentFolder, matching
            // the redirect in PublishBinding.
            publisher.AddBinding(this, "ParentFolder", importProxy, "ParentFolder");

            var delete = SafeName + "_Cleanup";
            var deleteProxy = ActivityPublisher.StartPublishActivity<Files.DeleteWFFileActivityProxy>(publisher, this, delete);
            // The cleanup deletes the same WorkflowPath the export wrote and the import read, with
            // FullDelete enabled.
            deleteProxy.FullDelete = true;
            deleteProxy.DeletePath = briefCaseFileData.WorkflowPath;
            ActivityPublisher.StopPublishActivity<Files.DeleteWFFileActivityProxy>(publisher, deleteProxy);
        }

        #region ITokenRenamedTarget Members

        void ITokenRenamedTarget.OnTokenRenamed(
            string oldName,
            string newName,
            IActivityProxyEx source,
            TokenRenamedPart part,
            object data)
        {

            // Rewrites renamed tokens inside the destination path text and the volume search
            // value. The path is cloned before editing so the previous EntryPath object is left
            // unchanged. The volume is replaced by a new lookup that keeps its lookup type. The
            // summary is refreshed once if either value changed.
            bool changedStuff = false;
            string newValue;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.DestinationPath.Path, oldName, newName, part, data, out newValue))
            {
                options.DestinationPath = options.DestinationPath.Clone();
                options.DestinationPath.Path = newValue;
                this.NotifyPropertyRefresh(DestinationPathPropertyName, false, true, true);
                changedStuff = true;
            }
            if (ActivityTokenUtil.UpdateNameOfTokens(options.DestinationVolume.SearchValue, oldName, newName, part, data, out newValue))
            {
                options.DestinationVolume = new VolumeLookup(options.DestinationVolume.LookupType, newValue);
                this.NotifyPropertyRefresh(DestinationVolumePropertyName, false, true, true);
                changedStuff = true;
            }

            if (changedStuff)
            {
                Description.RefreshSummary();
            }
        }

        #endregion

        #region Publishing
        /// <summary>
        /// Left empty because the source and destination profile ids are assigned to the generated
        /// export and import children in Publish.
        /// </summary>
        protected override void PublishProfileId(IWorkflowProxyPublisher publisher)
        {
            // Do nothing.
        }

        #endregion

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // The base properties are read first and then the options element, mirroring
            // WriteProperties; the two orders must stay in step. Options.ReadXml throws if the
            // reader is not on the StreamBriefcaseOptions element.
            options.ReadXml(reader, null, this);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, this);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == EntriesToCopyPropertyName)
            {
                // A null collection means the entries were never specified, and an empty one means
                // no briefcase item. Otherwise binding problems are reported as errors, profile
                // mismatches as warnings, and more than 8 entries adds a performance warning; for
                // example, 9 entries triggers it.
                if (this.EntriesToCopy == null)
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, new object[] { Resources.ExportBriefcase_Entries_Name.ToLowerInvariant() });
                }
                else if (this.EntriesToCopy.Entries.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_BriefcaseItemRequired);
                }
                else
                {
                    IEnumerable<string> entryErrors = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.List);
                    collection.AddErrors(entryErrors);
                    IEnumerable<string> errors = this.EntriesToCopy.ValidateProfileId(this);
                    collection.AddErrors(errors, ValidationErrorLevel.Warning);
                    if (this.EntriesToCopy.Entries.Count > 8)
                    {
                        collection.AddWarning(ActivityWarnings.TooManyEntries, (int)PerformanceCategories.Queueing, 8);
                    }
                }
            }

            string connProfileError;
            // Checks the resolved destination profile, which is null when the id is not among the
            // root's profiles.
            if (propertyName == DestinationProfileIdPropertyName && !ObnevioActivityProxyUtil.ValidateConnectionProfile(DestinationConnectionProfile, Resources.StreamBriefcaseActivity_DestinationProfile_Name, out connProfileError))
            {
                collection.AddError(connProfileError);
            }

            // The entry profile-mismatch warnings depend on the source profile, so a source change
            // must revalidate the entries.
            if (propertyName == "ProfileId")
            {
                // Revalidate the Entries property
                RefreshPropertyValidationErrors(EntriesToCopyPropertyName);
            }

            if (propertyName == DestinationPathPropertyName)
            {
                // A missing path object and an empty path string are both rejected.
                if (DestinationPath == null || string.IsNullOrEmpty(DestinationPath.Path))
                {
                    collection.AddError(ActivityWarnings.Validation_BriefcaseDestination_Blank);
                }
            }

            if (propertyName == DestinationVolumePropertyName)
            {
                // An error is raised when the volume is null, or when its lookup type is anything
                // other than UseParentVolume and the search value is empty. UseParentVolume with
                // an empty search value passes.
                if (DestinationVolume == null || ((options.DestinationVolume.LookupType != VolumeLookupType.UseParentVolume) && string.IsNullOrEmpty(DestinationVolume.SearchValue)))
                {
                    collection.AddError(ActivityWarnings.Validation_VolumeNotSpecified);
                }
            }
        }

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<String> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            // When an activity that the entries bind to is renamed, the entries display and
            // summary are refreshed so they show the new name.
            if (this.EntriesToCopy.IsBoundTo(activity, this.RootActivity))
            {
                NotifyPropertyRefresh(EntriesToCopyPropertyName, true);
                this.Description.RefreshSummary();
            }
        }

        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, PropertyChangedEventArgs e)
        {
            base.OnAnyActivityPropertyChanged(activity, e);
            // Another activity's source profile change can alter the profile-mismatch warnings for
            // entries bound to it. This activity's own ProfileId is handled in ValidateProperty.
            if (activity!= this && e.PropertyName == "ProfileId")
            {
                if (this.EntriesToCopy.IsBoundTo(activity, this.RootActivity))
                {
                    RefreshPropertyValidationErrors(EntriesToCopyPropertyName);
                }
            }
        }

        protected override void OnRootActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnRootActivityPropertyChanged(sender, e);
            // A change to the root's profile collection can invalidate the destination profile. If
            // that profile itself changed, a change notification with equal old and new values
            // makes dependents refresh; otherwise only the summary is refreshed.
            if (e.PropertyName == "ProfileCollection")
            {
                RefreshPropertyValidationErrors(DestinationProfileIdPropertyName);
                // Refresh Summary property
                if (ObnevioActivityProxyUtil.HasConnectionProfileChanged(DestinationProfileId, e.OldValue, e.NewValue))
                {
                    OnPropertyChanged(DestinationProfileIdPropertyName, DestinationProfileId, DestinationProfileId);
                }
                else
                {
                    Description.RefreshSummary();
                }
            }
        }

        public Guid GetProfileIdForBinding(ActivityBindingProxy proxy)
        {
            // ParentFolder bindings come from the import side and resolve against the destination
            // profile; every other binding resolves against the source profile.
            if (proxy.BoundProperty== "ParentFolder")
            {
                return DestinationProfileId;
            }
            else
            {
                return ProfileId;
            }
        }
    }
    #region StreamBriefcaseActivityValidator
    /// <summary>
    /// Reuses the import validator for the destination side and adds a cached check of the source
    /// profile.
    /// </summary>
    public class StreamBriefcaseActivityValidator : ImportBriefcaseActivityValidator
    {
        public override void Validate(ValidationContext context)
        {
            base.Validate(context);

            StreamBriefcaseActivityProxy proxy = context.Proxy as StreamBriefcaseActivityProxy;
            // Proxies of other types get only the base validation.
            if (proxy == null)
                return;

            object result = ValidationCacheHelper.ValidateProfile(proxy.ConnectionProfile, proxy.ProfileId, proxy, context.Cache);

            if (result is MetadataValidationError)
                AddError((MetadataValidationError)result, context);

            // The destination volume, path, profile and id are passed to the inherited check,
            // which validates them as an import target.
            Validate(context, proxy.DestinationVolume, proxy.DestinationPath, proxy.DestinationConnectionProfile, proxy.DestinationProfileId);
        }
    }
    #endregion
}
