/*
 * Serializable bundle handed to the task module: profile, entry and set-owner options, with
 * GetModule naming SetDocOwnerTaskModule as the handler. WriteXml and ReadXml must walk the
 * children in the same order (Profile, Entry, Options) inside one element named by XmlElementName.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.SetDocOwner
{    
    public sealed class SetDocOwnerTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public ObnevioTaskProfile Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }
        public ObnevioTaskEntry Entry
        {
            get { return this.entry; }
            set { this.entry = value; }
        }
        public SetDocOwnerOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }
        public Type GetModule()
        {
            return typeof(SetDocOwnerTaskModule);
        }
        public String ElementName
        {
            get { return SetDocOwnerTaskOptions.XmlElementName; }
        }
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(SetDocOwnerTaskOptions.XmlElementName);
            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);
            this.Options.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Fills the existing child objects in place. If the reader is not on the expected element,
        /// nothing is consumed.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == SetDocOwnerTaskOptions.XmlElementName)
            {
                reader.Read();
                this.Profile.ReadXml(reader, null, provider);
                this.Entry.ReadXml(reader, null, provider);
                this.Options.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
        }
        public const string XmlElementName = "LookupTrusteeTaskOptions";
        /// <summary>
        /// These start non-null so ReadXml can read into them and WriteXml can call them without
        /// checks.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        private SetDocOwnerOptions options = new SetDocOwnerOptions();
    }
}
