using System;
using System.Xml;
using System.Xml.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    /// <summary>
    /// Options for <see cref="AddJournalEntryTaskModule" />.
    /// </summary>
    /// <class>AddJournalEntryTaskOptions</class>
    /// <namespace>Obnevio.Workflow.Activities.BusinessProcess.Runtime</namespace>
    /// <description>
    /// This class contains the options for the <see cref="AddJournalEntryTaskModule" />.
    /// </description>
    /// <seealso cref="AddJournalEntryTaskModule" />
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [Serializable]
    public class AddJournalEntryTaskOptions : IObnevioTaskOptions
    {
        /// <summary>
        /// Constant string for the name of the options in XML.
        /// </summary>
        public const string XmlElementName = "AddJournalEntryTaskOptions";

        /// <summary>
        /// The options for this task.
        /// </summary>
        /// <value>AddJournalEntryOptions</value> 
        public AddJournalEntryOptions ProxyOptions
        {
            get { return m_ProxyOptions; }
            set { m_ProxyOptions = value; }
        }
        /// <summary>
        /// Starts non-null so a new options object can be written or read without setting this
        /// first.
        /// </summary>
        private AddJournalEntryOptions m_ProxyOptions = new AddJournalEntryOptions();


        /// <summary>
        /// The database profile options.
        /// </summary>
        /// <value>ObnevioTaskProfile</value>
        public ObnevioTaskProfile Profile
        {
            get { return taskProfile; }
            set { taskProfile = value; }
        }
        /// <summary>
        /// Starts non-null because WriteXml and ReadXml call into it unconditionally.
        /// </summary>
        private ObnevioTaskProfile taskProfile = new ObnevioTaskProfile();


        /// <summary>
        /// The entry that will be used for this task.
        /// </summary>
        /// <value>ObnevioTaskEntry</value>
        public ObnevioTaskEntry Entry
        {
            get { return entry; }
            set { entry = value; }
        }
        /// <summary>
        /// Starts non-null because WriteXml and ReadXml call into it unconditionally.
        /// </summary>
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();


        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        /// <value>
        /// The name of the element.
        /// </value>
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }


        /// <summary>
        /// Gets the type for <see cref="AddJournalEntryTaskModule" />.
        /// </summary>
        /// <returns>A <see cref="System.Type" /> for <see cref="AddJournalEntryTaskModule" />.</returns>
        public Type GetModule()
        {
            return typeof(AddJournalEntryTaskModule);
        }


        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Children are written in the order Profile, Entry, ProxyOptions, and ReadXml reads
            // them back in that order, so the two methods must change together.
            writer.WriteStartElement(XmlElementName);
            Profile.WriteXml(writer, provider);
            Entry.WriteXml(writer, provider);
            ProxyOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // If the reader is not on this element, nothing is read and the options keep their
            // current values, with no error raised.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);

                Profile.ReadXml(reader, version, provider);
                Entry.ReadXml(reader, version, provider);
                ProxyOptions.ReadXml(reader, version, provider);

                // Consumes the closing tag, so the reader ends after this element for whoever
                // reads next.
                reader.ReadEndElement();
            }
        }
    }
}
