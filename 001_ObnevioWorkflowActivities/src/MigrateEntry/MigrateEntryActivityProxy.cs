/*
 * Designer proxy for the migrate-entry activity. Besides the entry inherited from the single-entry
 * proxy, it edits a target volume kept inside a MigrateEntryOptions object. Access by name,
 * validation and token renaming use the TargetVolume key. The whole options object is serialized
 * after the base properties and published to the activity's Options property.
 */
using System;
using Obnevio.Workflow;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.Proxies;
using System.Xml;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using System.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Designer;

namespace Obnevio.Workflow.Activities.MigrateEntry
{
    [Obnevio.Workflow.ComponentModel.ProxyFor(typeof(MigrateEntryActivity))]
    [SRDisplayName("MigrateEntryActivity_Name")]
    [SRDescription("MigrateEntryActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("migrateEntry")]
    [DesignerVisible(true)]
    [System.ComponentModel.DefaultProperty("EntryInformation")]
    [System.ComponentModel.Designer(typeof(MigrateEntryValidator), typeof(LFValidatorBase))]
    [HelpTopic("Migrate Entry")]
    [SRFormatSummary("MigrateEntryActivity_Summary", "ProfileId", "EntryInformation", "TargetVolume")]
    public class MigrateEntryActivityProxy
        : Obnevio.Workflow.Activities.Proxies.SingleEntryActivityProxy, ITokenRenamedTarget
    {
        #region Constants
        protected const string TargetVolumePropertyName = "TargetVolume";
        #endregion

        /// <summary>
        /// Holds the target volume in VolumeInfo. This whole object, not the volume alone, is what
        /// ReadProperties, WriteProperties and Publish handle.
        /// </summary>
        private MigrateEntryOptions options = new MigrateEntryOptions();
        #region Constructor
        public MigrateEntryActivityProxy()
            : base()
        { }
        #endregion

        #region Proxy Properties
        [Sortable(70)]
        [SRDisplayName("MigrateEntryActivity_TargetVolume_Name")]
        [Obnevio.ComponentModel.EditControl(typeof(Obnevio.Workflow.UI.VolumeLookupEditControl), false)]
        [VolumeLookupSummary]
        public VolumeLookup TargetVolume
        {
            get { return options.VolumeInfo; }
            set 
            {
                // Unlike the timer proxy's setter, this one stores null as given, so validation
                // later reports the volume as missing.
                if (options.VolumeInfo != value)
                {
                    VolumeLookup oldValue = options.VolumeInfo;
                    options.VolumeInfo = value;
                    OnPropertyChanged(TargetVolumePropertyName, oldValue, value); 
                }
            }
        }

        [Sortable(80)]
        [SRDisplayName("MigrateEntry_Entry_Name")]
        [BindingTarget(true)]
        [Obnevio.ComponentModel.EditControl(typeof(Obnevio.Workflow.UI.EntryInformationEditControl), UseDefaultEditControl = false)]
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
        [EntryInformationSummaryAttribute(true)]
        public override Obnevio.Workflow.ComponentModel.EntryInformation82 EntryInformation
        {
            // Both accessors pass straight through to the base; the override exists to carry the
            // attributes above.
            get
            {
                return base.EntryInformation;
            }
            set
            {
                base.EntryInformation = value;
            }
        }

        #endregion

        #region Methods

        #region Modified ActivityProxyBase Methods
        public override object GetProperty(string propertyName)
        {
            if (propertyName == TargetVolumePropertyName)
                return TargetVolume;
            else
                return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == TargetVolumePropertyName)
            {
                // A value of any other type throws on the cast; null is accepted and stored.
                TargetVolume = (Obnevio.Workflow.ComponentModel.VolumeLookup)value;
                return true;
            }
            else
                return base.SetProperty(propertyName, value);
        }
        #endregion

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> properties = new List<string>(base.GetPropertyNames());
            // Appended after every base property name.
            properties.Add(TargetVolumePropertyName);
            return properties.AsReadOnly();
        }

        #region Base Class Overrides
        public override void Publish(Obnevio.Workflow.ComponentModel.IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The whole options object, volume included, is assigned by name to the activity's
            // Options property, which the activity clones for each task.
            publisher.AssignToProperty(this, "Options", options);
        }

        #endregion

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string newValue;
            // The volume search value is the only part checked for tokens here. Nothing happens
            // when the volume is null or no token changed.
            if (options.VolumeInfo != null && ActivityTokenUtil.UpdateNameOfTokens(options.VolumeInfo.SearchValue, oldName, newName, part, data, out newValue))
            {
                // A new VolumeLookup keeps the lookup type and replaces only the search value. It
                // is assigned to the options directly, so no property-changed event fires, and the
                // refresh calls update the display instead.
                options.VolumeInfo = new Obnevio.Workflow.ComponentModel.VolumeLookup(options.VolumeInfo.LookupType, newValue);
                NotifyPropertyRefresh(TargetVolumePropertyName, false, true, true);
                Description.RefreshSummary();
            }
        }

        #endregion

        #region Overrides

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // The options are read right after the base properties with no wrapper element, so
            // this must mirror the order used in WriteProperties.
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

            if (propertyName == TargetVolumePropertyName)
            {
                // The volume counts as missing when it is null, or when it needs a search value
                // and that value is empty. For example, FindByName with "" fails, while
                // UseParentVolume with "" passes.
                if (TargetVolume == null 
                    || (TargetVolume.LookupType != VolumeLookupType.UseParentVolume
                            && string.IsNullOrEmpty(TargetVolume.SearchValue)))
                {
                    // The field name is lower-cased before being inserted into the
                    // must-be-specified message.
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Obnevio.Workflow.Resources.MigrateEntryActivity_TargetVolume_Name.ToLowerInvariant());
                }
            }
        }

        #endregion


       
    }
}
