/*
 * Configures the Create Entry activity at design time and carries its settings into the workflow.
 * The proxy exposes entry type, name, parent path, volume lookup and creation options as editable
 * properties, and each setter stores its value in one shared CreateEntryOptions instance and then
 * raises a change notification. That same instance is written to and read from XML with the
 * proxy's other properties, updated in place when a referenced token is renamed, and handed to the
 * run-time activity's "Options" property by Publish. Validation reads the options and links entry
 * type to volume checks, because only non-folder entries need a volume.
 */
using Obnevio.ComponentModel;
using Obnevio.UI.EditPanel;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.CreateEntry.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Xml;
using Res = Obnevio.Workflow.Resources;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    #region proxy
    /// <summary>
    /// Provides methods for performing custom behavior when workflow creates the Create Entry activity.
    /// </summary>
    [ProxyFor(typeof(CreateEntryTaskActivity))]
    [SRDisplayName("CreateEntryActivity_Name")]
    [SRDescription("CreateEntryActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("createEntry")]
    [DesignerVisible(true)]
    [System.ComponentModel.DefaultPropertyAttribute("EntryName")]
    [HelpTopic("Create Entry")]
    [System.ComponentModel.Designer(typeof(CreateEntryValidator), typeof(LFValidatorBase))]
    [SRPropertyToken("CreateEntry_ParentFolder", typeof(Obnevio.Workflow.ComponentModel.EntryInformation82), "ParentEntry", IsParentToken = true,
        MetaTypes = TokenMetaTypes.Folder, ProxyPropertyName = "OutputParentEntry")]
    [SRManagedToken("EntryPath_CreatedFolder", typeof(string), true, MetaTypes = TokenMetaTypes.String | TokenMetaTypes.Boolean)]
    [CombinedPropertiesSummary(new string[] {"ProfileId", "EntryName", "EntryType", "VolumeLookup", "ParentPath", "CreationOptions"})]
    public class CreateEntryActivityProxy : ProfileActivityProxy, IPropertyTokens, ITokenRenamedTarget
    {
        // Name of the run-time activity property that Publish assigns the options object to; it
        // must match the Options property on CreateEntryTaskActivity.
        private const string OptionsPropertyName = "Options";

        // These names are the keys used by GetProperty, SetProperty, GetPropertyNames,
        // ValidateProperty and change notifications, so each must equal the name of the C#
        // property it stands for.
        protected const string EntryTypePropertyName = "EntryType"; 
        protected const string EntryNamePropertyName = "EntryName"; 
        protected const string ParentPathPropertyName = "ParentPath"; 
        protected const string VolumeLookupPropertyName = "VolumeLookup";
        protected const string OutputEntryPropertyName = "OutputEntry";
        protected const string CreationOptionsPropertyName = "CreationOptions";
        
        // Single backing store for every editable property of the proxy; the same object is
        // serialized, published and patched by token renames.
        private CreateEntryOptions options = new CreateEntryOptions();

        /// <summary>
        /// Creates a new Create Entry activity.
        /// </summary>
        public CreateEntryActivityProxy()
        {
        }

        /// <summary>
        /// Gets or sets the type of object to create in the repository.
        /// </summary>
        [SRDisplayName("CreateEntryActivity_EntryType_Name")]
        [Sortable(30)]
        [System.ComponentModel.Browsable(true)]
        [EditControl(typeof(EditRadioEnumControl), new object[]
		{
			typeof(EntryCreateType)
		}, false)]
        public EntryCreateType EntryType
        {
            get
            {
                return this.options.EntryType;
            }
            set
            {
                // An unchanged value returns early, so no change notification and no re-validation
                // of the volume setting is raised.
                if (this.options.EntryType == value)
                {
                    return;
                }
                // The old value is captured before assignment so OnPropertyChanged receives both
                // old and new values.
                EntryCreateType entryType = this.options.EntryType;
                this.options.EntryType = value;
                OnPropertyChanged(CreateEntryActivityProxy.EntryTypePropertyName, entryType, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the entry to create.
        /// </summary>
        [SRDisplayName("CreateEntryActivity_EntryName_Name")]
        [EditControl(typeof(TokenTextboxEditControlEx), false)]
        [Sortable(20)]
        [System.ComponentModel.Browsable(true)]
        [SRFormatSummary("CreateEntry_Name")]
        public string EntryName
        {
            get
            {
                return this.options.EntryName;
            }
            set
            {
                // String equality here is by value, so assigning the same text again raises no
                // notification.
                if (this.options.EntryName == value)
                {
                    return;
                }
                string entryName = this.options.EntryName;
                this.options.EntryName = value;
                OnPropertyChanged(CreateEntryActivityProxy.EntryNamePropertyName, entryName, value);
            }
        }

        /// <summary>
        /// Gets or sets the path of the Obnevio parent folder in the repository where the activity should create the new entry.
        /// If the destination folder doesn't exist, the activity will create it.
        /// </summary>
        [SRDisplayName("CreateEntryActivity_ParentEntryInformation_Name")]
        [EditControl(typeof(EntryPathEditControl), false)]
        [Sortable(40)]
        [System.ComponentModel.Browsable(true)]
        [SRModifyExistingAttributeSummary("CreateEntry_ParentPath",
            typeof(CombinedPropertiesSummaryAttribute),
            "Path",
            "ValidateFolderStructure")]
        public EntryPath ParentPath
        {
            get
            {
                return this.options.ParentPath;
            }
            set
            {
                // Uses the == operator of EntryPath; when it reports equality, no change
                // notification is raised.
                if (this.options.ParentPath == value)
                {
                    return;
                }
                EntryPath parentPath = this.options.ParentPath;
                this.options.ParentPath = value;
                OnPropertyChanged(CreateEntryActivityProxy.ParentPathPropertyName, parentPath, value);
            }
        }

        /// <summary>
        /// Gets or sets the default volume setting to specify which volume to save the new folder.
        /// </summary>
        [SRDisplayName("CreateEntryActivity_DefaultVolume_Name")]
        [PropertyDependency("ProfileId", PropertyDependencyRequirement.Require)]
        [EditControl(typeof(DefaultVolumeEditControl), false)]
        [Sortable(50)]
        [System.ComponentModel.Browsable(true)]
        [SRModifyExistingAttributeSummary("CreateEntry_Volume", typeof(VolumeLookupSummaryAttribute))]
        public VolumeLookup VolumeLookup
        {
            get { return this.options.VolumeLookup; }
            set 
            {
                // Compares through the property getter, which reads the same options field the
                // setter writes.
                if (VolumeLookup == value)
                    return;

                VolumeLookup volumelookup = this.options.VolumeLookup;
                this.options.VolumeLookup = value;
                OnPropertyChanged(CreateEntryActivityProxy.VolumeLookupPropertyName, volumelookup, value);
            }
        }
        /// <summary>
        /// Advanced options regarding about how the new entry should be created.
        /// </summary>
        [EditControl(typeof(EditRadioEnumControl), new object[] { typeof(AdvancedCreationOptions) }, false)]
        [SRDisplayName("CreateEntryActivity_CreationOptions_Name")]
        [Sortable(60)]
        [System.ComponentModel.Browsable(true)]
        [SRFlagsEnumSummary(typeof(AdvancedCreationOptions))]
        public AdvancedCreationOptions CreationOptions
        {
            get { return this.options.CreationOptions; }
            set
            {
                // Notifies only on a real change; the old flags are kept so listeners get both
                // values.
                if (options.CreationOptions != value)
                {
                    var oldValue = options.CreationOptions;
                    this.options.CreationOptions = value;

                    OnPropertyChanged(CreationOptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// The folder or document represented by the provided task.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [SRDisplayName("CreateEntryActivity_OutputEntry_Name")]
        [System.ComponentModel.Browsable(false)]
        [BindingSource(true)]
        public Obnevio.Workflow.ComponentModel.EntryInformation82 OutputEntry
        {
            // Always returns null on the proxy: the property is marked as a binding source for
            // other activities, and at run time the value is held by
            // CreateEntryTaskActivity.OutputEntry, which ProcessResults sets.
            get { return null; }
        }

        /// <summary>
        /// The parent of the folder or document represented by the provided task.
        /// </summary>
        [System.ComponentModel.ReadOnly(true)]
        [SRDisplayName("CreateEntryActivity_ParentEntryInformation_Name")]
        [System.ComponentModel.Browsable(false)]
        [BindingSource(true)]
        public Obnevio.Workflow.ComponentModel.EntryInformation82 ParentEntry
        {
            get { return null; }
        }

        #region IPropertyTokens Members

        /// <summary>
        /// Gets an enumerator that cycles through the activity tokens supplied by this activity.
        /// </summary>
        /// <returns>An enumerator for the PropertyTokenAttribute collection.</returns>
        public IEnumerable<PropertyTokenAttribute> GetPropertyTokens()
        {
            // Builds the one token this activity offers, bound to OutputEntry; other activities
            // can see it, but this activity cannot.
            SRPropertyTokenAttribute output = new SRPropertyTokenAttribute("CreateEntryActivity_OutputEntry_Name");
            output.BindingPath = OutputEntryPropertyName;
            output.Type = typeof(Obnevio.Workflow.ComponentModel.EntryInformation82);

            output.ProxyPropertyName = OutputEntryPropertyName;
            output.IsParentToken = true;
            output.VisibleToOthers = true;
            output.VisibleToSelf = false;

            // The token's meta type follows the chosen entry type: Folder gives a folder token and
            // Document a document token. Any other value, such as None, leaves MetaTypes unset.
            switch (EntryType)
            {
                case EntryCreateType.Folder:
                    output.MetaTypes = TokenMetaTypes.Folder;
                    break;
                case EntryCreateType.Document:
                    output.MetaTypes = TokenMetaTypes.Document;
                    break;
            }
            yield return output;

            // Only the single output token is produced.
            yield break;
        }

        #endregion

        #region properties to persist

        // Maps each persisted property name to its current value; names not handled here,
        // including OutputEntry, are passed to the base proxy.
        public override object GetProperty(string propertyName)
        {
            if (propertyName == CreateEntryActivityProxy.EntryTypePropertyName)
            {
                return EntryType;
            }
            if (propertyName == CreateEntryActivityProxy.EntryNamePropertyName)
            {
                return EntryName;
            }
            if (propertyName == CreateEntryActivityProxy.ParentPathPropertyName)
            {
                return ParentPath;
            }

            if (propertyName == CreateEntryActivityProxy.VolumeLookupPropertyName)
            {
                return VolumeLookup;
            }

            if (propertyName == CreateEntryActivityProxy.CreationOptionsPropertyName)
            {
                return CreationOptions;
            }

            return base.GetProperty(propertyName);
        }

        // Casts the value to the property's type and assigns it through the setter, so change
        // notification runs. The first three properties return true directly; the others continue
        // to the base call.
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == CreateEntryActivityProxy.EntryTypePropertyName)
            {
                EntryType = (EntryCreateType)value;
                return true;
            }
            if (propertyName == CreateEntryActivityProxy.EntryNamePropertyName)
            {
                EntryName = (string)value;
                return true;
            }
            if (propertyName == CreateEntryActivityProxy.ParentPathPropertyName)
            {
                ParentPath = (EntryPath)value;
                return true;
            }
            if (propertyName == CreateEntryActivityProxy.VolumeLookupPropertyName)
            {
                VolumeLookup = (VolumeLookup)value;
            }
            if (propertyName == CreateEntryActivityProxy.CreationOptionsPropertyName)
            {
                CreationOptions = (AdvancedCreationOptions)value;
            }

            return base.SetProperty(propertyName, value);
        }

        // Appends this activity's names after the base list; the order here does not affect
        // lookups, which match by name.
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            var list = new List<String>(base.GetPropertyNames());

            list.Add(EntryTypePropertyName);
            list.Add(EntryNamePropertyName);
            list.Add(ParentPathPropertyName);
            list.Add(OutputEntryPropertyName);
            list.Add(VolumeLookupPropertyName);
            list.Add(CreationOptionsPropertyName);

            return list.AsReadOnly();
        }

        // Lets the base publish its properties first, then gives the run-time activity the options
        // object as a whole.
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(this, OptionsPropertyName, options);
        }
        #endregion

        #region ITokenRenamedTarget Members

        // Rewrites token references in the three text settings after a token is renamed. Each
        // field is updated directly on the options object rather than through its setter, so a
        // property refresh is sent for each changed field.
        void ITokenRenamedTarget.OnTokenRenamed(
            string oldName,
            string newName,
            IActivityProxyEx source,
            TokenRenamedPart part,
            object data)
        {
            // Tracks whether any field changed, so the summary is refreshed once at most, not once
            // per field.
            bool changed = false;

            string newEntryString;
            // Example: renaming token "Name" to "Title" would turn an entry name such as "%(Name)"
            // into "%(Title)"; a true return means a new string was produced.
            if (ActivityTokenUtil.UpdateNameOfTokens(options.EntryName, oldName, newName, part, data, out newEntryString, null))
            {
                options.EntryName = newEntryString;
                this.NotifyPropertyRefresh(EntryNamePropertyName, false, true, true);

                changed = true;
            }

            String newParentPath;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.ParentPath.Path, oldName, newName, part, data, out newParentPath, null))
            {
                // A new EntryPath is built from the rewritten text, carrying over the existing
                // ValidateFolderStructure setting so only the path changes.
                options.ParentPath = new EntryPath(newParentPath, options.ParentPath.ValidateFolderStructure);
                this.NotifyPropertyRefresh(ParentPathPropertyName, false, true, true);

                changed = true;
            }

            string newVolumeName;
            if (ActivityTokenUtil.UpdateNameOfTokens(options.VolumeLookup.SearchValue, oldName, newName, part, data, out newVolumeName, null))
            {
                // Rebuilds the lookup with the same lookup type and only the search text replaced.
                options.VolumeLookup = new VolumeLookup(options.VolumeLookup.LookupType, newVolumeName);
                this.NotifyPropertyRefresh(VolumeLookupPropertyName, false, true, true);

                changed = true;
            }

            // The displayed summary combines several of these properties, so it is rebuilt when
            // any of them changed.
            if (changed)
            {
                this.Description.RefreshSummary();
            }
        }

        #endregion

        #region xml serialization

        // The base properties are read first, so the reader is positioned on the Options element
        // that WriteProperties writes after them.
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            // Written after the base properties; ReadProperties relies on this order.
            options.WriteXml(writer, null);
        }
        #endregion

        #region validation

        // The base rules run first, then the checks for the property being validated.
        override protected void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == CreateEntryActivityProxy.EntryTypePropertyName)
            {
                switch (EntryType)
                {
                    case EntryCreateType.None:
                        // None is the only entry type rejected; Folder and Document pass.
                        collection.AddError(ActivityWarnings.Validation_CreateEntry_TypeUnspecified);
                        break;
                }

                // The volume check depends on the entry type, so its errors are recomputed
                // whenever the type is validated.
                this.RefreshPropertyValidationErrors(VolumeLookupPropertyName);
            }

            if (propertyName == CreateEntryActivityProxy.EntryNamePropertyName)
            {
                // Null or empty names are reported as blank.
                if (string.IsNullOrEmpty(EntryName))
                {
                    collection.AddError(ActivityWarnings.Validation_CreateEntry_NameIsBlank);
                }
                else
                {
                    // A backslash is rejected only in literal names. Names containing tokens are
                    // left alone, because GetTaskOptions strips backslashes from the resolved name
                    // at run time.
                    bool hasTokens = TokenParser.HasTokens(EntryName);
                    if (!hasTokens && EntryName.Contains(@"\"))
                    {
                        collection.AddError(
                            Obnevio.Workflow.ActivityWarnings.Validation_CreateEntry_NameIsInvalid);
                    }
                }
            }

            if (propertyName == CreateEntryActivityProxy.VolumeLookupPropertyName)
            {
                // Folders are exempt from the volume requirement. For example, a Document with
                // FindByName and an empty search value is an error, while a Document with
                // UseParentVolume is accepted.
                if (EntryType != EntryCreateType.Folder)
                {
                    if (VolumeLookup == null || string.IsNullOrEmpty(VolumeLookup.SearchValue))
                    {
                        if (VolumeLookup.LookupType != VolumeLookupType.UseParentVolume)
                        {
                            collection.AddError(ActivityWarnings.Validation_VolumeNotSpecified);
                        }
                    }
                }
            }

            if (propertyName == CreateEntryActivityProxy.ParentPathPropertyName)
            {
                // An empty parent path is reported using the property's display name in lower case
                // as the missing item.
                if (string.IsNullOrEmpty(ParentPath.Path))
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified,
                        Res.CreateEntryActivity_ParentEntryInformation_Name.ToLowerInvariant());
                }
            }
        }
        #endregion

        #region OnPropertyChanged

        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            // A change of entry type asks the designer to refresh the volume property, because
            // whether a volume is required depends on the type.
            if (property == CreateEntryActivityProxy.EntryTypePropertyName)
            {
                this.NotifyPropertyRefresh(CreateEntryActivityProxy.VolumeLookupPropertyName, false, true, false);
            }
        }
        #endregion
    }
    #endregion

    #region Options
    /// <summary>
    /// Holds every Create Entry setting as one unit. It is serialized as a single Options element,
    /// cloned for each run and resolved there.
    /// </summary>
    [System.Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public sealed class CreateEntryOptions : Obnevio.Serialization.ILfSerializable, ICloneable
    {
        /// <summary>
        /// XML names: EntryType and CreationOptions are attributes of the Options element, while
        /// EntryName is a child element followed by the parent path and volume content.
        /// </summary>
        public const String XmlElementName = "Options";
        public const String XmlAttributeEntryType = "EntryType";
        public const String XmlElementEntryName = "EntryName";
        public const String XmlElementParentPath = "ParentPath";
        public const String XmlAttributeCreationOptions = "CreationOptions";

        /// <summary>
        /// Defaults for a new activity: create a folder, no name, use the parent folder's volume
        /// with no search text, an empty parent path, and the zero value of the creation options.
        /// </summary>
        private EntryCreateType entryType = EntryCreateType.Folder;
        private String entryName = null;
        private VolumeLookup volumeLookup = new VolumeLookup(VolumeLookupType.UseParentVolume, string.Empty);

        private EntryPath parentPath = new EntryPath();
        private AdvancedCreationOptions creationOptions;

        /// <summary>
        /// Gets or set the type of object to create in the repository.
        /// </summary>
        public EntryCreateType EntryType
        {
            get { return entryType; }
            set { entryType = value; }
        }

        /// <summary>
        /// Gets or sets the name of the entry to create.
        /// </summary>
        public string EntryName
        {
            get { return entryName; }
            set { entryName = value; }
        }

        /// <summary>
        /// Gets or sets the default volume setting to specify which volume to save the new folder.
        /// </summary>
        public VolumeLookup VolumeLookup
        {
            get { return volumeLookup; }
            set { volumeLookup = value; }
        }

        /// <summary>
        /// Gets or sets the path of the Obnevio parent folder in the repository where the activity should create the new entry.
        /// If the destination folder (or any of its parent folders) doesn't exist, the activity will create it.
        /// </summary>
        public EntryPath ParentPath
        {
            get { return parentPath; }
            set { parentPath = value; }
        }

        /// <summary>
        /// Gets or sets advanced creation options regarding how the new entry should be created.
        /// </summary>
        public AdvancedCreationOptions CreationOptions
        {
            get { return creationOptions; }
            set { creationOptions = value; }
        }

        #region Serialization

        /// <summary>
        /// Reads the element that WriteXml writes. The reader must be positioned on the Options
        /// start element; any other element raises an unexpected-element error.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                entryType = Obnevio.Serialization.XmlUtility.GetAttributeAsEnum<EntryCreateType>(reader, XmlAttributeEntryType);

                // The CreationOptions attribute falls back to None when it is absent.
                creationOptions = Obnevio.Serialization.XmlUtility.GetAttributeAsEnum<AdvancedCreationOptions>(
                    reader,
                    XmlAttributeCreationOptions,
                    AdvancedCreationOptions.None);

                // Moves into the element's content, so the following reads consume the children in
                // the fixed order that WriteXml uses.
                reader.Read(); // read inside element

                // Reads the EntryName element's text and advances past it.
                entryName = reader.ReadElementContentAsString();
                // The parent path and volume lookup each read their own XML in place, so their
                // order must match WriteXml.
                parentPath.ReadXml(reader, version, provider);

                volumeLookup.ReadXml(reader, version, provider);

                // Consumes the closing Options tag, leaving the reader after this element for the
                // base proxy's caller.
                reader.ReadEndElement();
            }
            else
            {
                Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the settings as one element. Example: &lt;Options CreationOptions="…"
        /// EntryType="Folder"&gt;&lt;EntryName&gt;Reports&lt;/EntryName&gt;…parent
        /// path…volume…&lt;/Options&gt;.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Obnevio.Serialization.XmlUtility.WriteAttributeString(
                writer,
                XmlAttributeCreationOptions,
                creationOptions);

            // The entry type is written as its enum name, such as "Folder", which ReadXml parses
            // back as an enum.
            writer.WriteAttributeString(XmlAttributeEntryType, entryType.ToString());

            // The name is always written as an element, so ReadXml always finds one to read.
            writer.WriteElementString(XmlElementEntryName, entryName);
            parentPath.WriteXml(writer, provider);
            volumeLookup.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// MemberwiseClone copies the value fields and shares the reference fields. The two mutable
        /// members are therefore replaced with their own Clone results, and GetTaskOptions later
        /// writes resolved text into the clone's ParentPath.Path and VolumeLookup.SearchValue.
        /// </summary>
        public CreateEntryOptions Clone()
        {
            CreateEntryOptions options = (CreateEntryOptions)this.MemberwiseClone();

            // copy over the other parts of the option class
            options.VolumeLookup = VolumeLookup.Clone();
            options.ParentPath = ParentPath.Clone();

            return options;
        }

        #region ICloneable Members

        /// <summary>
        /// Explicit ICloneable member that returns the typed clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
    #endregion
}
