using Obnevio.Workflow.ComponentModel;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.CreateEntry
{
    /// <summary>
    /// Task options of the Create Entry Activity.
    /// </summary>
    public sealed class CreateEntryTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        /// <summary>
        /// Name of the task options element in XML serialization.
        /// </summary>
        public const string XmlElementName = "CreateEntryTaskOptions";
        /// <summary>
        /// A fresh profile and options exist from construction, so WriteXml and ReadXml can call
        /// into them without a null check; assigning null through the setters removes that
        /// guarantee.
        /// </summary>
        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        /// <summary>
        /// Gets or sets the connection profile to use.
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        private CreateEntryOptions options = new CreateEntryOptions();

        /// <summary>
        /// Options for creating a new entry.
        /// </summary>
        public CreateEntryOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        #region IObnevioTaskOptions Members
        /// <summary>
        /// Get the module type for this instance.
        /// </summary>
        /// <returns>The module type (CreateEntryTaskModule).</returns>
        public Type GetModule()
        {
            return typeof(CreateEntryTaskModule);
        }
        #endregion
        #region ITaskOptionsSerialize Members

        /// <summary>
        /// The name of the xmlElement element, used in error reporting when there is a failure to read from XML.
        /// </summary>
        public string ElementName { get { return XmlElementName; } }

        /// <summary>
        /// Writes the contents of this instance into the XmlWriter.
        /// </summary>
        /// <param name="writer">The XmlWriter stream to which the this <see cref="CreateEntryTaskOptions"/> is read.
        /// </param>
        /// <param name="provider">An object that specifies how to serialize contained objects </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The profile is written before the options, and ReadXml reads them in the same order;
            // swapping either side breaks round-tripping.
            writer.WriteStartElement(XmlElementName);
            Profile.WriteXml(writer, provider);
            Options.WriteXml(writer, provider);
            writer.WriteEndElement(); // CreateEntryTaskOptions
        }

        /// <summary>
        /// Reads the contents of an XmlReader and construct and serializable instance.
        /// </summary>
        /// <param name="reader">The XmlReader stream to read from.</param>
        /// <param name="version">Schema version number</param>
        /// <param name="provider">An object that specifies how to deserialize contained objects.</param>
        public void ReadXml(XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // When the reader is not on this element, nothing is consumed and the current values
            // stay as they are, with no error raised.
            if (reader.Name == XmlElementName)
            {
                reader.Read(); // consume start element
                // A null version is passed here, whatever version the caller supplied.
                Profile.ReadXml(reader, null, provider);
                Options.ReadXml(reader, null, provider);

                // ReadEndElement requires that the profile and options readers leave the reader on
                // this element's end tag.
                reader.ReadEndElement(); // CreateEntryTaskOptions
            }
        }

        #endregion
    }
}
