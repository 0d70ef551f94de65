/*
 * Design-time proxy for a trustee lookup activity. It holds two editable option objects, one for
 * the lookup (directory, lookup value or trustee reference, format) and one for folders, and
 * exposes them by name through GetProperty and SetProperty. It also saves them to XML and
 * validates them. Publish turns them into a LookupTrusteeOptions object that is assigned to the
 * runtime activity's Options property. The attached-property ids for folder map, trustee directory
 * and trustee reference read and write parts of these options. Token renames are pushed into the
 * custom folder value and the free-text lookup value.
 */
namespace Obnevio.Workflow.Activities.LookupUser {
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Workflow.ComponentModel.Design;
    using System.Xml;

    using Activities.LookupUser.Runtime;
    using Activities.LookupUser.UI;

    using Obnevio.ComponentModel;
    using Obnevio.Serialization;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.AttachedProperties;
    using Obnevio.Workflow.ComponentModel.Data;
    using Obnevio.Workflow.ComponentModel.Design;

    using IObjectReference = Obnevio.Serialization.IObjectReference;
    using IServiceProvider = System.IServiceProvider;

    #endregion Using Directives 

    /// <summary>
    /// Abstract base: each concrete subclass supplies TrusteeStyle and may override
    /// ModifyOptionsForPublish to adjust the published options.
    /// </summary>
    [DefaultProperty("ProxyOptions")]
    [SRPropertyToken("LookupTrustee_ResultsFound", typeof(Boolean), "ResultsFound", MetaTypes = TokenMetaTypes.Element)]
    [Designer(typeof(LookupTrusteeValidator), typeof(LFValidatorBase))]
    public abstract class LookupTrusteeActivityProxyBase : ActivityProxyEx, 
        IAttachedPropertyActivity<WorkflowFolderMap>, 
        IAttachedPropertyActivity<WorkflowTrusteeDirectory>,
        IAttachedPropertyActivity<WorkflowTrusteeReference>,
        ISupportDataTokens, 
        ITokenRenamedTarget
    {
        #region Public And Virtual Members

        /// <summary>
        /// These names are the keys used by GetProperty, SetProperty and GetPropertyNames, the
        /// change and refresh notifications, and the ValidateProperty switch.
        /// </summary>
        public const String ProxyOptionsPropertyName = "ProxyOptions";
        public const String FolderOptionsPropertyName = "FolderOptions";
        public const String CustomFolderMapIdPropertyName = "CustomFolderMapId";

        /// <summary>
        /// Both option objects start as fresh instances, so the getters return non-null values
        /// unless a setter assigns null.
        /// </summary>
        LookupTrusteeProxyOptions proxyOptions = new LookupTrusteeProxyOptions();
        LookupTrusteeProxyFolderOptions folderOptions = new LookupTrusteeProxyFolderOptions();

        /// <summary>
        /// Gets or sets the LookupUser proxy options.
        /// </summary>
        [SRDisplayName("LookupTrustee_Options")]
        [EditControl(typeof(LookupTrusteeEditControl), ShowInstructions = false)]
        [Sortable(10)]
        [LookupTrusteeSummary]
        public virtual LookupTrusteeProxyOptions ProxyOptions {
            get {
                return this.proxyOptions;
            }
            // The setter compares by reference, so changing the current instance in place and
            // assigning it back raises no change. This is why the attached-property setters below
            // clone, change the clone, then assign it.
            set {
                if (!Object.ReferenceEquals(this.proxyOptions, value)) {
                    LookupTrusteeProxyOptions oldValue = this.proxyOptions;
                    this.proxyOptions = value;
                    this.OnPropertyChanged(ProxyOptionsPropertyName, oldValue, value);
                    // Only a ProxyOptions change refreshes the root summary; the FolderOptions
                    // setter only raises the property change.
                    this.RefreshRootSummary();
                }
            }
        }

        /// <summary>
        /// Gets or sets the folder collection options.
        /// </summary>
        [SRDisplayName("LookupTrustee_FolderOptions")]
        [EditControl(typeof(LookupTrusteeFolderControl), ShowInstructions = false)]
        [Sortable(20)]
        [FolderOptionsSummary]
        [SRCategory("Advanced")]
        public LookupTrusteeProxyFolderOptions FolderOptions {
            get {
                return this.folderOptions;
            }
            set {
                if (!Object.ReferenceEquals(this.folderOptions, value)) {
                    LookupTrusteeProxyFolderOptions oldValue = this.folderOptions;
                    this.folderOptions = value;
                    this.OnPropertyChanged(FolderOptionsPropertyName, oldValue, value);
                }
            }
        }

        [Browsable(false)]
        public virtual string CustomFolderMapId
        {
            // Reads and writes the shared FolderMapOptions object in place, so setting this raises
            // no OnPropertyChanged for FolderOptions.
            get 
            {
                return this.folderOptions.FolderMapOptions.CustomMappingId;
            }

            set
            {
                this.folderOptions.FolderMapOptions.CustomMappingId = value;

                // Make sure the name gets inserted as well
                if (!String.IsNullOrEmpty(value))
                {
                    // The display name is filled from the root's folder map collection. If the
                    // root is not a container, or the id matches no map, the earlier
                    // CustomMappingName stays as it was.
                    IAttachedPropertyContainer container = this.RootActivity as IAttachedPropertyContainer;
                    if (container != null)
                    {
                        WorkflowFolderMapCollection folderMaps = AttachedPropertyUtils.GetFolderMaps(container);
                        if (folderMaps != null)
                        {
                            WorkflowFolderMap map = folderMaps.GetFolderMap(value);
                            if (map != null)
                            {
                                this.folderOptions.FolderMapOptions.CustomMappingName = map.Name;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RoundRobin becomes the RoundRobinRouting flag at publish time; at run time that flag
        /// makes GenerateTaskOptions attach the first subscription id.
        /// </summary>
        [Browsable(false)]
        public virtual bool RoundRobin {
            get;
            set;
        }

        /// <summary>
        /// Feeds the ReturnUserWithValidFolderOnly flag through the default
        /// ModifyOptionsForPublish.
        /// </summary>
        [Browsable(false)]
        public virtual bool RequireValidFolder {
            get;
            set;
        }

        [Browsable(false)]
        protected internal abstract ProxyTrusteeStyle TrusteeStyle {
            get;
        }

        #endregion Public And Virtual Members

        #region IObjectReference Members

        /// <summary>
        /// The folder-map attached-property id is routed to CustomFolderMapId, so setting it also
        /// refreshes the cached map name.
        /// </summary>
        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowFolderMap>.AttachedPropertyId {
            get {
                return this.CustomFolderMapId;
            }
            set {
                this.CustomFolderMapId = value;
            }
        }

        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowTrusteeDirectory>.AttachedPropertyId {
            get {
                return this.ProxyOptions.ProviderInternalId;
            }
            set {
                // Cloning first gives ProxyOptions a new reference, so the assignment at the end
                // raises the change and the summary refresh.
                LookupTrusteeProxyOptions options = this.ProxyOptions.Clone();
                options.ProviderInternalId = value;

                // Make sure the name gets inserted as well
                if (!String.IsNullOrEmpty(value))
                {
                    IActivityProxyEx rootActivity = this.RootActivity;
                    if (rootActivity != null)
                    {
                        IAttachedPropertyContainer container = (IAttachedPropertyContainer)this.RootActivity;
                        WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(container, false);
                        if (directories != null)
                        {
                            WorkflowTrusteeDirectory directory = directories.GetProperty(value);
                            if (directory != null)
                            {
                                // The directory's name is copied so the activity shows a readable
                                // provider name. An id with no matching directory keeps the
                                // earlier display name.
                                options.ProviderNameDisplay = directory.Name;
                            }
                        }
                    }
                }

                this.ProxyOptions = options;
            }
        }

        [Browsable(false)]
        string IAttachedPropertyActivity<WorkflowTrusteeReference>.AttachedPropertyId
        {
            get
            {
                return this.ProxyOptions.TrusteeInternalId;
            }
            set
            {
                // Same clone-and-assign pattern as the directory id, but no display name is looked
                // up for the trustee.
                LookupTrusteeProxyOptions options = this.ProxyOptions.Clone();
                options.TrusteeInternalId = value;
                this.ProxyOptions = options;
            }
        }

        /// <summary>
        /// FolderOptions and ProxyOptions return true here. CustomFolderMapId is set and then also
        /// passed on to base.SetProperty, whose result is returned.
        /// </summary>
        public override Boolean SetProperty(String propertyName, Object value) {
            if (propertyName == FolderOptionsPropertyName) {
                this.FolderOptions = (LookupTrusteeProxyFolderOptions)value;
                return true;
            }
            if (propertyName == ProxyOptionsPropertyName) {
                this.ProxyOptions = (LookupTrusteeProxyOptions)value;
                return true;
            }

            if (propertyName == CustomFolderMapIdPropertyName)
            {
                this.CustomFolderMapId = (string)value;
            }

            return base.SetProperty(propertyName, value);
        }

        public override Object GetProperty(String propertyName) {
            if (propertyName == FolderOptionsPropertyName) {
                return this.FolderOptions;
            }
            if (propertyName == ProxyOptionsPropertyName) {
                return this.ProxyOptions;
            }
            if (propertyName == CustomFolderMapIdPropertyName)
            {
                return this.CustomFolderMapId;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// The base names come first, followed by the three names this class handles in GetProperty
        /// and SetProperty.
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<String> GetPropertyNames() {
            List<String> propertyNamess = new List<String>(base.GetPropertyNames());
            propertyNamess.Add(FolderOptionsPropertyName);
            propertyNamess.Add(ProxyOptionsPropertyName);
            propertyNamess.Add(CustomFolderMapIdPropertyName);
            return propertyNamess.AsReadOnly();
        }

        #endregion

        #region ActivityProxyBase Members

        /// <summary>
        /// Builds the runtime options from the proxy options. The directory is looked up by
        /// ProviderInternalId. If it is found, options are filled and assigned to the runtime
        /// activity's Options property. Otherwise the method falls through to the throw, naming the
        /// missing provider and this activity.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            LookupTrusteeOptions options = new LookupTrusteeOptions();

            // Find the trustee directory
            IAttachedPropertyContainer container = (IAttachedPropertyContainer)this.RootActivity;
            WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(container, true);
            WorkflowTrusteeDirectory directory = directories.GetProperty(this.proxyOptions.ProviderInternalId);
            if (directory != null)
            {
                options.ProviderName = directory.QualifiedName;

                options.SearchValue = this.proxyOptions.LookupValue;
                // A trustee reference id switches to qualified-name search. For example, with
                // TrusteeInternalId set and a matching trustee, SearchValue becomes that trustee's
                // QualifiedName and the flag stays on. With no match, the flag is cleared and the
                // free-text LookupValue set above is kept.
                bool qualifiedName = !String.IsNullOrEmpty(this.proxyOptions.TrusteeInternalId);
                options.SetOption(LookupTrusteeOptionFlags.QualifiedNameSearch, qualifiedName);

                if (qualifiedName)
                {
                    WorkflowTrusteeReferenceCollection trustees = AttachedPropertyUtils.GetTrustees(container, true);
                    WorkflowTrusteeReference trustee = trustees.Find(this.proxyOptions.TrusteeInternalId);
                    // If the id no longer matches any trustee, the free-text lookup value is used.
                    if (trustee != null)
                    {
                        options.SearchValue = trustee.QualifiedName;
                    }
                    else
                    {
                        options.SetOption(LookupTrusteeOptionFlags.QualifiedNameSearch, false);
                    }
                }
                else
                {
                    options.SearchValue = this.proxyOptions.LookupValue;
                }

                // The manager token flag is turned on for every published lookup.
                options.SetOption(LookupTrusteeOptionFlags.CreateManagerToken, true);
                options.SetOption(LookupTrusteeOptionFlags.RoundRobinRouting, this.RoundRobin);

                // Find the hint 
                WorkflowTrusteePropertyReference trusteeProperty = directory.Properties.Find(this.proxyOptions.LookupFormat);
                if (trusteeProperty != null)
                {
                    options.PropertyHint = trusteeProperty.PropertyName;
                }

                // Only the folder map id is published. At run time GenerateTaskOptions resolves it
                // against the workflow's folder map collection and skips it when it is empty or
                // unknown.
                options.WorkflowFolderMapping = this.folderOptions.FolderMapOptions.CustomMappingId;
                options.CustomFolder = this.folderOptions.CustomFolderValue;

                // The hook runs after every other option is set, so a subclass can override any of
                // them before the options are assigned.
                this.ModifyOptionsForPublish(options);
                publisher.AssignToProperty(this, LookupTrusteeActivity.OptionsPropertyName, options);
                return;
            }

            // Reached only when no trustee directory matches ProviderInternalId.
            throw WER.NewInvalidOperationException(WFErr.ActivityDirectoryNotFound, this.proxyOptions.ProviderNameDisplay, this.DisplayName);
        }

        /// <summary>
        /// Offers one data token per trustee listing column, carrying the column's name, type,
        /// display name and meta type.
        /// </summary>
        List<DataToken> ISupportDataTokens.GetTokens(IActivityProxyEx activity, ActivityBindingProxy binding, CultureInfo cultureInfo) {
            List<DataToken> tokens = new List<DataToken>();
            foreach (WorkflowDataColumn column in TrusteeListing.CreateColumns(null, cultureInfo)) {
                tokens.Add(new DataToken(column.Name, column.ColumnType, column.DisplayName, column.MetaType));
            }
            return tokens;
        }
        #endregion ActivityProxyBase Members

        /// <summary>
        /// Applies a token rename to the custom folder value and, in free-text mode, to the lookup
        /// value. The fields are replaced directly instead of going through the property setters,
        /// so each change is announced with NotifyPropertyRefresh. The summary is refreshed once at
        /// the end if either value changed.
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data) {
            bool needRefresh = false;

            string newValue;

            // Check the custom folder name first
            if (ActivityTokenUtil.UpdateNameOfTokens(this.folderOptions.CustomFolderValue, oldName, newName, part, data, out newValue)) {
                // Builds new folder options from a clone of the old ones, with the new custom folder
                // value and the existing FolderMapOptions instance, which stays shared with the old
                // object.
                LookupTrusteeProxyFolderOptions newOption = this.folderOptions.Clone();
                newOption.CustomFolderValue = newValue;
                newOption.FolderMapOptions = this.folderOptions.FolderMapOptions;
                this.folderOptions = newOption;
                this.NotifyPropertyRefresh(FolderOptionsPropertyName, false, true, true);
                needRefresh = true;
            }

            // Only when there are no qualified name references we change the lookup value
            if (String.IsNullOrEmpty(this.ProxyOptions.TrusteeInternalId)) {
                if (ActivityTokenUtil.UpdateNameOfTokens(this.proxyOptions.LookupValue, oldName, newName, part, data, out newValue)) {
                    LookupTrusteeProxyOptions newOption = this.proxyOptions.Clone();
                    newOption.LookupValue = newValue;
                    this.proxyOptions = newOption;
                    this.NotifyPropertyRefresh(ProxyOptionsPropertyName, false, true, true);
                    needRefresh = true;
                }
            }

            if (needRefresh) {
                this.Description.RefreshSummary();
            }
        }



        /// <summary>
        /// Allows derived classes to modify the options before getting published
        /// </summary>
        /// <param name="options"></param>
        protected virtual void ModifyOptionsForPublish(LookupTrusteeOptions options) {
            // An override that does not call this base method leaves ReturnUserWithValidFolderOnly
            // unset.
            options.SetOption(LookupTrusteeOptionFlags.ReturnUserWithValidFolderOnly, this.RequireValidFolder);
        }

        #region Xml Serialization

        /// <summary>
        /// Folder options are written before proxy options; ReadProperties must read them in the
        /// same order.
        /// </summary>
        protected override void WriteProperties(XmlWriter writer) {
            base.WriteProperties(writer);
            this.folderOptions.WriteXml(writer, null);
            this.proxyOptions.WriteXml(writer, null);
        }

        protected override void ReadProperties(XmlReader reader) {
            base.ReadProperties(reader);
            // The existing instances are filled in place, so loading raises no property-change
            // notifications.
            this.folderOptions.ReadXml(reader, null, null);
            this.proxyOptions.ReadXml(reader, null, null);
        }

        #endregion

        #region Validation
        /// <summary>
        /// Builds errors and warnings for ProxyOptions and FolderOptions only; other property names
        /// get just the base validation.
        /// </summary>
        protected override void ValidateProperty(String propertyName, IValidationErrorCollection collection) {
            base.ValidateProperty(propertyName, collection);

            switch (propertyName) {
                case ProxyOptionsPropertyName:
                    {
                        WorkflowTrusteeDirectory directory = null;
                        WorkflowTrusteeReference trusteeReference = null;

                        // Validate the trustee directory
                        if (String.IsNullOrEmpty(this.ProxyOptions.ProviderInternalId)) {
                            // A blank directory id and an id with no matching directory both
                            // report the same ProviderNotSet error.
                            collection.AddError(ActivityWarnings.Validation_Lookup_ProviderNotSet);
                        }
                        else {
                            // Make sure that the trustee directory exists
                            IAttachedPropertyContainer container = (IAttachedPropertyContainer)this.RootActivity;
                            if (container != null) {
                                WorkflowTrusteeDirectoryCollection directories = AttachedPropertyUtils.GetTrusteeDirectories(container);
                                if ((collection == null) || ((directories != null) && (!directories.ContainsProperty(this.ProxyOptions.ProviderInternalId)))) {
                                    collection.AddError(ActivityWarnings.Validation_Lookup_ProviderNotSet);
                                }
                                else {
                                    // The directory is kept only when it was resolved; the
                                    // trustee-directory check further down is skipped while it is
                                    // null.
                                    if (directories != null)
                                        directory = directories.GetProperty(this.ProxyOptions.ProviderInternalId);
                                }
                            }
                        }


                        // Validate the lookup format
                        if (this.proxyOptions.SearchForUserChecked && String.IsNullOrEmpty(this.ProxyOptions.LookupFormat)) {
                            collection.AddError(ActivityWarnings.Validation_Lookup_FormatNotSet);
                        }

                        // Make sure that the reference is entered
                        bool hasReference = true;
                        if (!this.ProxyOptions.SearchForUserChecked && string.IsNullOrEmpty(this.ProxyOptions.TrusteeInternalId)) {
                            hasReference = false;
                        }
                        else if (this.ProxyOptions.SearchForUserChecked && string.IsNullOrEmpty(this.ProxyOptions.LookupValue)) {
                            hasReference = false;
                        }

                        if (!hasReference)
                            collection.AddError(ActivityWarnings.Validation_Lookup_ValueIsBlank);

                        // Check to see if the Trustee exists, and is part of the specified directory
                        if (!string.IsNullOrEmpty(ProxyOptions.TrusteeInternalId) && directory != null)
                        {
                            IAttachedPropertyContainer container = (IAttachedPropertyContainer)this.RootActivity;
                            if (container != null)
                            {
                                //
                                // Find the corresponding property
                                //
                                WorkflowTrusteeReferenceCollection trustees = AttachedPropertyUtils.GetTrustees(container, false);
                                if (trustees != null)
                                {
                                    trusteeReference = trustees.GetProperty(this.proxyOptions.TrusteeInternalId);
                                }
                            }
                        }
                        // A trustee from a different directory only raises a warning naming the
                        // selected directory, so the activity can still publish.
                        if (trusteeReference != null && directory != null)
                        {
                            if (!String.Equals(trusteeReference.InternalDirectoryId, directory.InternalId))
                            {
                                collection.AddWarning(ActivityWarnings.Validation_NotInDirectory, 10, directory.Name);
                            }
                        }
                    }
                    break;
                case FolderOptionsPropertyName:
                    // Each folder choice that is checked must have a value. A checked custom
                    // folder with no text, or a checked folder map with no id, is an error.
                    if (this.FolderOptions.CustomFolderValueChecked && String.IsNullOrEmpty(this.FolderOptions.CustomFolderValue)) {
                        collection.AddError(ActivityWarnings.Validation_CustomFolder_NotSpecified);
                    }

                    if (this.FolderOptions.FolderMapChecked && String.IsNullOrEmpty(this.FolderOptions.FolderMapOptions.CustomMappingId)) {
                        collection.AddError(ActivityWarnings.Validation_CustomFolderMap_NotSpecified);
                    }
                    break;
                default:
                    break;
            }


        }

        #endregion Validation 

    }

}
