using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using Obnevio.Connection;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>An object (activity, dialog) that works through one repository connection profile.</summary>
    public interface IConnectionProfile
    {
        ConnectionProfile ConnectionProfile { get; }
    }

    /// <summary>An object (activity, condition) that names the workflow's connection profile it works through by id.</summary>
    public interface IConnectionProfileId
    {
        Guid ProfileId { get; set; }
    }

    /// <summary>An activity that works through one of the workflow's connection profiles: the profile and its id.</summary>
    public interface IWorkflowProfile : IConnectionProfile, IConnectionProfileId
    {
    }

    /// <summary>The base of the design-time activities of the parts.</summary>
    public abstract class ActivityProxyBase : ActivityProxyEx
    {
    }
}

namespace Obnevio.Workflow.Activities.Proxies
{
    /// <summary>
    /// A design-time activity that works in the repository through one of the workflow's
    /// connection profiles, named by its id (ProfileId); the profiles are kept on the root.
    /// </summary>
    public abstract class ProfileActivityProxy : ActivityProxyBase, IWorkflowProfile, IAttachedPropertyActivity<WorkflowConnectionProfile>
    {
        public const string ProfileIdPropertyName = "ProfileId";
        private Guid profileId;

        [Sortable(1)]
        [EditControl(typeof(Obnevio.Workflow.UI.ActivityConnEditControl), false)]
        [ProfileSummary(null)]
        public Guid ProfileId
        {
            // An activity that names no profile works through the workflow's default one: the pane shows it, and the
            // properties that need a profile (PropertyDependency on ProfileId) take it.
            get
            {
                WorkflowConnectionProfile profile = this.profileId == Guid.Empty ? this.WorkflowProfile : null;
                return profile == null ? this.profileId : profile.ProfileId;
            }
            set
            {
                if (this.profileId == value)
                    return;
                Guid old = this.profileId;
                this.profileId = value;
                this.OnPropertyChanged(ProfileIdPropertyName, old, value);
            }
        }

        /// <summary>The workflow's profile that ProfileId names, or its default profile when ProfileId is empty; null when the root holds none.</summary>
        [Browsable(false)]
        public WorkflowConnectionProfile WorkflowProfile
        {
            get
            {
                IAttachedPropertyContainer root = this.RootActivity as IAttachedPropertyContainer;
                WorkflowConnectionProfileCollection profiles = root == null ? null : root.GetProfiles();
                if (profiles == null)
                    return null;
                return this.profileId == Guid.Empty ? profiles.DefaultProfile : profiles.GetProfile(this.profileId);
            }
        }

        /// <summary>The repository connection of the profile, as the workflow server keeps it; null where no server answers.</summary>
        [Browsable(false)]
        public ConnectionProfile ConnectionProfile
        {
            get
            {
                WorkflowConnectionProfile profile = this.WorkflowProfile;
                return profile == null ? null : profile.GetProfile(null);
            }
        }

        /// <summary>The id of the profile the bound activity works through, else of the workflow's default profile; Guid.Empty when there is none.</summary>
        protected Guid GetProfileId(ActivityBindingProxy binding)
        {
            IWorkflowProfile bound = binding == null ? null : binding.GetBoundActivity(this) as IWorkflowProfile;
            if (bound != null)
                return bound.ProfileId;
            IAttachedPropertyContainer root = this.RootActivity as IAttachedPropertyContainer;
            WorkflowConnectionProfileCollection profiles = root == null ? null : root.GetProfiles();
            return profiles == null || profiles.DefaultProfile == null ? Guid.Empty : profiles.DefaultProfile.ProfileId;
        }

        string IAttachedPropertyActivity<WorkflowConnectionProfile>.AttachedPropertyId
        {
            get { return this.profileId == Guid.Empty ? null : this.profileId.ToString(); }
            set { this.ProfileId = string.IsNullOrEmpty(value) ? Guid.Empty : new Guid(value); }
        }

        /// <summary>Whether a missing profile is only a warning (the activity can run without one).</summary>
        protected virtual bool TreatProfileErrorAsWarning
        {
            get { return false; }
        }

        /// <summary>A copy keeps naming no profile where this activity names none.</summary>
        public override object GetProperty(string propertyName)
        {
            return propertyName == ProfileIdPropertyName ? this.profileId : base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ProfileIdPropertyName)
            {
                this.ProfileId = (Guid)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(ProfileIdPropertyName);
            return names.AsReadOnly();
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            if (propertyName == ProfileIdPropertyName)
                this.ValidateProfile(collection);
            base.ValidateProperty(propertyName, collection);
        }

