using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    /// <summary>
    /// Shared state and XML layout for the create and update case tasks; subclasses wrap these
    /// fields in their own element and add theirs after them.
    /// </summary>
    [Serializable]
    public abstract class EntityTaskOptionsBase : IObnevioTaskOptions
    {
        /// <summary>
        /// Gets the module type.
        /// </summary>
        /// <returns>System.Type.</returns>
        public abstract Type GetModule();
        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        /// <value>The name of the element.</value>
        public abstract string ElementName { get; }
        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public abstract void WriteXml(XmlWriter writer, IServiceProvider provider);
        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public abstract void ReadXml(XmlReader reader, Version version, IServiceProvider provider);
    
        /// <summary>
        /// Gets or sets the flags.
        /// </summary>
        /// <value>The flags.</value>
        public WorkflowBusinessProcessFlags Flags
        {
            get { return m_flags; }
            set { m_flags = value; }
        }
        WorkflowBusinessProcessFlags m_flags;

        /// <summary>
        /// Gets or sets the associated entries.
        /// </summary>
        /// <value>The associated entries.</value>
        public EntryInformationCollection AssociatedEntries
        {
            get { return _associatedEntries; }
            set { _associatedEntries = value; }
        }
        /// <summary>
        /// May stay null; the writer skips the Entries element when this is null or empty, and the
        /// reader leaves it unchanged when Entries is absent or empty.
        /// </summary>
        EntryInformationCollection _associatedEntries;

        /// <summary>
        /// Gets or sets the associated entry files.
        /// </summary>
        /// <value>The associated entry files.</value>
        public List<WorkflowFileData> AssociatedEntryFiles
        {
            get { return m_AssociatedEntryFiles; }
            set { m_AssociatedEntryFiles = value; }
        }
        List<WorkflowFileData> m_AssociatedEntryFiles = new List<WorkflowFileData>();


        /// <summary>
        /// Gets or sets the trustees.
        /// </summary>
        /// <value>
        /// The trustees.
        /// </value>
        public List<BusinessProcessEntityTrustee> Trustees
        {
            get { return trustees; }
            set { trustees = value; }
        }
        List<BusinessProcessEntityTrustee> trustees = new List<BusinessProcessEntityTrustee>();

        /// <summary>
        /// Gets or sets the status to be set.
        /// </summary>
        /// <value>
        /// The process status.
        /// </value>
        public string Status
        {
            get { return status; }
            set { status = value; }
        }
        string status;


        /// <summary>
        /// Gets or sets the flag indicating if we should set the requested status.
        /// </summary>
        /// <value>
        /// The set status flag.
        /// </value>
        public bool SetStatus
        {
            get { return setStatus; }
            set { setStatus = value; }
        }
        bool setStatus;

        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        /// <value>The profile.</value>
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        ObnevioTaskProfile profile = new ObnevioTaskProfile();

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        protected virtual void WriteXmlBase(XmlWriter writer, IServiceProvider provider)
        {
           
            // Element order here is the order ReadXmlBase expects, since it reads by position
            // rather than by name.
            writer.WriteList(trustees, "Trustees", provider);
            writer.WriteList(m_AssociatedEntryFiles, "EntryFiles", provider);

            // Entries is left out entirely when there are none, which the reader handles by
            // checking the element name.
            if (_associatedEntries != null && _associatedEntries.Count > 0)
            {
                writer.WriteStartElement("Entries");
                foreach (Obnevio.Workflow.ComponentModel.EntryInformation82 e in AssociatedEntries)
                {
                    e.WriteXml(writer);
                }
                writer.WriteEndElement();
            }


            // Flags must stay last because the reader takes it last by position.
            writer.WriteElementString("Status", status);
            writer.WriteElementString("SetStatus", setStatus);
            profile.WriteXml(writer, provider);
            writer.WriteElementString("Flags", m_flags);
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        /// <remarks>
        /// About backwards compatibility:
        ///   - Fields introduced in 9.1 are handled properly
        ///   - Fields introduced in 8.3, 8.2, and 8.1 are not handled properly -- an exception is thrown in these cases
        /// Note that XML serialization of struct types between versions is NEVER backwards compatible
        /// Note that XML deserialization from 8.1 to 8.0 is NEVER backwards compatible
        /// </remarks>
        protected virtual void ReadXmlBase(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The base part is read by position: Trustees, EntryFiles, an optional Entries, then
            // Status, SetStatus, the profile and Flags.
            trustees = reader.ReadList<BusinessProcessEntityTrustee>("Trustees", version, provider);
            m_AssociatedEntryFiles =  reader.ReadList<WorkflowFileData>("EntryFiles", version, provider);

            // version 9.1
            if (reader.Name == "Entries")
            {
                // The empty flag is taken before Read moves past the start tag; an empty Entries
                // has no end tag to consume.
                bool empty = reader.IsEmptyElement;
                reader.Read();
                if (!empty)
                {
                    EntryInformationCollection eic = new EntryInformationCollection();
                    // Each EntryInformation child is expected to advance the reader itself; the
                    // loop stops at the first sibling with another name.
                    while (reader.Name == "EntryInformation")
                    {
                        EntryInformation82 ei = new EntryInformation82();
                        ei.ReadXml(reader);
                        eic.Add(ei);
                    }
                    _associatedEntries = eic;
                    reader.ReadEndElement();
                }
            }

            // Reached right after Entries or EntryFiles, so Status must be the next element
            // whether or not Entries was written.
            status = reader.ReadElementContentAsString();
            setStatus = reader.ReadElementContentAsBoolean();
            profile.ReadXml(reader, version, provider);
            m_flags = reader.ReadElementContentAsEnum<WorkflowBusinessProcessFlags>();
        }
    }
}
