using System;
using System.Xml;

using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.MoveEntry
{
    /// <title>Move, Copy, or Create Shortcut in Repository Task Options</title>
    /// <summary>
    /// Represents the Move, Copy, or Create Shortcut in Repository options that are
    /// passed to a task.
    /// </summary>
    public sealed class MoveEntryTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// Root element name; ReadXml expects the profile, then the entry, then the options, in
        /// that order.
        /// </summary>
        public const string XmlElementName = "MoveEntryTaskOptions";

        /// <summary>
        /// Gets or sets the profile options used to connect to the Obnevio repository.
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();

        public ObnevioTaskEntry Entry
        {
            get { return this.entry; }
            set { this.entry = value; }
        }
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();

        /// <summary>
        /// Gets or sets the move, copy, or create shortcut in Repository as options.
        /// </summary>
        public MoveEntryOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }
        private MoveEntryOptions options = new MoveEntryOptions();

        public string ElementName
        {
            get { return MoveEntryTaskOptions.XmlElementName; }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == MoveEntryTaskOptions.XmlElementName)
            {
                // A missing root element is silently ignored, and the object keeps its defaults.
                reader.Read();
                this.Profile.ReadXml(reader, null, provider);
                this.Entry.ReadXml(reader, null, provider);
                this.Options.ReadXml(reader,null,provider);
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);
            this.Options.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The type of the module that runs these options.
        /// </summary>
        public Type GetModule()
        {
            return typeof(MoveEntryTaskModule);
        }
    }
}