        /// <summary>A workflow that holds connection profiles must hold the one this activity names.</summary>
        protected virtual void ValidateProfile(IValidationErrorCollection collection)
        {
            IAttachedPropertyContainer root = this.RootActivity as IAttachedPropertyContainer;
            if (root == null || this.WorkflowProfile != null)
                return;
            if (this.TreatProfileErrorAsWarning)
                collection.AddWarning(WorkflowErrors.NoProfileSpecified);
            else
                collection.AddError(WorkflowErrors.NoProfileSpecified);
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            this.PublishProfileId(publisher);
        }

        protected virtual void PublishProfileId(IWorkflowProxyPublisher publisher)
        {
            WorkflowConnectionProfile profile = this.WorkflowProfile;
            publisher.AssignToProperty(this, ProfileIdPropertyName, profile == null ? this.profileId : profile.ProfileId);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == ProfileIdPropertyName)
                this.profileId = new Guid(reader.ReadElementContentAsString());
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            if (this.profileId != Guid.Empty)
                writer.WriteElementString(ProfileIdPropertyName, this.profileId.ToString());
        }
    }

    /// <summary>
    /// A design-time activity that works on one repository entry: the entry named, or the one its
    /// EntryInformation is bound to, or (neither) the entry the workflow started for.
    /// </summary>
    public abstract class SingleEntryActivityProxy : ProfileActivityProxy
    {
        public const string EntryInformationPropertyName = "EntryInformation";
        private EntryInformation82 entryInformation;

        [BindingTarget(true)]
        [Sortable(80)]
        public virtual EntryInformation82 EntryInformation
        {
            get { return this.entryInformation; }
            set
            {
                if (this.entryInformation == value)
                    return;
                EntryInformation82 old = this.entryInformation;
                this.entryInformation = value;
                this.OnPropertyChanged(EntryInformationPropertyName, old, value);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == EntryInformationPropertyName)
            {
                this.EntryInformation = (EntryInformation82)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(EntryInformationPropertyName);
            return names.AsReadOnly();
        }

        /// <summary>A bound entry is published as its binding; a named one as the value.</summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            if (this.entryInformation != null && !this.IsBound(EntryInformationPropertyName))
                publisher.AssignToProperty(this, EntryInformationPropertyName, this.entryInformation);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            this.entryInformation = ReadEntry(reader, EntryInformation82.XmlElementName) ?? this.entryInformation;
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            if (this.entryInformation != null)
                this.entryInformation.WriteXml(writer);
        }

        /// <summary>The entry of the element of that name the reader stands on, or null (the reader stays) for another element.</summary>
        internal static EntryInformation82 ReadEntry(XmlReader reader, string elementName)
        {
            if (reader.MoveToContent() != XmlNodeType.Element || reader.Name != elementName)
                return null;
            EntryInformation82 entry = new EntryInformation82();
            entry.ReadXml(reader);
            return entry;
        }
    }

    /// <summary>A design-time activity that works on one entry (EntryInformation) and into another (TargetEntry).</summary>
    public abstract class DoubleEntryActivityProxy : SingleEntryActivityProxy
    {
        public const string TargetEntryPropertyName = "TargetEntry";
        private EntryInformation82 targetEntry;

        [BindingTarget(true)]
        [Sortable(81)]
        public virtual EntryInformation82 TargetEntry
        {
            get { return this.targetEntry; }
            set
            {
                if (this.targetEntry == value)
                    return;
                EntryInformation82 old = this.targetEntry;
                this.targetEntry = value;
                this.OnPropertyChanged(TargetEntryPropertyName, old, value);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == TargetEntryPropertyName)
            {
                this.TargetEntry = (EntryInformation82)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(TargetEntryPropertyName);
            return names.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            if (this.targetEntry != null && !this.IsBound(TargetEntryPropertyName))
                publisher.AssignToProperty(this, TargetEntryPropertyName, this.targetEntry);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == TargetEntryPropertyName && !reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                this.targetEntry = ReadEntry(reader, EntryInformation82.XmlElementName);
                reader.ReadEndElement();
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            if (this.targetEntry != null)
            {
                writer.WriteStartElement(TargetEntryPropertyName);
                this.targetEntry.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
    }
}
