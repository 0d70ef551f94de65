namespace Obnevio.Workflow.Activities.AssignTemplate
{
    using Obnevio.Serialization;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow;
    using System;
    using System.Xml;

    /// <summary>
    /// Object model task options for the task module.
    /// </summary>
    public sealed class AssignTemplateTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary name="XmlElementName">
        /// The XML Element name that is written for TaskOptions. 
        /// </summary>
        public const string XmlElementName = "TaskOptions";

        private ObnevioTaskProfile profile = new ObnevioTaskProfile();

        private ObnevioTaskEntry entry = new ObnevioTaskEntry();

        private AssignTemplateOptions options = new AssignTemplateOptions();

        /// <summary>
        /// Gets or sets the profile being used
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }

        /// <summary>
        /// Gets or sets entry information
        /// </summary>
        public ObnevioTaskEntry Entry
        {
            get { return this.entry; }
            set { this.entry = value; }
        }

        /// <summary>
        /// Gets or sets the activity options
        /// </summary>
        public AssignTemplateOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }

        /// <summary>
        /// Get the Module type for this task activity.
        /// </summary>
        /// <returns>Returns an AssignTemplateTaskModule type object.</returns>
        public Type GetModule()
        {
            return typeof(AssignTemplateTaskModule);
        }

        #region ITaskOptionsSerialize Members

        /// <summary name="IObnevioExtensible.ElementName">
        /// The xml element name written to the activity record file. 
        /// </summary>
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        /// <summary name="IObnevioExtensible.WriteXml">
        /// Writes the instance state to the activity record file.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            
            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);
            this.Options.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        /// <summary name="IObnevioExtensible.ReadXml">
        /// Reads the instance state from the activity record file.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // A reader that is not on the TaskOptions element is left where it is, and this object
            // keeps its defaults.
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                // Profile, entry and options must be read in the same order WriteXml writes them,
                // because each one reads from the current position in the stream.
                this.Profile.ReadXml(reader, null, provider);
                this.Entry.ReadXml(reader, null, provider);
                this.Options.ReadXml(reader, null, provider);

                // This consumes the closing TaskOptions element so the reader ends up past this
                // object.
                reader.ReadEndElement();
            }
        }

        #endregion ITaskOptionsSerialize Members
    }
}
