/*
 * Gives composite design-time activities a connection-profile id, and in the subclass a bound
 * repository entry. Both are kept under the same property names that the single-activity proxies
 * use, so SetProperty, publishing and XML treat them alike. ProfileId resolves to a connection
 * through the root activity's profile collection. Each override calls the base first, except
 * Publish, which calls it last. The XML order is therefore base properties, then ProfileId, then
 * the entry, and ReadProperties must read them in that order. Initialize and Uninitialize work as
 * a pair to hook and unhook the root activity's property changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Proxies
{
    /// <summary>
    /// A design-time activity holding others that works through one of the workflow's connection profiles, named
    /// by its id (ProfileId), as <see cref="ProfileActivityProxy"/> does for a single activity.
    /// </summary>
    public abstract class ProfileCompositeActivityProxy : CompositeActivityProxyEx, IWorkflowProfile
    {
        private Guid profileId;

        [Sortable(1)]
        [ProfileSummary(null)]
        public virtual Guid ProfileId
        {
            get { return this.profileId; }
            set
            {
                // Setting the same id again raises no change; otherwise the old and new ids are
                // reported.
                if (this.profileId == value)
                    return;
                Guid old = this.profileId;
                this.profileId = value;
                this.OnPropertyChanged(ProfileActivityProxy.ProfileIdPropertyName, old, value);
            }
        }

        /// <summary>The repository connection of the workflow's profile that ProfileId names (else of its default profile); null where there is none.</summary>
        [Browsable(false)]
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                IAttachedPropertyContainer root = this.RootActivity as IAttachedPropertyContainer;
                WorkflowConnectionProfileCollection profiles = root == null ? null : root.GetProfiles();
                // Each step yields null when the thing it needs is missing. Guid.Empty picks the
                // default profile, and any other id is looked up by its value.
                WorkflowConnectionProfile profile = profiles == null ? null : this.profileId == Guid.Empty ? profiles.DefaultProfile : profiles.GetProfile(this.profileId);
                return profile == null ? null : profile.GetProfile(null);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ProfileActivityProxy.ProfileIdPropertyName)
            {
                // The value must be a boxed Guid; anything else, null included, throws on the
                // cast.
                this.ProfileId = (Guid)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>(base.GetPropertyNames());
            // Appended after the base names, so subclasses add their names after this one.
            names.Add(ProfileActivityProxy.ProfileIdPropertyName);
            return names.AsReadOnly();
        }

        /// <summary>Whether the designer lets activities be dropped into this one.</summary>
        [Browsable(false)]
        public virtual bool SupportsChildren
        {
            get { return true; }
        }

        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            // The handler is added here and removed in Uninitialize on the same root. A null
            // workflow skips both steps.
            if (workflow != null)
                workflow.RootActivity.PropertyChanged += this.OnRootActivityPropertyChanged;
        }

        public override void Uninitialize(IWorkflow workflow)
        {
            base.Uninitialize(workflow);
            if (workflow != null)
                workflow.RootActivity.PropertyChanged -= this.OnRootActivityPropertyChanged;
        }

        /// <summary>A property of the workflow's root changed (e.g. its ProfileCollection).</summary>
        protected virtual void OnRootActivityPropertyChanged(object sender, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // The profile id is assigned before the base publishes the rest.
            this.PublishProfileId(publisher);
            base.Publish(publisher);
        }

        protected virtual void PublishProfileId(IWorkflowProxyPublisher publisher)
        {
            publisher.AssignToProperty(this, ProfileActivityProxy.ProfileIdPropertyName, this.profileId);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads ProfileId only when the next element has that name. When the element was not
            // written (an empty id), the field keeps its current value. Text that is not a Guid
            // throws from the Guid constructor.
            if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == ProfileActivityProxy.ProfileIdPropertyName)
                this.profileId = new Guid(reader.ReadElementContentAsString());
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // An empty id is not written, and ReadProperties handles that by leaving the id as it
            // was.
            if (this.profileId != Guid.Empty)
                writer.WriteElementString(ProfileActivityProxy.ProfileIdPropertyName, this.profileId.ToString());
        }
    }

    /// <summary>
    /// A design-time activity holding others that works on one repository entry, as <see cref="SingleEntryActivityProxy"/>
    /// does for a single activity: the entry named, or the one its EntryInformation is bound to.
    /// </summary>
    public abstract class SingleEntryCompositeActivityProxy : ProfileCompositeActivityProxy
    {
        private EntryInformation82 entryInformation;

        [BindingTarget(true)]
        [Sortable(80)]
        public virtual EntryInformation82 EntryInformation
        {
            get { return this.entryInformation; }
            set
            {
                // Setting a value that is == to the current one raises no change.
                if (this.entryInformation == value)
                    return;
                EntryInformation82 old = this.entryInformation;
                this.entryInformation = value;
                this.OnPropertyChanged(SingleEntryActivityProxy.EntryInformationPropertyName, old, value);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == SingleEntryActivityProxy.EntryInformationPropertyName)
            {
                // The value must be an EntryInformation82 or null; any other type throws on the
                // cast.
                this.EntryInformation = (EntryInformation82)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(SingleEntryActivityProxy.EntryInformationPropertyName);
            return names.AsReadOnly();
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Read after the base has read ProfileId, which matches the write order. When
            // ReadEntry returns null, the current entry is kept.
            this.entryInformation = SingleEntryActivityProxy.ReadEntry(reader, EntryInformation82.XmlElementName) ?? this.entryInformation;
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Nothing is written when there is no entry.
            if (this.entryInformation != null)
                this.entryInformation.WriteXml(writer);
        }
    }
}
